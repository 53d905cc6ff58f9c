/*
 * Holds one store day of sales totals, the tenders collected that day and a breakdown per tender
 * type. It is built either from a summary view row or, for a day with tenders but no summary row,
 * from an id, store, date and tender total alone. In the second case, CompanyCode is 0 and the
 * sales totals stay null.
 */
using System;
using System.Collections.Generic;
using RT2_5.Models;

namespace EntityServices.ViewModels
{
    public class viewQuickBooksStoreDailySummaryViewModel : BaseViewModel
    {
        public viewQuickBooksStoreDailySummaryViewModel(viewQuickBooksStoreDailySummary entity)
        {
            PkId = entity.Id;
            CompanyCode = entity.CompanyCode;
            StoreName = entity.StoreName;
            EndDate = entity.EndDate;
            TransactionType = entity.TransactionType;
            WorkstationName = entity.WorkstationName;
            Tax = entity.Tax;
            TransactionTotal = entity.TransactionTotal;
            CostOfGoodsSold = entity.CostOfGoodsSold;
            TransactionSubTotal = entity.TransactionSubTotal;
            // A null tender total from the view counts as zero, so TendersCollected is never null.
            TendersCollected = entity.TendersCollected ?? 0M;
        }

        // A day of a store that took tenders but has no sales summary.
        public viewQuickBooksStoreDailySummaryViewModel(long id, string storeName, DateTime endDate,
            decimal tendersCollected)
        {
            PkId = id;
            StoreName = storeName;
            EndDate = endDate;
            TendersCollected = tendersCollected;
        }

        public long PkId { get; set; }
        public long CompanyCode { get; set; }
        public string StoreName { get; set; }
        public DateTime? EndDate { get; set; }
        public string TransactionType { get; set; }
        public string WorkstationName { get; set; }
        public decimal? Tax { get; set; }
        public decimal? TransactionTotal { get; set; }
        public decimal? CostOfGoodsSold { get; set; }
        public decimal? TransactionSubTotal { get; set; }
        public decimal TendersCollected { get; set; }
        /// <summary>
        /// Starts empty under both constructors; callers add the TenderTotalsViewModel entries.
        /// </summary>
        public List<TenderTotalsViewModel> TendersBreakdown { get; set; } = new List<TenderTotalsViewModel>();
    }
}
