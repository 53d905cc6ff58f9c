// Stand-in for the QuickBooks Online API (not Intuit's code): one company (realm) in memory, create/update/void, references, balances.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using Newtonsoft.Json.Linq;

namespace QboServer
{
    public class Company
    {
        public string RealmId, ClientId, ClientSecret, AccessToken, RefreshToken;

        /// <summary>
        /// Only these entity types exist here. Any other name, such as Employee or Estimate, which
        /// QuickBooks Online does serve, fails Canonical and gets a 400 fault from Query and Post.
        /// </summary>
        private static readonly string[] Names = { "Account", "Item", "TaxCode", "Customer", "Vendor", "Invoice", "CreditMemo", "Payment", "JournalEntry", "Bill", "VendorCredit" };
        private static readonly string[] Transactions = { "Invoice", "CreditMemo", "Payment", "JournalEntry", "Bill", "VendorCredit" };
        private readonly Dictionary<string, List<JObject>> _store = new Dictionary<string, List<JObject>>();
        private int _nextId = 1;

        public IList<JObject> Entities(string entityName)
        {
            lock (this)
            {
                string name = Canonical(entityName);
                return (name == null ? new List<JObject>() : List(name).Select(e => (JObject)e.DeepClone()).ToList()).AsReadOnly();
            }
        }

        internal static string Canonical(string name)
        {
            return Names.FirstOrDefault(n => n.Equals(name, StringComparison.OrdinalIgnoreCase));
        }

        internal JObject Query(string text)
        {
            QboQuery q = QboQuery.Parse(text);
            string name = Canonical(q.Entity);
            if (name == null)
            {
                throw new QboFault(400, "Error parsing query", "QueryParserError: Invalid context declaration : " + q.Entity, "4000");
            }
            List<JObject> rows = q.Apply(List(name)).Select(e => (JObject)e.DeepClone()).ToList();
            var answer = new JObject();
            if (rows.Count > 0)
            {
                answer[name] = new JArray(rows);
                answer["startPosition"] = q.StartPosition;
                answer["maxResults"] = rows.Count;
            }
            return new JObject { ["QueryResponse"] = answer };
        }

        internal JObject Post(string entity, JObject body, string operation)
        {
            string name = Canonical(entity);
            // Only void on Payment is accepted, and every other operation gives a 400 here.
            // QuickBooks Online also accepts operation=delete on transactions such as Invoice and
            // Bill, and operation=void on Invoice.
            if (name == null || (operation != null && !(operation == "void" && name == "Payment")))
            {
                throw new QboFault(400, "Unsupported Operation", "Operation " + (operation ?? "Create") + " is not supported for " + entity + ".", "500");
            }
            string id = (string)body["Id"];
            JObject e;
            if (operation == "void")
            {
                e = Void(id, body);
            }
            else if (string.IsNullOrEmpty(id))
            {
                e = Create(name, body);
            }
            else
            {
                e = Update(name, id, body);
            }
            Recompute(e);
            return new JObject { [name] = e.DeepClone() };
        }

        private List<JObject> List(string name)
        {
            List<JObject> list;
            if (!_store.TryGetValue(name, out list))
            {
                list = new List<JObject>();
                _store[name] = list;
            }
            return list;
        }

        private JObject Find(string name, string id)
        {
            return List(name).FirstOrDefault(e => (string)e["Id"] == id);
        }

        private JObject Create(string name, JObject body)
        {
            var e = (JObject)body.DeepClone();
            foreach (string p in new[] { "Id", "SyncToken", "MetaData", "sparse" })
            {
                e.Remove(p);
            }
            if (Array.IndexOf(Transactions, name) >= 0 && e["TxnDate"] == null)
            {
                e["TxnDate"] = DateTime.Today.ToString("yyyy-MM-dd", CultureInfo.InvariantCulture);
            }
            if ((name == "Invoice" || name == "Bill") && e["DueDate"] == null)
            {
                e["DueDate"] = e["TxnDate"];
            }
            if (Array.IndexOf(Transactions, name) < 0 && e["Active"] == null)
            {
                e["Active"] = true;
            }
            if (name == "Customer")
            {
                e["Balance"] = 0m;
            }
            Prepare(name, e, null, body["TotalAmt"] == null);
            int lineId = 1;
            foreach (JObject line in Lines(e))
            {
                line["Id"] = (lineId++).ToString(CultureInfo.InvariantCulture);
            }
            if (name == "Invoice")
            {
                e["Balance"] = Dec(e["TotalAmt"]);
            }
            e.AddFirst(new JProperty("SyncToken", "0"));
            e.AddFirst(new JProperty("Id", (_nextId++).ToString(CultureInfo.InvariantCulture)));
            string now = Now();
            e["MetaData"] = new JObject { ["CreateTime"] = now, ["LastUpdatedTime"] = now };
            List(name).Add(e);
            return e;
        }

