/*
 * Reads, creates and voids QuickBooks Online payments through QBApi and maps the rows into Payment
 * models. QBRequest and CallStatus are static, so they are shared by all callers and reflect only
 * the most recent call that set them. Get_Payment reports failure through CallStatus and an empty
 * list, while QueryPayment throws on a failed query. Create_Payment and Void_Payment return "Done"
 * or the fault text and record their request body in QBRequest before sending.
 */
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Linq;
using EntityServices.ViewModels;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using QBCls.Models;

namespace QBCls
{
    public static class QBPayment
    {
        // The body of the last request sent.
        public static string QBRequest { get; private set; } = string.Empty;

        // "Done" or the error of the last Get_Payment.
        public static string CallStatus { get; private set; } = string.Empty;

        // Payments changed at or after since, oldest change first.
        public static List<Payment> Get_Payment(Payment payment, QBCredentialViewModel cred, DateTime since)
        {
            // On failure rows is empty, so the result is an empty list and only CallStatus tells a
            // failed read apart from a period with no changes.
            string error = QBApi.Query(cred, "Payment", "select * from Payment where MetaData.LastUpdatedTime >= " + QBApi.QueryTime(since) + " orderby MetaData.LastUpdatedTime", out List<JObject> rows);
            CallStatus = error ?? "Done";
            return rows.Select(ToPayment).ToList();
        }

        public static List<Payment> QueryPayment(string quotedId, QBCredentialViewModel cred)
        {
            // Unlike Get_Payment this throws on a failed query and leaves CallStatus as it was.
            return QBApi.Rows(cred, "Payment", "select * from Payment where Id = " + QBApi.Quote(quotedId)).Select(ToPayment).ToList();
        }

        // Keys: CustomerRefID, ItemsInfo (InvoiceId=Amount, '^' between lines), TxnDate, DocNumber, PrivateNote, TotalAmt, DepositToAccountRef.
        public static string Create_Payment(NameValueCollection values, ref string TxnID, ref string SyncToken, QBCredentialViewModel cred)
        {
            TxnID = SyncToken = "";
            try
            {
                var body = new JObject();
                QBApi.PutRef(body, "CustomerRef", QBApi.Value(values, "CustomerRefID"));
                // TotalAmt is always sent, and is 0 when blank or unparsable.
                body["TotalAmt"] = QBApi.Number(QBApi.Value(values, "TotalAmt"));
                QBApi.PutDate(body, "TxnDate", QBApi.Value(values, "TxnDate"));
                // DocNumber is sent as PaymentRefNum, which ToPayment reads back first.
                QBApi.Put(body, "PaymentRefNum", QBApi.Value(values, "DocNumber"));
                QBApi.Put(body, "PrivateNote", QBApi.Value(values, "PrivateNote"));
                QBApi.PutRef(body, "DepositToAccountRef", QBApi.Value(values, "DepositToAccountRef"));
                var lines = new JArray();
                // Each ItemsInfo line applies an amount to one invoice, e.g. "145=50.00^146=25"
                // applies 50.00 to invoice 145 and 25 to invoice 146; a line without an invoice id
                // is skipped.
                foreach (string[] f in QBApi.Lines(QBApi.Value(values, "ItemsInfo")))
                {
                    if (QBApi.Field(f, 0) == null)
                    {
                        continue;
                    }
                    var linked = new JObject { ["TxnId"] = QBApi.Field(f, 0), ["TxnType"] = "Invoice" };
                    lines.Add(new JObject { ["Amount"] = QBApi.Number(QBApi.Field(f, 1)), ["LinkedTxn"] = new JArray(linked) });
                }
                // When no line names an invoice, Line is left out entirely rather than sent as an
                // empty array.
                if (lines.Count > 0)
                {
                    body["Line"] = lines;
                }
                // The body is recorded before sending, so QBRequest holds it even when the call
                // fails.
                QBRequest = body.ToString(Formatting.None);
                return QBApi.Create(cred, "Payment", body, ref TxnID, ref SyncToken);
            }
            catch (Exception ex)
            {
                TxnID = SyncToken = "";
                return ex.Message;
            }
        }

        // Keys: TxnId, SyncToken (the payment to void).
        public static string Void_Payment(NameValueCollection values, ref string TxnID, ref string SyncToken, QBCredentialViewModel cred)
        {
            TxnID = SyncToken = "";
            try
            {
                // The body is a sparse Id and SyncToken pair sent with operation void; on success
                // TxnID and SyncToken receive the values QuickBooks answers with.
                var body = new JObject { ["Id"] = QBApi.Value(values, "TxnId"), ["SyncToken"] = QBApi.Value(values, "SyncToken"), ["sparse"] = true };
                QBRequest = body.ToString(Formatting.None);
                return QBApi.Create(cred, "Payment", body, ref TxnID, ref SyncToken, "void");
            }
            catch (Exception ex)
            {
                TxnID = SyncToken = "";
                return ex.Message;
            }
        }

        /// <summary>
        /// Balance takes UnappliedAmt, DocNumber prefers PaymentRefNum over DocNumber, and
        /// CustomerRef is null when the row has no customer reference.
        /// </summary>
        private static Payment ToPayment(JObject row)
        {
            return new Payment
            {
                Id = QBApi.Text(row["Id"]),
                SyncToken = QBApi.Text(row["SyncToken"]),
                DocNumber = QBApi.Text(row["PaymentRefNum"]) ?? QBApi.Text(row["DocNumber"]),
                TxnDate = QBApi.Text(row["TxnDate"]),
                TotalAmt = QBApi.Text(row["TotalAmt"]),
                Balance = QBApi.Text(row["UnappliedAmt"]),
                CustomerRef = row["CustomerRef"] == null ? null : new ReferenceType { name = QBApi.Text(row["CustomerRef"]["name"]), value = QBApi.Text(row["CustomerRef"]["value"]) },
                CustomerID = QBApi.Text(row["CustomerRef"]?["value"]),
                Memo = QBApi.Text(row["PrivateNote"]),
                MetaData = QBApi.Meta(row["MetaData"])
            };
        }
    }
}
