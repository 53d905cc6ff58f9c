/*
 * Builds and sends QuickBooks Online requests and turns the answers into JObjects or error text.
 * Send is the single HTTP path; Post and Query add fault detection on top of it through Read and
 * FaultDetail, and Create, QueryExpense and ModifyExpense build on those. Most methods report
 * failure as a returned string, with null or "Done" meaning success, while Rows and ReadAll throw
 * instead. The Put helpers and SalesLines and ExpenseLines build request bodies from caret- and
 * equals-delimited ItemsInfo text, and Text, Time, Meta and Number read values back with the
 * invariant culture.
 */
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;
using System.Xml;
using EntityServices.ViewModels;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using QBCls.Models;

namespace QBCls
{
    // Talks to the QuickBooks Online v3 REST API: sends a request, reads the answer or the fault.
    internal static class QBApi
    {
        /// <summary>
        /// Rows requested per query page; Query stops paging once a page comes back shorter than
        /// this.
        /// </summary>
        internal const int PageSize = 1000;
        private const string Json = "application/json";
        /// <summary>
        /// Used by the parsing and formatting here so that dates and decimals do not depend on the
        /// machine's culture.
        /// </summary>
        private static readonly CultureInfo Invariant = CultureInfo.InvariantCulture;
        /// <summary>
        /// Keeps date strings as text and reads numbers as decimal, so Text returns the value as it
        /// was sent rather than a reparsed DateTime or a rounded double.
        /// </summary>
        private static readonly JsonSerializerSettings ReadSettings = new JsonSerializerSettings
        {
            DateParseHandling = DateParseHandling.None,
            FloatParseHandling = FloatParseHandling.Decimal
        };

        // Returns null on success (answer text in response), else the fault's Detail or the exception message.
        internal static string Send(QBCredentialViewModel cred, string method, string path, string body, string accept, out string response)
        {
            // response stays null whenever an error text is returned.
            response = null;
            try
            {
                // The URL is the configured base URL without its trailing slash, then
                // /v3/company/, the realm id and path; path may carry its own query string, such
                // as Post's "payment?operation=void" or Query's "query?query=...".
                string url = RT_QBOnlineLink.Properties.Settings.Default.QboBaseUrl.TrimEnd('/') + "/v3/company/" + cred.RealmId + "/" + path;
                var request = (HttpWebRequest)WebRequest.Create(url);
                request.Method = method;
                request.Accept = accept;
                // The content type is JSON even on a GET that sends no body.
                request.ContentType = Json;
                // A rejected token comes back as an HTTP error status, which GetResponse raises as
                // a WebException handled below.
                request.Headers[HttpRequestHeader.Authorization] = "Bearer " + cred.AccessToken;
                // Only a non-null body opens the request stream; Query's GET calls pass null.
                if (body != null)
                {
                    byte[] bytes = Encoding.UTF8.GetBytes(body);
                    // ContentLength counts UTF-8 bytes, not characters, so a character such as é
                    // adds 2.
                    request.ContentLength = bytes.Length;
                    using (Stream stream = request.GetRequestStream())
                    {
                        stream.Write(bytes, 0, bytes.Length);
                    }
                }
                // GetResponse throws WebException for error status codes, so reaching the read
                // means the call succeeded.
                using (var answer = (HttpWebResponse)request.GetResponse())
                using (var reader = new StreamReader(answer.GetResponseStream()))
                {
                    response = reader.ReadToEnd();
                }
                return null;
            }
            catch (WebException ex)
            {
                string text = null;
                // ex.Response is null when no HTTP answer arrived at all, such as a failed
                // connection; then only ex.Message can be returned.
                if (ex.Response != null)
                {
                    using (var reader = new StreamReader(ex.Response.GetResponseStream()))
                    {
                        text = reader.ReadToEnd();
                    }
                    // The error response is closed explicitly because it is not covered by a using
                    // block.
                    ex.Response.Close();
                }
                // The fault text from QuickBooks is preferred, falling back to the exception
                // message when the body is empty or holds no recognizable fault.
                return FaultDetail(text) ?? ex.Message;
            }
            catch (Exception ex)
            {
                // Failures outside HTTP, such as a malformed URL, return just the exception's
                // message.
                return ex.Message;
            }
        }

