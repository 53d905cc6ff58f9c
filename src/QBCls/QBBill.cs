/*
 * Creates, looks up and changes QuickBooks bills. Create_Bill builds the JSON body itself and
 * hands it to QBApi.Create. The query and modify calls pass straight through to the shared expense
 * helpers with the entity name Bill. Each call returns a status string and passes the ids back
 * through ref parameters.
 */
using System;
using System.Collections.Specialized;
using EntityServices.ViewModels;
using Newtonsoft.Json.Linq;

namespace QBCls
{
    public static class QBBill
    {
        // Keys: VendorRefID, ItemsInfo (ItemId=Description=Qty=Amount=AccountId), DocNumber, Memo, TxnDate.
        public static string Create_Bill(NameValueCollection values, ref string TxnID, ref string SyncToken, QBCredentialViewModel cred)
        {
            // The ids are cleared first and again on an exception, so an exception never leaves
            // ids from an earlier call.
            TxnID = SyncToken = "";
            try
            {
                var body = new JObject();
                QBApi.PutRef(body, "VendorRef", QBApi.Value(values, "VendorRefID"));
                QBApi.PutDate(body, "TxnDate", QBApi.Value(values, "TxnDate"));
                QBApi.Put(body, "DocNumber", QBApi.Value(values, "DocNumber"));
                QBApi.Put(body, "PrivateNote", QBApi.Value(values, "Memo"));
                body["Line"] = QBApi.ExpenseLines(QBApi.Value(values, "ItemsInfo"));
                return QBApi.Create(cred, "Bill", body, ref TxnID, ref SyncToken);
            }
            catch (Exception ex)
            {
                TxnID = SyncToken = "";
                // Any exception while building or sending comes back as its message instead of
                // being thrown.
                return ex.Message;
            }
        }

        public static string Query_Bill(string txnId, ref string billId, ref string billSyncToken, ref string vendRefID, ref string txnLineID, QBCredentialViewModel cred)
        {
            return QBApi.QueryExpense(cred, "Bill", txnId, ref billId, ref billSyncToken, ref vendRefID, ref txnLineID);
        }

        public static string Modify_Bill(NameValueCollection values, ref string newTxnID, ref string txnLineIDFound, QBCredentialViewModel cred)
        {
            return QBApi.ModifyExpense(cred, "Bill", values, ref newTxnID, ref txnLineIDFound);
        }
    }
}
