/*
 * Builds a QuickBooks credit memo from name-value input and sends it through QBApi.Create. The
 * body is kept in QBRequest for later inspection, and errors come back as the returned string.
 */
using System;
using System.Collections.Specialized;
using EntityServices.ViewModels;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace QBCls
{
    public static class QBCreditMemo
    {
        // The body of the last request sent.
        public static string QBRequest { get; private set; } = string.Empty;

        // Keys: CustomerRefID, ItemsInfo (ItemId=Description=Qty=Amount=TaxCode), TxnDate, DocNumber, Memo, TotalAmt.
        // DepositToAccountRef is not a CreditMemo field in QuickBooks Online, so it is not sent.
        public static string Create_CreditMemo(NameValueCollection values, ref string TxnID, ref string SyncToken, QBCredentialViewModel cred)
        {
            // The ids are cleared first and again on an exception, so an exception never leaves
            // ids from an earlier call.
            TxnID = SyncToken = "";
            try
            {
                var body = new JObject();
                QBApi.PutRef(body, "CustomerRef", QBApi.Value(values, "CustomerRefID"));
                QBApi.PutDate(body, "TxnDate", QBApi.Value(values, "TxnDate"));
                QBApi.Put(body, "DocNumber", QBApi.Value(values, "DocNumber"));
                QBApi.Put(body, "PrivateNote", QBApi.Value(values, "Memo"));
                // The total is sent only when a TotalAmt value is given, and it is converted
                // through QBApi.Number.
                if (QBApi.Value(values, "TotalAmt") != null)
                {
                    body["TotalAmt"] = QBApi.Number(QBApi.Value(values, "TotalAmt"));
                }
                body["Line"] = QBApi.SalesLines(QBApi.Value(values, "ItemsInfo"));
                QBRequest = body.ToString(Formatting.None);
                return QBApi.Create(cred, "CreditMemo", body, ref TxnID, ref SyncToken);
            }
            catch (Exception ex)
            {
                TxnID = SyncToken = "";
                return ex.Message;
            }
        }
    }
}