        /// <summary>
        /// Handles both XML and JSON fault bodies, chosen by the first non-blank character; empty
        /// text, a body without a fault element and text that fails to parse all give null, which
        /// lets callers fall back to their own message.
        /// </summary>
        internal static string FaultDetail(string text)
        {
            if (string.IsNullOrWhiteSpace(text))
            {
                return null;
            }
            try
            {
                if (text.TrimStart().StartsWith("<"))
                {
                    var doc = new XmlDocument();
                    doc.LoadXml(text);
                    XmlNodeList details = doc.GetElementsByTagName("Detail");
                    XmlNodeList messages = doc.GetElementsByTagName("Message");
                    // Detail is preferred over Message, and only the first element of each is
                    // read.
                    return details.Count > 0 ? details[0].InnerText : messages.Count > 0 ? messages[0].InnerText : null;
                }
                var json = JsonConvert.DeserializeObject<JObject>(text, ReadSettings);
                // Only the first entry of Fault.Error is reported, with Detail preferred over
                // Message.
                JToken error = json?["Fault"]?["Error"]?.FirstOrDefault();
                return error == null ? null : Text(error["Detail"]) ?? Text(error["Message"]);
            }
            catch (Exception)
            {
                return null;
            }
        }

        // Reads a JSON answer; returns null when it holds no fault, else the fault text.
        internal static string Read(string text, out JObject json)
        {
            // Text that is not JSON throws here; Post and Query catch that in their own handlers,
            // and an empty string deserializes to null and gets the fixed message below.
            json = JsonConvert.DeserializeObject<JObject>(text, ReadSettings);
            if (json == null)
            {
                return "Empty answer from QuickBooks";
            }
            // A Fault whose text cannot be extracted still counts as a failure through the fixed
            // fallback message.
            return json["Fault"] != null ? FaultDetail(text) ?? "QuickBooks returned a fault" : null;
        }

        // Creates, updates (sparse) or runs an operation on one entity; stored is the entity QuickBooks answers with.
        internal static string Post(QBCredentialViewModel cred, string entity, JObject body, string operation, out JObject stored)
        {
            stored = null;
            try
            {
                // The path is lowercased, e.g. entity "Payment" with operation "void" gives
                // "payment?operation=void".
                string path = entity.ToLowerInvariant() + (operation == null ? "" : "?operation=" + operation);
                string error = Send(cred, "POST", path, body.ToString(Newtonsoft.Json.Formatting.None), Json, out string text);
                if (error == null)
                {
                    error = Read(text, out JObject json);
                    // The saved entity sits under a property named exactly as entity, e.g.
                    // json["Invoice"], so the casing of entity matters here even though the path
                    // is lowercased.
                    stored = error == null ? json[entity] as JObject : null;
                    // A successful answer without the expected entity is turned into an error, so
                    // a null error always comes with a non-null stored.
                    if (error == null && stored == null)
                    {
                        error = "QuickBooks answered without a " + entity;
                    }
                }
                return error;
            }
            catch (Exception ex)
            {
                stored = null;
                return ex.Message;
            }
        }

        // Runs a select over every page (startposition/maxresults); rows is empty on failure.
        internal static string Query(QBCredentialViewModel cred, string entity, string select, out List<JObject> rows)
        {
            rows = new List<JObject>();
            try
            {
                // startposition is 1-based, so with PageSize 1000 the pages start at 1, 1001, 2001
                // and so on.
                for (int start = 1; ; start += PageSize)
                {
                    string error = Send(cred, "GET", QueryPath(select, start), null, Json, out string text);
                    JObject json = null;
                    if (error == null)
                    {
                        error = Read(text, out json);
                    }
                    if (error != null)
                    {
                        // A failure on any page discards the rows gathered from earlier pages, so
                        // callers never get a partial result.
                        rows.Clear();
                        return error;
                    }
                    // A missing or non-array entry for entity is taken as no further rows and ends
                    // the query successfully.
                    var page = json["QueryResponse"]?[entity] as JArray;
                    if (page == null)
                    {
                        return null;
                    }
                    rows.AddRange(page.OfType<JObject>());
                    // A short page is the last one; a full page triggers another request even if
                    // that one turns out empty, so exactly 1000 matching rows cost two calls.
                    if (page.Count < PageSize)
                    {
                        return null;
                    }
                }
            }
            catch (Exception ex)
            {
                rows.Clear();
                return ex.Message;
            }
        }

