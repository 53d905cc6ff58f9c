/*
 * Drives the AR push end to end. Each test seeds accounts, items and customers in the simulated
 * QuickBooks store through TestSystem.Post and inserts AR rows into the customer AR views with
 * SQL. It then runs GlobalQB.Instance.StartArPush, or the Push Selected button of QB_ArListForm,
 * and checks the store against the qb_synchistory, qb_customermaster and qb_errorlog tables. Start
 * has to run first in every test, because it opens the program and sets the item and deposit ids
 * on the shared credential that the push reads. Running the push a second time shows that rows
 * already recorded in the sync history are not posted again.
 */
using System;
using System.Globalization;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using Newtonsoft.Json.Linq;
using RT_QBOnlineLink.HistoryForms;
using Xunit;

namespace RT_QBOnlineLink.Tests
{
    public class ArPushTests
    {
        // Starts the program with AR push on, an item and (unless withDeposit is false) a deposit account mapped,
        // and (unless withCustomer is false) one customer already in QuickBooks.
        private static MainFormQBO Start(bool withDeposit = true, bool withCustomer = true)
        {
            // The settings turn AR push on and set the last AR sync one day back, so rows that Ar
            // inserts with enddate now() fall after it.
            var form = TestSystem.Start("syncfromapparpush = true, lastsyncartime = now() - interval '1 day'");
            var account = TestSystem.Post("Account", new { Name = "Undeposited Funds", AccountType = "Other Current Asset" });
            var item = TestSystem.Post("Item", new { Name = "AR Charge", Type = "Service" });
            if (withCustomer)
                TestSystem.Post("Customer", new { DisplayName = "Walk In", GivenName = "Walk", FamilyName = "In" });
            GlobalQB.Instance.QBCredential.ItemId = (string)item["Id"];
            // An empty DepositId leaves no deposit account mapped. RefusalsAreRecoveredOrLogged
            // relies on this to get the "Deposit Account Must Be Set" refusals for its credit memo
            // and payment.
            GlobalQB.Instance.QBCredential.DepositId = withDeposit ? (string)account["Id"] : "";
            return form;
        }

        private static void Ar(string number, string type, decimal charges, decimal payments, string blob = null,
            long customerCode = 7, string table = "viewquickbookscustomerar")
        {
            // Formats decimals with the invariant culture, so the SQL always gets a point as the
            // decimal separator whatever the current culture is.
            string Num(decimal d) => d.ToString(CultureInfo.InvariantCulture);
            TestSystem.Sql($"INSERT INTO {table} (companycode, transactionnumber, transactiontype, storename, customercode, customerid, " +
                "customerfullname, customerfirstname, customerlastname, customeremail, enddate, archarges, arpayments, transactiontotal, arinvoiceblob) " +
                $"VALUES (1, '{number}', '{type}', 'Main', {customerCode}, 'C{customerCode}', 'Ann Lee{customerCode}', 'Ann', 'Lee{customerCode}', " +
                $"'ann{customerCode}@example.com', now(), {Num(charges)}, {Num(payments)}, {Num(charges + payments)}, " +
                (blob == null ? "NULL" : $"'{blob}'") + ")");
        }

        /// <summary>
        /// Single fails on zero matches and on more than one, so every lookup through this helper
        /// also asserts that the record is unique.
        /// </summary>
        private static JObject Stored(string entity, string field, string value) =>
            TestSystem.Stored(entity).Single(e => (string)e[field] == value);

        private static decimal Dec(JToken t) => t.Value<decimal>();

        [Fact]
        public void InvoiceForNewCustomerIsPostedOnce()
        {
            using (Start())
            {
                Ar("INV1", "Sale", 125.50m, 0);
                GlobalQB.Instance.StartArPush();

                // The expected display name is the full name, a dash and the customer id, all
                // taken from Ar's values for code 7.
                var customer = Stored("Customer", "DisplayName", "Ann Lee7 - C7");
                var invoice = Stored("Invoice", "DocNumber", "INV1");
                Assert.Equal((string)customer["Id"], (string)invoice["CustomerRef"]["value"]);
                Assert.Equal(125.50m, Dec(invoice["TotalAmt"]));
                // The customer master row must map the new QuickBooks id back to customer code 7.
                Assert.Equal(7L, TestSystem.Scalar($"SELECT rtcustomercode FROM qb_customermaster WHERE quickbookid = {customer["Id"]}"));
                var history = TestSystem.Query("SELECT txnid, syncamount, type FROM qb_synchistory WHERE pkid = 'INV1'");
                // The history row holds the QuickBooks invoice id, the synced amount and the type,
                // in the column order of the query.
                Assert.Equal(new object[] { (string)invoice["Id"], 125.50m, "Invoice" }, Assert.Single(history));

                // A second push must change nothing: one invoice, two customers (Walk In from
                // Start and Ann Lee7) and one history row.
                GlobalQB.Instance.StartArPush();
                Assert.Single(TestSystem.Stored("Invoice"));
                Assert.Equal(2, TestSystem.Stored("Customer").Length);
                Assert.Equal(1L, TestSystem.Scalar("SELECT count(*) FROM qb_synchistory"));
            }
        }

