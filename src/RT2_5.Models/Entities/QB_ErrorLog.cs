/*
 * Logs one failed posting of an RT record to QuickBooks. Create adds a row that holds only the
 * company code to the PersistenceManager, and QB_SyncRPC.AddErrorLog_RPC fills the row and saves
 * it.
 */
using System;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;
using IdeaBlade.Persistence;
using RT2_5.Models.Interfaces;

namespace RT2_5.Models
{
    // One failed attempt to post an RT record to QuickBooks.
    public class QB_ErrorLog : Entity
    {
        [Key, DatabaseGenerated(DatabaseGeneratedOption.Identity)]
        public long Id { get; set; }

        public long CompanyCode { get; set; }
        /// <summary>
        /// A string, so it can hold the key of any kind of RT record.
        /// </summary>
        public string PkId { get; set; }
        public string Operation { get; set; }
        public string Error { get; set; }
        /// <summary>
        /// Nullable here, although QBErrorInfo.Date, which fills it, is never null.
        /// </summary>
        public DateTime? Date { get; set; }
        public string StoreName { get; set; }
        public string CustomerName { get; set; }
        public string VendorName { get; set; }
        public string DocNumber { get; set; }

        /// <summary>
        /// A plain setter for Error, which AddErrorLog_RPC calls with the text from QBErrorInfo.
        /// </summary>
        public void SetError(string error)
        {
            Error = error;
        }

        public static QB_ErrorLog Create(PersistenceManager pm, long companyCode,
            ILoggingService logger, string loggingLevel)
        {
            var entity = new QB_ErrorLog
            {
                CompanyCode = companyCode
            };
            pm.AddEntity(entity);
            return entity;
        }
    }
}