        private JObject Update(string name, string id, JObject body)
        {
            JObject old = Existing(name, id, body);
            JObject e = body.Value<bool?>("sparse") == true
                ? (JObject)old.DeepClone()
                : new JObject { ["Id"] = id, ["SyncToken"] = old["SyncToken"], ["MetaData"] = old["MetaData"].DeepClone() };
            foreach (JProperty p in body.Properties().Where(p => p.Name != "Id" && p.Name != "SyncToken" && p.Name != "MetaData" && p.Name != "sparse"))
            {
                e[p.Name] = p.Value.DeepClone();
            }
            Prepare(name, e, id, body["TotalAmt"] == null && body["Line"] != null);
            Touch(e);
            List<JObject> list = List(name);
            list[list.IndexOf(old)] = e;
            return e;
        }

        private JObject Void(string id, JObject body)
        {
            JObject p = Existing("Payment", id, body);
            p["TotalAmt"] = 0m;
            foreach (JObject line in Lines(p))
            {
                line["Amount"] = 0m;
            }
            p["PrivateNote"] = "Voided";
            Touch(p);
            return p;
        }

        private JObject Existing(string name, string id, JObject body)
        {
            JObject e = Find(name, id);
            if (e == null)
            {
                throw new QboFault(400, "Object Not Found", "Object Not Found : Something you're trying to use has been made inactive. Check the fields with accounts, customers, items, vendors or employees.", "610");
            }
            if ((string)body["SyncToken"] != (string)e["SyncToken"])
            {
                throw new QboFault(400, "Stale Object Error", "Stale Object Error : You and root were working on this at the same time. root finished before you did, so your work was not saved.", "5010");
            }
            return e;
        }

        // Validation and computed fields shared by create and update; selfId is the entity's own Id on update.
        private void Prepare(string name, JObject e, string selfId, bool computeTotal)
        {
            foreach (JProperty p in e.Descendants().OfType<JProperty>().Where(p => p.Value is JObject).ToList())
            {
                string target = p.Name == "CustomerRef" ? "Customer" : p.Name == "VendorRef" ? "Vendor" : p.Name == "ItemRef" ? "Item"
                    : p.Name == "AccountRef" || p.Name == "DepositToAccountRef" ? "Account" : null;
                if (target == null) continue;
                string refId = (string)p.Value["value"];
                JObject found = Find(target, refId);
                if (found == null)
                {
                    string what = target == "Item" ? "Item elements" : target == "Account" ? "Accounts element" : "Names element";
                    throw new QboFault(400, "Invalid Reference Id", "Invalid Reference Id : " + what + " id " + refId + " not found", "2500");
                }
                p.Value["name"] = found["DisplayName"] ?? found["Name"];
            }
            if (computeTotal && (name == "Invoice" || name == "CreditMemo"))
            {
                e["TotalAmt"] = Lines(e).Where(l => (string)l["DetailType"] == "SalesItemLineDetail" || l["SalesItemLineDetail"] != null).Sum(l => Dec(l["Amount"]));
            }
            if (computeTotal && (name == "Bill" || name == "VendorCredit"))
            {
                e["TotalAmt"] = Lines(e).Sum(l => Dec(l["Amount"]));
            }
            if (name == "JournalEntry")
            {
                decimal debit = Lines(e).Where(l => (string)l.SelectToken("JournalEntryLineDetail.PostingType") == "Debit").Sum(l => Dec(l["Amount"]));
                decimal credit = Lines(e).Where(l => (string)l.SelectToken("JournalEntryLineDetail.PostingType") == "Credit").Sum(l => Dec(l["Amount"]));
                if (Math.Round(debit, 2) != Math.Round(credit, 2))
                {
                    throw new QboFault(400, "Transaction is not balanced", "Debits and credits must be equal.", "6000");
                }
                if (computeTotal)
                {
                    e["TotalAmt"] = debit;
                }
            }
            if (name == "Bill")
            {
                e["Balance"] = Dec(e["TotalAmt"]);
            }
            string doc = (string)e["DocNumber"];
            JObject dup = name != "Invoice" || string.IsNullOrEmpty(doc) ? null
                : List("Invoice").FirstOrDefault(i => (string)i["Id"] != selfId && (string)i["DocNumber"] == doc);
            if (dup != null)
            {
                throw new QboFault(400, "Duplicate Document Number Error", "Duplicate Document Number Error : You must specify a different number. This number has already been used. DocNumber=" + doc + " is assigned to TxnType=Invoice with TxnId=" + dup["Id"], "6140");
            }
            string display = ((string)e["DisplayName"] ?? "").Trim();
            // Name uniqueness is checked across Customer and Vendor only, because this stub holds
            // no Employee entity. QuickBooks Online also counts employees, as its own fault text
            // says.
            if ((name == "Customer" || name == "Vendor") && display.Length > 0
                && List("Customer").Concat(List("Vendor")).Any(x => (string)x["Id"] != selfId && string.Equals(((string)x["DisplayName"] ?? "").Trim(), display, StringComparison.OrdinalIgnoreCase)))
            {
                throw new QboFault(400, "Duplicate Name Exists Error", "The name supplied already exists. : Another customer, vendor or employee is already using this name. Please use a different name.", "6240");
            }
        }