        [Fact]
        public void OrdersGetTheirOwnCustomerInAnEmptyCompanyAndWithoutPhone()
        {
            using (Start(withCustomer: false))
            {
                string CustomerOf(string invoice) => (string)Stored("Invoice", "DocNumber", invoice)["CustomerRef"]["value"];
                Ar("INV3", "Sale", 30m, 0, customerCode: 3);
                GlobalQB.Instance.StartArPush();
                Assert.Equal((string)Stored("Customer", "DisplayName", "Ann Lee3 - C3")["Id"], CustomerOf("INV3"));

                // neither a part of the name nor the company, with no phone to go with them, links another customer
                TestSystem.Post("Customer", new { DisplayName = "Joann Lee99" });
                TestSystem.Post("Customer", new { DisplayName = "Acme Supply Co" });
                // Ignoring case, Ann Lee9 is a substring of Joann Lee99 and Acme is the start of
                // Acme Supply Co, so these rows try exactly the partial matches that must not
                // link.
                Ar("INV9", "Sale", 10m, 0, customerCode: 9);
                Ar("INV4", "Sale", 12m, 0, customerCode: 4);
                TestSystem.Sql("UPDATE viewquickbookscustomerar SET customercompany = 'Acme' WHERE transactionnumber = 'INV4'");
                GlobalQB.Instance.StartArPush();
                Assert.Equal((string)Stored("Customer", "DisplayName", "Ann Lee9 - C9")["Id"], CustomerOf("INV9"));
                Assert.Equal((string)Stored("Customer", "DisplayName", "Ann Lee4 - C4")["Id"], CustomerOf("INV4"));
            }
        }

        [Fact]
        public void CreditMemoPaymentAndPaymentVoid()
        {
            using (Start())
            {
                Ar("INV2", "Sale", 100m, 0);
                GlobalQB.Instance.StartArPush();
                var invoiceId = (string)Stored("Invoice", "DocNumber", "INV2")["Id"];

                // A return with charges of -20 must become a credit memo with a positive total of
                // 20.
                Ar("CM2", "Return", -20m, 0);
                // The blob names the invoice to apply the payment to and the amount, so a payment
                // of 60 leaves the invoice of 100 with a balance of 40.
                Ar("PAY2", "Payment", 0, 60m, $"<QbArInvoice><ArInvoiceInfo><Id>{invoiceId}</Id><Amount>60</Amount></ArInvoiceInfo></QbArInvoice>");
                GlobalQB.Instance.StartArPush();
                Assert.Equal(20m, Dec(Stored("CreditMemo", "DocNumber", "CM2")["TotalAmt"]));
                var payment = Stored("Payment", "PaymentRefNum", "PAY2");
                Assert.Equal(60m, Dec(payment["TotalAmt"]));
                Assert.Equal(100m - 60m, Dec(Stored("Invoice", "Id", invoiceId)["Balance"]));

                // The void is read from the voids view under its own transaction number. It must
                // bring the payment total to 0, restore the invoice balance to 100 and record the
                // original payment id under type Payment Void.
                Ar("PAY2 (Void)", "Payment", 0, -60m, table: "viewquickbookscustomerarvoids");
                GlobalQB.Instance.StartArPush();
                Assert.Equal(0m, Dec(Stored("Payment", "Id", (string)payment["Id"])["TotalAmt"]));
                Assert.Equal(100m, Dec(Stored("Invoice", "Id", invoiceId)["Balance"]));
                Assert.Equal(payment["Id"].ToString(), TestSystem.Scalar("SELECT txnid FROM qb_synchistory WHERE type = 'Payment Void' AND pkid = 'PAY2 (Void)'"));
            }
        }

