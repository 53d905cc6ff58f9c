/*
 * Creates QuickBooks journal entries and reads them back by date. Create_Payment builds a
 * JournalEntry body with one line per ItemsInfo entry and sends it through QBApi.Create.
 * Query_Range pages through a JournalEntry query with QBApi.Send, reads each page as XML and
 * gathers the entries by DocNumber until a short page ends the loop.
 */
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Globalization;
using System.Xml;
using EntityServices.ViewModels;
using Newtonsoft.Json.Linq;

namespace QBCls
{
    public static class QBJournalEntry
    {
        // Creates a JournalEntry. Keys: TxnDate, DocNumber, Memo, ItemsInfo (PostingType=AccountId=Description=Amount).
        public static string Create_Payment(NameValueCollection values, ref string TxnID, ref string SyncToken, QBCredentialViewModel cred)
        {
            TxnID = SyncToken = "";
            try
            {
                var body = new JObject();
                QBApi.PutDate(body, "TxnDate", QBApi.Value(values, "TxnDate"));
                QBApi.Put(body, "DocNumber", QBApi.Value(values, "DocNumber"));
                QBApi.Put(body, "PrivateNote", QBApi.Value(values, "Memo"));
                var lines = new JArray();
                // Fields follow the layout above: 0 is the posting type, 1 the account id, 2 the
                // description and 3 the amount. For example, Debit=42=Cash=10.50 posts 10.50 as a
                // debit to account 42.
                foreach (string[] f in QBApi.Lines(QBApi.Value(values, "ItemsInfo")))
                {
                    var detail = new JObject();
                    QBApi.Put(detail, "PostingType", QBApi.Field(f, 0));
                    QBApi.PutRef(detail, "AccountRef", QBApi.Field(f, 1));
                    // Amount and DetailType sit on the line itself; the posting type and account
                    // sit in the nested JournalEntryLineDetail.
                    var line = new JObject { ["Amount"] = QBApi.Number(QBApi.Field(f, 3)), ["DetailType"] = "JournalEntryLineDetail" };
                    QBApi.Put(line, "Description", QBApi.Field(f, 2));
                    line["JournalEntryLineDetail"] = detail;
                    lines.Add(line);
                }
                body["Line"] = lines;
                return QBApi.Create(cred, "JournalEntry", body, ref TxnID, ref SyncToken);
            }
            catch (Exception ex)
            {
                TxnID = SyncToken = "";
                return ex.Message;
            }
        }

        // Journal entries dated on or after start, keyed by DocNumber; the value is the JournalEntry element. Null on error.
        public static Dictionary<string, XmlNode> Query_Range(QBCredentialViewModel cred, DateTime start, string contentType)
        {
            try
            {
                var journals = new Dictionary<string, XmlNode>();
                // The start date is sent as a quoted yyyy-MM-dd value, so its time of day is
                // ignored.
                string select = "select * from JournalEntry where TxnDate >= " + QBApi.Quote(start.ToString("yyyy-MM-dd", CultureInfo.InvariantCulture));
                // Positions run 1, 1 + PageSize and so on; the loop has no other bound and ends
                // only by returning.
                for (int position = 1; ; position += QBApi.PageSize)
                {
                    // The reply is parsed as XML, so a non-XML reply throws and gives null; a send
                    // error also discards the pages already read.
                    string error = QBApi.Send(cred, "GET", QBApi.QueryPath(select, position), null, contentType, out string text);
                    if (error != null)
                    {
                        return null;
                    }
                    var doc = new XmlDocument();
                    doc.LoadXml(text);
                    // A Fault element anywhere in the reply makes the whole range come back as
                    // null.
                    if (doc.GetElementsByTagName("Fault").Count > 0)
                    {
                        return null;
                    }
                    XmlNodeList page = doc.GetElementsByTagName("JournalEntry");
                    foreach (XmlNode journal in page)
                    {
                        string docNumber = journal["DocNumber"]?.InnerText;
                        if (!string.IsNullOrEmpty(docNumber))
                        {
                            // A later entry with the same DocNumber replaces the earlier one, and
                            // entries without a DocNumber are skipped.
                            journals[docNumber] = journal;
                        }
                    }
                    // A page shorter than PageSize is the last. When the total is an exact
                    // multiple of PageSize, one more request returns an empty page to end the
                    // loop.
                    if (page.Count < QBApi.PageSize)
                    {
                        return journals;
                    }
                }
            }
            catch (Exception)
            {
                return null;
            }
        }
    }
}