        // Invoice Balance = TotalAmt less the payment lines linked to it; Customer Balance = its invoice balances less its credit memo totals.
        private void Recompute(JObject written)
        {
            foreach (JObject inv in List("Invoice"))
            {
                string id = (string)inv["Id"];
                decimal paid = List("Payment").SelectMany(Lines)
                    .Where(l => l["LinkedTxn"] is JArray links && links.Any(t => (string)t["TxnType"] == "Invoice" && (string)t["TxnId"] == id))
                    .Sum(l => Dec(l["Amount"]));
                SetAmount(inv, "Balance", Dec(inv["TotalAmt"]) - paid, inv != written);
            }
            foreach (JObject cust in List("Customer"))
            {
                string id = (string)cust["Id"];
                decimal owed = List("Invoice").Where(i => (string)i.SelectToken("CustomerRef.value") == id).Sum(i => Dec(i["Balance"]))
                    - List("CreditMemo").Where(m => (string)m.SelectToken("CustomerRef.value") == id).Sum(m => Dec(m["TotalAmt"]));
                SetAmount(cust, "Balance", owed, cust != written);
            }
        }

        private static void SetAmount(JObject e, string field, decimal value, bool touch)
        {
            if (e[field] != null && Dec(e[field]) == value) return;
            e[field] = value;
            if (touch) Touch(e);
        }

        private static IEnumerable<JObject> Lines(JObject e)
        {
            return (e["Line"] as JArray)?.OfType<JObject>() ?? Enumerable.Empty<JObject>();
        }

        private static void Touch(JObject e)
        {
            e["SyncToken"] = (int.Parse((string)e["SyncToken"], CultureInfo.InvariantCulture) + 1).ToString(CultureInfo.InvariantCulture);
            e["MetaData"]["LastUpdatedTime"] = Now();
        }

        private static string Now()
        {
            return DateTimeOffset.Now.ToString("yyyy-MM-dd'T'HH:mm:sszzz", CultureInfo.InvariantCulture);
        }

        internal static decimal Dec(JToken t)
        {
            if (t == null || t.Type == JTokenType.Null) return 0m;
            if (t.Type == JTokenType.Integer || t.Type == JTokenType.Float) return t.Value<decimal>();
            decimal d;
            return decimal.TryParse((string)t, NumberStyles.Number, CultureInfo.InvariantCulture, out d) ? d : 0m;
        }
    }

    internal class QboFault : Exception
    {
        public QboFault(int status, string message, string detail, string code, string type = "ValidationFault") : base(message)
        {
            Status = status;
            Detail = detail;
            Code = code;
            Type = type;
        }

        public int Status { get; }
        public string Detail { get; }
        public string Code { get; }
        public string Type { get; }

        internal static QboFault Authentication()
        {
            return new QboFault(401, "message=AuthenticationFailed; errorCode=003200; statusCode=401", "Token expired or invalid", "3200", "AUTHENTICATION");
        }

        internal JObject ToJson()
        {
            var error = new JObject { ["Message"] = Message, ["Detail"] = Detail, ["code"] = Code };
            return new JObject { ["Fault"] = new JObject { ["Error"] = new JArray(error), ["type"] = Type } };
        }
    }
}
