/*
 * Records each RT record posted to QuickBooks. An abstract base holds column descriptors for PkId
 * and Type, and Create adds a row that holds only the company code to the PersistenceManager.
 */
using System;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;
using IdeaBlade.Persistence;
using RT2_5.Models.Interfaces;

namespace RT2_5.Models
{
    public abstract class QB_SyncHistoryDataRow : Entity
    {
        /// <summary>
        /// Together with TypeEntityColumn, this names the two columns that pick out the history
        /// rows of one RT record of one kind; each is created once per process.
        /// </summary>
        public static readonly EntityColumn PkIdEntityColumn =
            new EntityColumn(typeof(QB_SyncHistory), "PkId");
        public static readonly EntityColumn TypeEntityColumn =
            new EntityColumn(typeof(QB_SyncHistory), "Type");
    }

    // One RT record posted to QuickBooks: PkId is the RT record, TxnID the QuickBooks transaction.
    public class QB_SyncHistory : QB_SyncHistoryDataRow
    {
        [Key, DatabaseGenerated(DatabaseGeneratedOption.Identity)]
        public long Id { get; set; }

        public long CompanyCode { get; set; }
        public string PkId { get; set; }
        /// <summary>
        /// The QuickBooks transaction id, kept as text.
        /// </summary>
        public string TxnID { get; set; }
        /// <summary>
        /// Nullable, so a row can exist before a sync token is known.
        /// </summary>
        public int? SyncToken { get; set; }
        public string Type { get; set; }
        /// <summary>
        /// The amount posted; it defaults to 0 until set.
        /// </summary>
        public decimal SyncAmount { get; set; }
        public string StoreName { get; set; }
        public string CustomerName { get; set; }
        public string VendorName { get; set; }
        public string DocNumber { get; set; }
        /// <summary>
        /// Null until set; Create does not stamp it.
        /// </summary>
        public DateTime? SyncDate { get; set; }

        public static QB_SyncHistory Create(PersistenceManager pm, long companyCode,
            ILoggingService logger, string loggingLevel)
        {
            var entity = new QB_SyncHistory
            {
                CompanyCode = companyCode
            };
            pm.AddEntity(entity);
            return entity;
        }
    }
}