        [Fact]
        public void RefusalsAreRecoveredOrLogged()
        {
            // With no deposit account mapped, the credit memo and the payment are refused and
            // logged, while the invoices still go through.
            using (Start(withDeposit: false))
            {
                var customer = TestSystem.Post("Customer", new { DisplayName = "Dup Owner" });
                // INV9 already exists in QuickBooks under another customer. The push must not post
                // a second one, and must instead record the existing invoice's id and its total of
                // 42.25 in the history.
                var existing = TestSystem.Post("Invoice", new
                {
                    DocNumber = "INV9",
                    CustomerRef = new { value = (string)customer["Id"] },
                    Line = new[] { new { Amount = 42.25m, DetailType = "SalesItemLineDetail", SalesItemLineDetail = new { ItemRef = new { value = GlobalQB.Instance.QBCredential.ItemId } } } }
                });
                // Maps customer code 8 to QuickBooks id 999, which the store does not hold.
                // Pushing INV8 must drop this mapping and log an error that names id 999.
                TestSystem.Sql("INSERT INTO qb_customermaster (companycode, quickbookid, displayname, rtcustomercode) VALUES (1, 999, 'Gone', 8)");
                Ar("INV9", "Sale", 10m, 0);
                Ar("INV8", "Sale", 11m, 0, customerCode: 8);
                Ar("CM9", "Return", -15m, 0);
                // PAY9 has no blob, so no invoice is named for it to be applied to.
                Ar("PAY9", "Payment", 0, 30m);

                GlobalQB.Instance.StartArPush();

                Assert.Single(TestSystem.Stored("Invoice"));
                var history = TestSystem.Query("SELECT txnid, syncamount FROM qb_synchistory WHERE pkid = 'INV9' AND type = 'Invoice'");
                Assert.Equal(new object[] { (string)existing["Id"], Dec(existing["TotalAmt"]) }, Assert.Single(history));

                Assert.Equal(0L, TestSystem.Scalar("SELECT count(*) FROM qb_customermaster WHERE quickbookid = 999"));
                Assert.Contains("Names element id 999", (string)TestSystem.Scalar("SELECT error FROM qb_errorlog WHERE pkid = 'INV8'"));

                Assert.Empty(TestSystem.Stored("CreditMemo"));
                Assert.Empty(TestSystem.Stored("Payment"));
                var errors = TestSystem.Query("SELECT pkid, error FROM qb_errorlog WHERE pkid IN ('CM9', 'PAY9') ORDER BY pkid");
                Assert.Equal(new[] { "CM9", "PAY9" }, errors.Select(r => (string)r[0]));
                Assert.All(errors, r => Assert.Equal("Deposit Account Must Be Set", r[1]));
            }
        }

        [Fact]
        public void ArScreenShowsSyncedFlagsAndPushesTheSelectedRecord()
        {
            using (Start())
            {
                Ar("INV5", "Sale", 50m, 0);
                GlobalQB.Instance.StartArPush();
                // SO6 goes into the sales order view, not the AR view, so the earlier push never
                // saw it and the screen must list it as not synced.
                Ar("SO6", "Sale", 75m, 0, table: "viewquickbookscustomerarsalesorder");

                using (var form = new QB_ArListForm())
                {
                    form.Show();
                    TestSystem.Click(form, "btnApplyFilters_Click");
                    var grid = form.Controls.Find("gcArData", true)[0].Controls.OfType<DataGridView>().Single();
                    var rows = grid.Rows.Cast<DataGridViewRow>().Select(r => (EntityServices.ViewModels.viewQuickBooksCustomerArViewModel)r.DataBoundItem).ToList();
                    // The pairs are sorted before they are compared, so the assertion does not
                    // depend on the grid's row order.
                    Assert.Equal(new[] { "INV5:True", "SO6:False" }, rows.Select(r => r.TransactionNumber + ":" + r.IsSynced).OrderBy(s => s));

                    // Pushing an already synced row must report it as already synced and post
                    // nothing.
                    Assert.Contains("Already Synced: 1", PushSelected(form, grid, rows.FindIndex(r => r.TransactionNumber == "INV5")));
                    var so = rows.FindIndex(r => r.TransactionNumber == "SO6");
                    // The leading newline makes the match a "Synced: 1" line of its own, so the
                    // "Already Synced: 1" text cannot satisfy it.
                    Assert.Contains(Environment.NewLine + "Synced: 1", PushSelected(form, grid, so));
                    Assert.Equal(75m, Dec(Stored("Invoice", "DocNumber", "SO6")["TotalAmt"]));
                    // The bound view model row must itself be marked synced after the push,
                    // without the grid being reloaded.
                    Assert.True(rows[so].IsSynced);
                    Assert.Equal(2, TestSystem.Stored("Invoice").Length);
                }
            }
        }

        // Focuses the row as a click would, presses Push Selected answering No, returns the form's result text.
        private static string PushSelected(Form form, DataGridView grid, int row)
        {
            // Setting CurrentCell moves the grid's current row, which is what a row click does
            // before the button is pressed.
            grid.CurrentCell = grid.Rows[row].Cells[0];
            TestSystem.Answer(form, () => TestSystem.Click(form, "btnPushSelected_Click"));
            // _result is non-public, so it is read by reflection. If the field is renamed,
            // GetField returns null and this line throws.
            return (string)typeof(QB_ArListForm).GetField("_result", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(form);
        }
    }
}
