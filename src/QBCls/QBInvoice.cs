/*
 * Reads invoices from QuickBooks Online into Invoice models and creates new ones from name/value
 * input. Both reads go through QBApi.Rows, so a failed query throws rather than returning an empty
 * list. Create_Invoice reports failure as returned text instead, and on success returns "Done"
 * with TxnID and SyncToken set.
 */
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Linq;
using EntityServices.ViewModels;
using Newtonsoft.Json.Linq;
using QBCls.Models;

namespace QBCls
{
    public static class QBInvoice
    {
        // Invoices whose MetaData.LastUpdatedTime is at or after since.
        public static List<Invoice> Get_Invoice(DateTime since, QBCredentialViewModel cred)
        {
            // since is sent with the machine's UTC offset through QueryTime, and every page of
            // matches is read.
            return Read(cred, "select * from Invoice where MetaData.LastUpdatedTime >= " + QBApi.QueryTime(since));
        }

        public static List<Invoice> QueryInvoice(string txnId, QBCredentialViewModel cred)
        {
            // txnId goes through Quote, so an id that is already quoted passes through unchanged.
            return Read(cred, "select * from Invoice where Id = " + QBApi.Quote(txnId));
        }

        // Keys: CustomerRefID, ItemsInfo (ItemId=Description=Qty=Amount=TaxCode), TxnDate, DueDate, DocNumber, Memo, DepositToAccountRef.
        public static string Create_Invoice(NameValueCollection values, ref string TxnID, ref string SyncToken, QBCredentialViewModel cred)
        {
            // The outputs are reset up front, so a caller never sees ids left from an earlier call
            // after a failure.
            TxnID = SyncToken = "";
            try
            {
                var body = new JObject();
                QBApi.PutRef(body, "CustomerRef", QBApi.Value(values, "CustomerRefID"));
                QBApi.PutDate(body, "TxnDate", QBApi.Value(values, "TxnDate"));
                QBApi.PutDate(body, "DueDate", QBApi.Value(values, "DueDate"));
                QBApi.Put(body, "DocNumber", QBApi.Value(values, "DocNumber"));
                QBApi.Put(body, "PrivateNote", QBApi.Value(values, "Memo"));
                QBApi.PutRef(body, "DepositToAccountRef", QBApi.Value(values, "DepositToAccountRef"));
                // Line is always set, and is an empty array when ItemsInfo is blank.
                body["Line"] = QBApi.SalesLines(QBApi.Value(values, "ItemsInfo"));
                return QBApi.Create(cred, "Invoice", body, ref TxnID, ref SyncToken);
            }
            catch (Exception ex)
            {
                TxnID = SyncToken = "";
                return ex.Message;
            }
        }

        private static List<Invoice> Read(QBCredentialViewModel cred, string select)
        {
            return QBApi.Rows(cred, "Invoice", select).Select(ToInvoice).ToList();
        }

        /// <summary>
        /// Missing fields stay null except DocNumber, which becomes ""; Memo prefers the customer
        /// memo over the private note, CustomerRef holds the customer's name and CustomerID its id.
        /// </summary>
        private static Invoice ToInvoice(JObject row)
        {
            return new Invoice
            {
                Id = QBApi.Text(row["Id"]),
                SyncToken = QBApi.Text(row["SyncToken"]),
                DocNumber = QBApi.Text(row["DocNumber"]) ?? "",
                TxnDate = QBApi.Text(row["TxnDate"]),
                DueDate = QBApi.Text(row["DueDate"]),
                TotalAmt = QBApi.Text(row["TotalAmt"]),
                Balance = QBApi.Text(row["Balance"]),
                CustomerRef = QBApi.Text(row["CustomerRef"]?["name"]),
                CustomerID = QBApi.Text(row["CustomerRef"]?["value"]),
                Memo = QBApi.Text(row["CustomerMemo"]?["value"]) ?? QBApi.Text(row["PrivateNote"]),
                MetaData = QBApi.Meta(row["MetaData"])
            };
        }
    }
}
