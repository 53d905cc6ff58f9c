/*
 * Exercises the QuickBooks client code against the server TestSystem starts. It covers a
 * successful and a refused token refresh, and reads made with an access token that is no longer
 * accepted. It also covers the ItemsInfo strings that the create methods turn into entity lines.
 * Each create is checked by finding the entity the server stored under the id returned through the
 * ref txn argument, then comparing its lines with the amounts written.
 */
using System;
using System.Collections.Specialized;
using System.IO;
using System.Linq;
using EntityServices.Utilities;
using Newtonsoft.Json.Linq;
using QBCls;
using Xunit;

namespace RT_QBOnlineLink.Tests
{
    public class QuickBooksClientTests
    {
        [Fact]
        public void TokenRefreshStoresTheNewTokensAndTheNextCallUsesThem()
        {
            using (TestSystem.Start())
            {
                var oldAccess = TestSystem.Company.AccessToken;
                // A successful refresh replaces both tokens in the server's company, and the same
                // values must be written to the qbcredential row.
                GlobalQB.Instance.RunQuickBooksApiRefresh();

                var row = TestSystem.Query("SELECT accesstoken, refreshtoken FROM qbcredential").Single();
                Assert.NotEqual(oldAccess, TestSystem.Company.AccessToken);
                Assert.Equal(TestSystem.Company.AccessToken, row[0]);
                Assert.Equal(TestSystem.Company.RefreshToken, row[1]);

                // reads with the access token the refresh replaced report the refusal rather than an empty answer
                var cred = GlobalQB.Instance.QBCredential;
                var fresh = cred.AccessToken;
                // The old token is swapped into the in-memory credential so the next calls send
                // it. GetAccounts returns the refusal text, while the invoice and payment reads
                // throw with it as their message.
                cred.AccessToken = oldAccess;
                const string refused = "Token expired or invalid";
                Assert.Contains(refused, GlobalQB.Instance.GetAccounts());
                Assert.Equal(refused, Assert.ThrowsAny<Exception>(() => QBInvoice.Get_Invoice(DateTime.Today, GlobalQB.Instance.QBCredentialVM)).Message);
                Assert.Equal(refused, Assert.ThrowsAny<Exception>(() => QBPayment.QueryPayment("'1'", GlobalQB.Instance.QBCredentialVM)).Message);
                // With the fresh token back, GetAccounts stores the account posted next.
                cred.AccessToken = fresh;

                var account = TestSystem.Post("Account", new { Name = "Checking", AccountType = "Bank" });
                GlobalQB.Instance.GetAccounts();
                Assert.Equal((string)account["Id"], TestSystem.Scalar("SELECT quickbookid FROM qb_accountmaster WHERE name = 'Checking'")?.ToString());
            }
        }

        [Fact]
        public void RefusedRefreshTokenLeavesTheCredentialAndLogsTheRefusal()
        {
            // The refresh token is set to a value the server refuses.
            using (TestSystem.Start("refreshtoken = 'revoked'"))
            {
                var before = TestSystem.Query("SELECT accesstoken, refreshtoken, refreshtokenlastchange, accestokenlastchange FROM qbcredential").Single();
                GlobalQB.Instance.RunQuickBooksApiRefresh();

                // All four columns, including both change times, must be unchanged after the
                // refused refresh.
                Assert.Equal(before, TestSystem.Query("SELECT accesstoken, refreshtoken, refreshtokenlastchange, accestokenlastchange FROM qbcredential").Single());
                // The newest file in Logs by write time holds the refresh. Searching from the last
                // refresh marker keeps older entries from satisfying the check.
                var log = new DirectoryInfo(Path.Combine(Environment.CurrentDirectory, "Logs")).GetFiles().OrderBy(f => f.LastWriteTimeUtc).Last();
                var text = File.ReadAllText(log.FullName);
                Assert.Contains("invalid_grant", text.Substring(text.LastIndexOf("[QbSync] Performing Refresh", StringComparison.Ordinal)));
            }
        }

