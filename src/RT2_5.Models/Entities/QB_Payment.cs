/*
 * Caches a QuickBooks payment as last read. Create adds a row that holds only the company code to
 * the PersistenceManager; the caller sets the rest before saving.
 */
using System;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;
using IdeaBlade.Persistence;
using RT2_5.Models.Interfaces;

namespace RT2_5.Models
{
    // A QuickBooks payment as last read; RtProcessed once it reached the RT customer's balance.
    public class QB_Payment : Entity
    {
        [Key, DatabaseGenerated(DatabaseGeneratedOption.Identity)]
        public long Id { get; set; }

        public long CompanyCode { get; set; }
        /// <summary>
        /// A non-nullable int, unlike the nullable QuickBookId of the other QuickBooks caches, so
        /// an unset row reads as 0.
        /// </summary>
        public int QuickBooksId { get; set; }
        /// <summary>
        /// Balance is the part still open and TotalAmt the full payment; both default to 0.
        /// </summary>
        public decimal Balance { get; set; }
        public DateTime? CreateTime { get; set; }
        public string Customer { get; set; }
        public int CustomerId { get; set; }
        public string DocNumber { get; set; }
        /// <summary>
        /// DueDate and TxnDate are kept as text, not parsed; CreateTime and LastUpdatedTime are
        /// real times.
        /// </summary>
        public string DueDate { get; set; }
        public DateTime? LastUpdatedTime { get; set; }
        public int SyncToken { get; set; }
        public decimal TotalAmt { get; set; }
        public string TxnDate { get; set; }
        public string Memo { get; set; }
        /// <summary>
        /// Null on a new row until it is set to true or false.
        /// </summary>
        public bool? RtProcessed { get; set; }

        public static QB_Payment Create(PersistenceManager pm, long companyCode,
            ILoggingService logger, string loggingLevel)
        {
            var entity = new QB_Payment
            {
                CompanyCode = companyCode
            };
            pm.AddEntity(entity);
            return entity;
        }
    }
}
