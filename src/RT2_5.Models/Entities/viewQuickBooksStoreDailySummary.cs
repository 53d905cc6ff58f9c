/*
 * Holds one row of a store's sales totals per day, workstation and transaction type, keyed by a
 * generated Id.
 */
using System;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;
using IdeaBlade.Persistence;

namespace RT2_5.Models
{
    // A store's sales totals for one day.
    public class viewQuickBooksStoreDailySummary : Entity
    {
        [Key, DatabaseGenerated(DatabaseGeneratedOption.Identity)]
        public long Id { get; set; }

        public long CompanyCode { get; set; }
        public string StoreName { get; set; }
        /// <summary>
        /// The day the totals cover.
        /// </summary>
        public DateTime? EndDate { get; set; }
        public string TransactionType { get; set; }
        public string WorkstationName { get; set; }
        /// <summary>
        /// Every amount is nullable, so a missing total reads as null rather than 0.
        /// </summary>
        public decimal? Tax { get; set; }
        public decimal? TransactionTotal { get; set; }
        public decimal? CostOfGoodsSold { get; set; }
        public decimal? TransactionSubTotal { get; set; }
        /// <summary>
        /// Tenders taken, beside the sale total and subtotal.
        /// </summary>
        public decimal? TendersCollected { get; set; }
    }
}