        internal static string QueryPath(string select, int start)
        {
            // For example, start 1001 appends " startposition 1001 maxresults 1000" to select, and
            // the whole statement is then URL-escaped into one query parameter.
            string sql = select + " startposition " + start + " maxresults " + PageSize;
            return "query?query=" + Uri.EscapeDataString(sql);
        }

        // The rows of a select; throws the query's error, so that a failed read is not taken for an empty one.
        internal static List<JObject> Rows(QBCredentialViewModel cred, string entity, string select)
        {
            string error = Query(cred, entity, select, out List<JObject> rows);
            if (error != null)
            {
                throw new Exception(error);
            }
            return rows;
        }

        internal static List<T> ReadAll<T>(QBCredentialViewModel cred, string entity, string select, Action<T, JObject> fill = null)
        {
            // Rows throws on a failed query, so ReadAll does too; each row is deserialized into T
            // by property name and fill then sets whatever ToObject could not map.
            return Rows(cred, entity, select).Select(r => ToModel(r, fill)).ToList();
        }

        internal static T ToModel<T>(JObject row, Action<T, JObject> fill)
        {
            T model = row.ToObject<T>();
            fill?.Invoke(model, row);
            return model;
        }

        /// <summary>
        /// Always returns an object, even when MetaData is missing, with a null time wherever the
        /// value is absent or cannot be parsed.
        /// </summary>
        internal static ModificationMetaData Meta(JToken metaData)
        {
            return new ModificationMetaData
            {
                CreateTime = Time(metaData?["CreateTime"]),
                LastUpdatedTime = Time(metaData?["LastUpdatedTime"])
            };
        }

        internal static DateTime? Time(JToken token)
        {
            DateTimeOffset time;
            // Text with an offset such as -05:00 is converted to the machine's local time, and
            // text without an offset is taken as local already.
            return DateTimeOffset.TryParse(Text(token), Invariant, DateTimeStyles.AssumeLocal, out time) ? time.LocalDateTime : (DateTime?)null;
        }

        // A date-time as QuickBooks queries take it: 2024-01-31T08:00:00-05:00.
        internal static string QueryTime(DateTime time)
        {
            // zzz writes the machine's UTC offset with a colon, such as -05:00, and the value is
            // wrapped in single quotes for the query.
            return Quote(time.ToString("yyyy-MM-dd'T'HH:mm:sszzz", Invariant));
        }

        internal static string Quote(string value)
        {
            // Input already wrapped in single quotes passes through unchanged; otherwise inner
            // quotes are backslash-escaped, so O'Neil becomes 'O\'Neil', a lone ' becomes '\'' and
            // null becomes ''.
            value = (value ?? "").Trim();
            if (value.Length > 1 && value.StartsWith("'") && value.EndsWith("'"))
            {
                return value;
            }
            return "'" + value.Replace("'", "\\'") + "'";
        }

        internal static string Text(JToken token)
        {
            var value = token as JValue;
            // Only JValue tokens give text; objects, arrays, missing tokens and JSON null give
            // null, and numbers are formatted invariantly, so decimal 12.50 gives "12.50".
            return value?.Value == null ? null : Convert.ToString(value.Value, Invariant);
        }

        internal static string Value(NameValueCollection values, string key)
        {
            string value = values?[key];
            // A null collection, a missing key and a blank value all give null, which makes the
            // Put helpers leave the property out.
            return string.IsNullOrWhiteSpace(value) ? null : value.Trim();
        }

        internal static decimal Number(string text)
        {
            decimal number;
            // Commas are removed as thousands separators, so "1,234.50" gives 1234.50; null or
            // unparsable text gives 0, because TryParse sets 0 when it fails.
            decimal.TryParse((text ?? "").Replace(",", ""), NumberStyles.Number, Invariant, out number);
            return number;
        }

        internal static void Put(JObject entity, string name, string value)
        {
            // A blank value leaves the property out rather than sending an empty string.
            if (!string.IsNullOrWhiteSpace(value))
            {
                entity[name] = value.Trim();
            }
        }

        internal static void PutRef(JObject entity, string name, string value)
        {
            if (!string.IsNullOrWhiteSpace(value))
            {
                // A reference is sent as an object holding only the trimmed id under "value"; a
                // blank id leaves it out.
                entity[name] = new JObject { ["value"] = value.Trim() };
            }
        }

