/*
 * Declares the columns shared by the customer AR views. The class is abstract and cannot be loaded
 * itself; each derived view maps these properties, including the generated Id key, onto its own
 * table.
 */
using System;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;
using IdeaBlade.Persistence;

namespace RT2_5.Models
{
    // The columns the three AR views share (sales, sales orders, payment voids); each view is its own table.
    public abstract class viewQuickBooksCustomerArBase : Entity
    {
        /// <summary>
        /// The key each derived view inherits.
        /// </summary>
        [Key, DatabaseGenerated(DatabaseGeneratedOption.Identity)]
        public long Id { get; set; }

        /// <summary>
        /// Each view row carries its company, so rows can be filtered by company.
        /// </summary>
        public long CompanyCode { get; set; }
        /// <summary>
        /// TransactionNumber and TransactionType are text and tell which derived view's record the
        /// row comes from.
        /// </summary>
        public string TransactionNumber { get; set; }
        public string TransactionType { get; set; }
        public string StoreName { get; set; }
        /// <summary>
        /// CustomerCode links to Customer, while CustomerId is that customer's string id.
        /// </summary>
        public long CustomerCode { get; set; }
        public string CustomerId { get; set; }
        public string CustomerFullName { get; set; }
        public string CustomerFirstName { get; set; }
        public string CustomerLastName { get; set; }
        public string CustomerCompany { get; set; }
        public string CustomerEmail { get; set; }
        public string CustomerPhone { get; set; }
        public string CustomerAddress1 { get; set; }
        public string CustomerAddress2 { get; set; }
        public string CustomerCity { get; set; }
        public string CustomerState { get; set; }
        public string CustomerZip { get; set; }
        /// <summary>
        /// Nullable, like every amount below, so a view row may lack a date or a total.
        /// </summary>
        public DateTime? EndDate { get; set; }
        /// <summary>
        /// The AR charge and payment amounts of the transaction, separate from its
        /// TransactionTotal.
        /// </summary>
        public decimal? ArCharges { get; set; }
        public decimal? ArPayments { get; set; }
        public decimal? TransactionTotal { get; set; }
        /// <summary>
        /// Invoice data carried as one string.
        /// </summary>
        public string ArInvoiceBlob { get; set; }
    }
}