        [Fact]
        public void ItemsInfoLinesReachQuickBooksAsTheCallersWriteThem()
        {
            using (TestSystem.Start())
            {
                var cred = GlobalQB.Instance.QBCredentialVM;
                string Id(JObject e) => (string)e["Id"];
                var cash = Id(TestSystem.Post("Account", new { Name = "Cash", AccountType = "Bank" }));
                var sales = Id(TestSystem.Post("Account", new { Name = "Sales", AccountType = "Income" }));
                var cogs = Id(TestSystem.Post("Account", new { Name = "COGS", AccountType = "Cost of Goods Sold" }));
                var item = Id(TestSystem.Post("Item", new { Name = "AR Sale", Type = "NonInventory" }));
                var customer = Id(TestSystem.Post("Customer", new { DisplayName = "Ann Lee - 7" }));
                var vendor = Id(TestSystem.Post("Vendor", new { DisplayName = "ACME" }));
                var open = Id(TestSystem.Post("Invoice", new
                {
                    CustomerRef = new { value = customer },
                    Line = new[] { new { Amount = 2000m, DetailType = "SalesItemLineDetail", SalesItemLineDetail = new { ItemRef = new { value = item } } } }
                }));
                // txn receives the id of each created entity so that Stored can find it. sync is
                // passed through but not checked.
                string txn = "", sync = "";
                // Formats with two decimals and strips the group commas and minus sign. In a
                // comma-grouping culture, -1234.5 becomes 1234.50, so a sign must be written into
                // the string separately.
                string N2(decimal d) => d.ToString("N2").Replace(",", "").Replace("-", "");
                NameValueCollection Values(params string[] kv)
                {
                    var v = new NameValueCollection();
                    // Arguments come as key, value pairs: the even positions are keys and the odd
                    // positions are their values.
                    for (var i = 0; i < kv.Length; i += 2) v.Add(kv[i], kv[i + 1]);
                    return v;
                }
                // Picks the entity whose Id equals txn, so it must only be called after the create
                // has filled txn.
                JObject Stored(string entity) => TestSystem.Stored(entity).Single(e => (string)e["Id"] == txn);
                JObject Line(JObject e, int i = 0) => (JObject)e["Line"][i];

                var day = new DateTime(2024, 3, 5);
                decimal cost = 812.40m, sub = 1000.00m, tax = 234.56m;
                // Journal lines are separated by '^', and each is
                // PostingType=AccountId=Description=Amount. The cost of 812.40 is debited to COGS
                // and credited to cash. Sales of 1000.00 and tax of 234.56 are credited, and their
                // sum of 1234.56 is debited to cash with the description Cash Main.
                var journal = $"Debit={cogs}=Main={N2(cost)}^Credit={sales}=Main={N2(sub)}^Credit={sales}=Main={N2(tax)}^Debit={cash}=Cash Main={N2(sub + tax)}^Credit={cash}=Main={N2(cost)}";
                Assert.Equal("Done", QBJournalEntry.Create_Payment(Values("TxnDate", StringTools.ConvertDate_QBFormat(day.ToString()),
                    "DocNumber", "StoreSum_1", "Memo", "Main", "ItemsInfo", journal), ref txn, ref sync, cred));
                var je = Stored("JournalEntry");
                Assert.Equal("2024-03-05", (string)je["TxnDate"]);
                // The stored lines keep the order in which ItemsInfo listed them.
                Assert.Equal(new[] { cost, sub, tax, sub + tax, cost }, je["Line"].Select(l => (decimal)l["Amount"]));
                Assert.Equal(new[] { "Debit", "Credit", "Credit", "Debit", "Credit" }, je["Line"].Select(l => (string)l["JournalEntryLineDetail"]["PostingType"]));
                Assert.Equal(new[] { cogs, sales, sales, cash, cash }, je["Line"].Select(l => (string)l["JournalEntryLineDetail"]["AccountRef"]["value"]));
                Assert.Equal("Cash Main", (string)Line(je, 3)["Description"]);

                decimal refund = -125.50m;
                // Invoice lines read ItemId==Qty=Amount=TaxCode. N2 drops the refund's sign, and
                // the written '-' restores it, giving -125.50.
                Assert.Equal("Done", QBInvoice.Create_Invoice(Values("CustomerRefID", customer, "ItemsInfo", $"{item}==1=-{N2(refund)}=NON",
                    "DocNumber", "T-1", "Memo", "T-1", "DepositToAccountRef", cash), ref txn, ref sync, cred));
                var inv = Line(Stored("Invoice"));
                Assert.Equal(refund, (decimal)inv["Amount"]);
                // The unit price times quantity must reproduce the negative amount, so the sign is
                // carried through the line detail.
                Assert.Equal(refund, (decimal)inv["SalesItemLineDetail"]["UnitPrice"] * (decimal)inv["SalesItemLineDetail"]["Qty"]);
                Assert.Equal(item, (string)inv["SalesItemLineDetail"]["ItemRef"]["value"]);
                Assert.Equal("NON", (string)inv["SalesItemLineDetail"]["TaxCodeRef"]["value"]);

                decimal charge = -75.25m;
                // The credit memo is written with the charge as a positive 75.25, both on the line
                // and in TotalAmt.
                Assert.Equal("Done", QBCreditMemo.Create_CreditMemo(Values("CustomerRefID", customer, "ItemsInfo", $"{item}==1={N2(Math.Abs(charge))}=NON",
                    "DocNumber", "T-2", "Memo", "T-2", "TotalAmt", N2(Math.Abs(charge)), "DepositToAccountRef", cash), ref txn, ref sync, cred));
                var cm = Stored("CreditMemo");
                Assert.Equal(Math.Abs(charge), (decimal)Line(cm)["Amount"]);
                Assert.Equal(Math.Abs(charge), (decimal)cm["TotalAmt"]);
                Assert.Equal(item, (string)Line(cm)["SalesItemLineDetail"]["ItemRef"]["value"]);
                Assert.Equal(customer, (string)cm["CustomerRef"]["value"]);

                decimal paid = 1234.56m;
                // Payment ItemsInfo is InvoiceId=Amount, here with "N2" group separators kept, for
                // example 1,234.56. The stored amount must still be 1234.56.
                Assert.Equal("Done", QBPayment.Create_Payment(Values("CustomerRefID", customer, "ItemsInfo", open + "=" + paid.ToString("N2"),
                    "DocNumber", "T-3", "PrivateNote", "T-3", "TotalAmt", paid.ToString(), "DepositToAccountRef", cash), ref txn, ref sync, cred));
                var pay = Stored("Payment");
                Assert.Equal(paid, (decimal)pay["TotalAmt"]);
                Assert.Equal(paid, (decimal)Line(pay)["Amount"]);
                Assert.Equal(open, (string)Line(pay)["LinkedTxn"][0]["TxnId"]);
                Assert.Equal("Invoice", (string)Line(pay)["LinkedTxn"][0]["TxnType"]);

                // Three bills are created. The first has quantity 0 and total 300 + 12.50 - 5 =
                // 307.50, so no quantity or unit price is checked. The second has quantity 3 and
                // total 100.00. The third has quantity -2.5, written without its sign as 2.5, and
                // total 1043.75.
                foreach (var (qty, total) in new[] { (0m, 300.00m + 12.50m - 5m), (3.0000m, 100.00m), (-2.5m, 1043.75m) })
                {
                    Assert.Equal("Done", QBBill.Create_Bill(Values("VendorRefID", vendor, "ItemsInfo", $"{item}=={qty.ToString().Replace("-", "")}={N2(total)}=",
                        "DocNumber", "R-" + qty, "Memo", "R-" + qty), ref txn, ref sync, cred));
                    var bill = Line(Stored("Bill"));
                    var detail = bill["ItemBasedExpenseLineDetail"];
                    Assert.Equal(total, (decimal)bill["Amount"]);
                    Assert.Equal(item, (string)detail["ItemRef"]["value"]);
                    if (qty != 0)
                    {
                        Assert.Equal(Math.Abs(qty), (decimal)detail["Qty"]);
                        // Rounding to cents allows for a unit price such as 33.333..., whose
                        // product with 3 misses 100.00 by a fraction.
                        Assert.Equal(total, Math.Round((decimal)detail["UnitPrice"] * (decimal)detail["Qty"], 2));
                    }
                }
            }
        }
    }
}
