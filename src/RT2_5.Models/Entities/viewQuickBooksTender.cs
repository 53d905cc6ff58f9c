/*
 * Holds one tender taken at a store and workstation, with its type and amount, keyed by a
 * generated Id.
 */
using System;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;
using IdeaBlade.Persistence;

namespace RT2_5.Models
{
    // One tender taken at a store.
    public class viewQuickBooksTender : Entity
    {
        [Key, DatabaseGenerated(DatabaseGeneratedOption.Identity)]
        public long Id { get; set; }

        public long CompanyCode { get; set; }
        /// <summary>
        /// When the tender was taken; null if unknown.
        /// </summary>
        public DateTime? TenderTimeStamp { get; set; }
        public string StoreName { get; set; }
        public decimal? Amount { get; set; }
        /// <summary>
        /// The kind of tender, such as cash or gift card.
        /// </summary>
        public string TenderType { get; set; }
        public string TransactionType { get; set; }
        public string WorkstationName { get; set; }
    }
}
