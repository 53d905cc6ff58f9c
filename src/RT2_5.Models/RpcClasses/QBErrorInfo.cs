/*
 * Carries the details of one failed QuickBooks posting, which AddErrorLog_RPC turns into a
 * QB_ErrorLog row.
 */
using System;

namespace RT2_5.Models.RpcClasses
{
    // What went wrong posting one RT record to QuickBooks; stored by QB_SyncRPC.AddErrorLog_RPC.
    public class QBErrorInfo
    {
        /// <summary>
        /// Error is set only here and cannot change afterwards.
        /// </summary>
        public QBErrorInfo(string error)
        {
            Error = error;
        }

        public string Error { get; }

        public long CompanyCode { get; set; }

        public string PkId { get; set; }

        public string Operation { get; set; }

        /// <summary>
        /// Never null, unlike QB_ErrorLog.Date; a value that was never set stays DateTime.MinValue.
        /// </summary>
        public DateTime Date { get; set; }

        public string StoreName { get; set; }

        public string DocNumber { get; set; }

        public string CustomerName { get; set; }

        public string VendorName { get; set; }
    }
}