        internal static void PutDate(JObject entity, string name, string value)
        {
            DateTime date;
            // A date that parses is normalized to yyyy-MM-dd; anything else is passed on trimmed
            // as given, and blank text is left out by Put.
            if (DateTime.TryParse(value, Invariant, DateTimeStyles.None, out date))
            {
                value = date.ToString("yyyy-MM-dd", Invariant);
            }
            Put(entity, name, value);
        }

        // Creates (or updates / runs operation on) a transaction; returns "Done" with its Id and SyncToken, else the fault text with both "".
        internal static string Create(QBCredentialViewModel cred, string entity, JObject body, ref string txnId, ref string syncToken, string operation = null)
        {
            string error = Post(cred, entity, body, operation, out JObject stored);
            // stored is non-null whenever error is null, because Post turns a missing entity into
            // an error; a missing Id or SyncToken becomes "" rather than null.
            txnId = error == null ? Text(stored["Id"]) ?? "" : "";
            syncToken = error == null ? Text(stored["SyncToken"]) ?? "" : "";
            return error ?? "Done";
        }

        // Bill / VendorCredit by Id: its Id, SyncToken, VendorRef value and first line's Id.
        internal static string QueryExpense(QBCredentialViewModel cred, string entity, string txnId, ref string id, ref string syncToken, ref string vendorRefId, ref string lineId)
        {
            // All four outputs are reset first, so a failure never leaves values from an earlier
            // call.
            id = syncToken = vendorRefId = lineId = "";
            try
            {
                // A query error is returned as text rather than thrown.
                string error = Query(cred, entity, "select * from " + entity + " where Id = " + Quote(txnId), out List<JObject> rows);
                if (error != null)
                {
                    return error;
                }
                if (rows.Count == 0)
                {
                    return entity + " " + txnId + " not found";
                }
                JObject found = rows[0];
                id = Text(found["Id"]) ?? "";
                syncToken = Text(found["SyncToken"]) ?? "";
                vendorRefId = Text(found["VendorRef"]?["value"]) ?? "";
                // Only the first line's Id is read, and it is "" when the transaction has no
                // lines.
                lineId = Text((found["Line"] as JArray)?.FirstOrDefault()?["Id"]) ?? "";
                return "Done";
            }
            catch (Exception ex)
            {
                id = syncToken = vendorRefId = lineId = "";
                return ex.Message;
            }
        }

        // Sparse update of a Bill / VendorCredit: keys ID, SyncToken, VendorRefID, DocNumber, Memo, TxnLineID + LineCost.
        internal static string ModifyExpense(QBCredentialViewModel cred, string entity, NameValueCollection values, ref string newTxnId, ref string lineIdFound)
        {
            newTxnId = lineIdFound = "";
            try
            {
                // ID and SyncToken are read as given; the stored transaction is only fetched below
                // when a line has to change.
                string id = Value(values, "ID");
                string syncToken = Value(values, "SyncToken");
                // Without TxnLineID only the header fields are updated and no lines are sent.
                string lineId = Value(values, "TxnLineID");
                JArray lines = null;
                if (lineId != null)
                {
                    // A sparse update replaces the whole Line list, so send every line back with the one changed.
                    string error = Query(cred, entity, "select * from " + entity + " where Id = " + Quote(id), out List<JObject> rows);
                    if (error != null)
                    {
                        return error;
                    }
                    if (rows.Count == 0)
                    {
                        return entity + " " + id + " not found";
                    }
                    // A SyncToken supplied by the caller wins; otherwise the one just read is
                    // used.
                    syncToken = syncToken ?? Text(rows[0]["SyncToken"]);
                    lines = rows[0]["Line"] as JArray;
                    JObject line = lines?.OfType<JObject>().FirstOrDefault(l => Text(l["Id"]) == lineId);
                    if (line != null)
                    {
                        // The line's Amount becomes LineCost, which is 0 when LineCost is blank or
                        // cannot be parsed.
                        decimal amount = Number(Value(values, "LineCost"));
                        line["Amount"] = amount;
                        var detail = line["ItemBasedExpenseLineDetail"] as JObject;
                        decimal qty = Number(Text(detail?["Qty"]));
                        // UnitPrice is recalculated only for item-based lines with a positive Qty,
                        // e.g. LineCost 10 and Qty 3 give 3.33333; other lines keep only the new
                        // Amount.
                        if (detail != null && qty > 0)
                        {
                            detail["UnitPrice"] = UnitPrice(amount, qty);
                        }
                        lineIdFound = lineId;
                    }
                    else
                    {
                        // An unknown line id leaves lines out of the body, so the update goes
                        // ahead on the header fields alone and lineIdFound stays "".
                        lines = null;
                    }
                }
                var body = new JObject { ["Id"] = id, ["SyncToken"] = syncToken, ["sparse"] = true };
                PutRef(body, "VendorRef", Value(values, "VendorRefID"));
                Put(body, "DocNumber", Value(values, "DocNumber"));
                Put(body, "PrivateNote", Value(values, "Memo"));
                if (lines != null)
                {
                    body["Line"] = lines;
                }
                // The new SyncToken from the answer is not passed back to the caller.
                string syncTokenOut = "";
                string result = Create(cred, entity, body, ref newTxnId, ref syncTokenOut);
                // lineIdFound is cleared on failure, so it names a line only when the update went
                // through.
                if (result != "Done")
                {
                    lineIdFound = "";
                }
                return result;
            }
            catch (Exception ex)
            {
                newTxnId = lineIdFound = "";
                return ex.Message;
            }
        }

