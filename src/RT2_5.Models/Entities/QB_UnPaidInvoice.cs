/*
 * Caches an open QuickBooks invoice as last read. Create adds a row that holds only the company
 * code to the PersistenceManager; the caller fills the rest.
 */
using System;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;
using IdeaBlade.Persistence;
using RT2_5.Models.Interfaces;

namespace RT2_5.Models
{
    // An open QuickBooks invoice as last read; RtProcessed once its finance charge reached RT.
    public class QB_UnPaidInvoice : Entity
    {
        [Key, DatabaseGenerated(DatabaseGeneratedOption.Identity)]
        public long Id { get; set; }

        public long CompanyCode { get; set; }
        /// <summary>
        /// Nullable here, while QB_Payment's QuickBooksId is a plain int.
        /// </summary>
        public int? QuickBookId { get; set; }
        /// <summary>
        /// Balance is a plain decimal that defaults to 0, while TotalAmt may be null.
        /// </summary>
        public decimal Balance { get; set; }
        public DateTime? CreateTime { get; set; }
        public string Customer { get; set; }
        /// <summary>
        /// Spelled CustomerID here, but CustomerId in QB_Payment.
        /// </summary>
        public int CustomerID { get; set; }
        public string DocNumber { get; set; }
        /// <summary>
        /// DueDate and TxnDate are kept as text, as in QB_Payment.
        /// </summary>
        public string DueDate { get; set; }
        public DateTime? LastUpdatedTime { get; set; }
        public int SyncToken { get; set; }
        public decimal? TotalAmt { get; set; }
        public string TxnDate { get; set; }
        public string Memo { get; set; }
        /// <summary>
        /// Null on a new row until it is set to true or false.
        /// </summary>
        public bool? RtProcessed { get; set; }

        public static QB_UnPaidInvoice Create(PersistenceManager pm, long companyCode,
            ILoggingService logger, string loggingLevel)
        {
            var entity = new QB_UnPaidInvoice
            {
                CompanyCode = companyCode
            };
            pm.AddEntity(entity);
            return entity;
        }
    }
}