        // ItemsInfo: lines joined with '^', fields with '='.
        internal static List<string[]> Lines(string itemsInfo)
        {
            // Blank segments are dropped, so "A=x=2=10^^B=y=1=5" gives two field arrays; fields
            // are not trimmed here, Field does that.
            return (itemsInfo ?? "").Split('^').Where(l => !string.IsNullOrWhiteSpace(l)).Select(l => l.Split('=')).ToList();
        }

        internal static string Field(string[] fields, int index)
        {
            // An index past the end or a blank field gives null, so lines with fewer fields are
            // tolerated.
            return index < fields.Length && !string.IsNullOrWhiteSpace(fields[index]) ? fields[index].Trim() : null;
        }

        internal static decimal UnitPrice(decimal amount, decimal qty)
        {
            // Rounded to 5 decimals; a qty of zero or less makes the price equal to the whole
            // amount.
            return qty > 0 ? Math.Round(amount / qty, 5) : amount;
        }

        // Invoice and credit memo lines: ItemId=Description=Qty=Amount=TaxCode.
        internal static JArray SalesLines(string itemsInfo)
        {
            var lines = new JArray();
            foreach (string[] f in Lines(itemsInfo))
            {
                // Qty is sent only when positive, while UnitPrice is always set and equals Amount
                // when Qty is missing; e.g. "I1=Widget=4=10=T" gives Qty 4, UnitPrice 2.5 and
                // Amount 10.
                decimal qty = Number(Field(f, 2));
                decimal amount = Number(Field(f, 3));
                var detail = new JObject();
                PutRef(detail, "ItemRef", Field(f, 0));
                if (qty > 0)
                {
                    detail["Qty"] = qty;
                }
                detail["UnitPrice"] = UnitPrice(amount, qty);
                PutRef(detail, "TaxCodeRef", Field(f, 4));
                var line = new JObject { ["Amount"] = amount, ["DetailType"] = "SalesItemLineDetail" };
                Put(line, "Description", Field(f, 1));
                line["SalesItemLineDetail"] = detail;
                lines.Add(line);
            }
            return lines;
        }

        // Bill and vendor credit lines: ItemId=Description=Qty=Amount=AccountId.
        internal static JArray ExpenseLines(string itemsInfo)
        {
            var lines = new JArray();
            foreach (string[] f in Lines(itemsInfo))
            {
                decimal qty = Number(Field(f, 2));
                decimal amount = Number(Field(f, 3));
                var line = new JObject { ["Amount"] = amount };
                Put(line, "Description", Field(f, 1));
                var detail = new JObject();
                // An AccountId in the fifth field makes an account-based line and the ItemId is
                // then ignored; otherwise the line is item-based, with Qty and UnitPrice only when
                // Qty is positive.
                if (Field(f, 4) != null)
                {
                    PutRef(detail, "AccountRef", Field(f, 4));
                    line["DetailType"] = "AccountBasedExpenseLineDetail";
                    line["AccountBasedExpenseLineDetail"] = detail;
                }
                else
                {
                    PutRef(detail, "ItemRef", Field(f, 0));
                    if (qty > 0)
                    {
                        detail["Qty"] = qty;
                        detail["UnitPrice"] = UnitPrice(amount, qty);
                    }
                    line["DetailType"] = "ItemBasedExpenseLineDetail";
                    line["ItemBasedExpenseLineDetail"] = detail;
                }
                lines.Add(line);
            }
            return lines;
        }
    }
}
