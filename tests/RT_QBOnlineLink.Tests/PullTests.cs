/*
 * Checks the pulls from QuickBooks into the local database. Each test seeds local customers and
 * the QuickBooks company through TestSystem, then runs GetCustomer so that qb_customermaster holds
 * the QuickBooks customers. It maps one of those customers to local code 1 by hand, runs a pull
 * twice, and then asserts on the stored rows, customer balances, araudit rows and the time saved
 * in qbcredential. Running each pull twice shows that a charge or payment reaches a balance only
 * once. A third test reads GlobalPM's private fields to find the memory log file and check its new
 * line.
 */
using System;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using Newtonsoft.Json.Linq;
using Xunit;
using static RT_QBOnlineLink.Tests.TestSystem;

namespace RT_QBOnlineLink.Tests
{
    public class PullTests
    {
        [Fact]
        public void UnpaidInvoicesArePulledAndAFinanceChargeRaisesTheMappedCustomersBalanceOnce()
        {
            // The text is appended to an UPDATE of the qbcredential row, which turns on the
            // unpaid-invoice pull and finance-charge handling for this test only.
            using (Start("syncfromappunpaidinvoice = true, syncfinancecharges = true"))
            {
                // Local customer 1 starts at 100. With the 12.5 finance charge the expected
                // balance is 112.5, and the 40 sale must leave it alone.
                Sql("INSERT INTO customer (companycode, customerid, firstname, lastname, arbalance) VALUES (1, 'C1', 'Ann', 'Lee', 100)");
                var ann = Post("Customer", new { DisplayName = "Ann Lee" });
                // The two invoices differ in document number and memo, and only the one written as
                // a finance charge is expected to reach arbalance and araudit.
                var fc = Post("Invoice", Invoice(ann, "FC-1001", "Finance Charge", 12.5m));
                var sale = Post("Invoice", Invoice(ann, "1002", "Sale", 40m));
                GlobalQB.Instance.GetCustomer();
                // The mapping can only be set after GetCustomer, because the qb_customermaster row
                // does not exist until that pull has run.
                Sql($"UPDATE qb_customermaster SET rtcustomercode = 1 WHERE quickbookid = {ann["Id"]}");

                GlobalQB.Instance.GetUnpaidInvoices();
                // The pause of just over a second gives the payment's changes a later time than
                // the first pull recorded. The second pull is then expected to bring in the sale
                // invoice's lowered balance.
                Thread.Sleep(1100);
                Post("Payment", Payment(ann, sale, 15m));
                // The second pull re-reads the charge invoice, so the araudit count of one shows
                // that it was not applied twice.
                GlobalQB.Instance.GetUnpaidInvoices();

                var stored = Stored("Invoice");
                var rows = Query("SELECT quickbookid, balance, totalamt, rtprocessed FROM qb_unpaidinvoice ORDER BY quickbookid");
                // This relies on Stored listing invoices in the same id order as the SQL ORDER BY.
                Assert.Equal(stored.Select(i => new object[] { int.Parse((string)i["Id"]), (decimal)i["Balance"], (decimal)i["TotalAmt"], true }), rows);
                Assert.Equal(100m + (decimal)fc["TotalAmt"], Scalar("SELECT arbalance FROM customer"));
                Assert.Equal((decimal)fc["TotalAmt"], Scalar("SELECT sum(chargeamount) FROM araudit WHERE customercode = 1"));
                Assert.Equal(1L, Scalar("SELECT count(*) FROM araudit"));
                // The saved lastunpaidinvoicetime is the newest LastUpdatedTime among the stored
                // invoices.
                Assert.Equal(stored.Max(i => (DateTime)i["MetaData"]["LastUpdatedTime"]), Scalar("SELECT lastunpaidinvoicetime FROM qbcredential"));
            }
        }

        [Fact]
        public void PaymentsLowerTheBalanceOnceAndAnUnmappedCustomerIsMatched()
        {
            using (Start("syncfromapparpull = true, syncpayments = true"))
            {
                // The customers are copied into viewcustomerprimarydetail, where the unmapped
                // customer's email is expected to be found when it is matched.
                Sql("INSERT INTO customer (companycode, customerid, firstname, lastname, email, arbalance) VALUES (1, 'C1', 'Ann', 'Lee', 'ann@shop.test', 100), (1, 'C2', 'Bo', 'Ray', 'bo@shop.test', 80);" +
                    "INSERT INTO viewcustomerprimarydetail (companycode, customerid, firstname, lastname, email) SELECT companycode, customerid, firstname, lastname, email FROM customer");
                var ann = Post("Customer", new { DisplayName = "Ann Lee", PrimaryEmailAddr = new { Address = "ann@shop.test" } });
                var bo = Post("Customer", new { DisplayName = "Bo Ray", PrimaryEmailAddr = new { Address = "bo@shop.test" } });
                var annPaid = Post("Payment", Payment(ann, Post("Invoice", Invoice(ann, "2001", "Sale", 60m)), 25m));
                var boPaid = Post("Payment", Payment(bo, Post("Invoice", Invoice(bo, "2002", "Sale", 50m)), 30m));
                GlobalQB.Instance.GetCustomer();
                // Only the first customer is mapped by hand, and the second is left for the pull
                // to match.
                Sql($"UPDATE qb_customermaster SET rtcustomercode = 1 WHERE quickbookid = {ann["Id"]}");

                GlobalQB.Instance.GetPayments();
                // The repeated call checks that balances drop only once: 100 - 25 gives 75 and 80
                // - 30 gives 50, with two araudit rows in all.
                GlobalQB.Instance.GetPayments();

                Assert.Equal(Stored("Payment").Select(p => new object[] { int.Parse((string)p["Id"]), (decimal)p["TotalAmt"], true }),
                    Query("SELECT quickbooksid, totalamt, rtprocessed FROM qb_payment ORDER BY quickbooksid"));
                Assert.Equal(new object[] { 100m - (decimal)annPaid["TotalAmt"], 80m - (decimal)boPaid["TotalAmt"] },
                    Query("SELECT arbalance FROM customer ORDER BY customercode").Select(r => r[0]));
                Assert.Equal(2L, Scalar("SELECT count(*) FROM araudit"));
                // The customer that was never mapped by hand now carries local code 2.
                Assert.Equal(2L, Scalar($"SELECT rtcustomercode FROM qb_customermaster WHERE quickbookid = {bo["Id"]}"));
                Assert.Equal(Stored("Payment").Max(p => (DateTime)p["MetaData"]["LastUpdatedTime"]), Scalar("SELECT lastpaymenttime FROM qbcredential"));
            }
        }

        [Fact]
        public void LogMemoryUsageAppendsItsLineToTheNamedFile()
        {
            // Reads private fields of the GlobalPM singleton so the test builds the same path that
            // LogMemoryUsage writes to.
            string Field(string name) => (string)typeof(GlobalPM).GetField(name, BindingFlags.NonPublic | BindingFlags.Instance).GetValue(GlobalPM.Instance);
            var folder = Field("_folderPathMemory");
            // Month and day are not zero-padded, so single-digit values appear as one digit,
            // matching the name the logger builds.
            var file = folder + "Memory" + $"{DateTime.Today.Year}-{DateTime.Today.Month}-{DateTime.Today.Day}" + Field("_fileNameEnd");
            // The line count taken before the call allows for a file that already exists from an
            // earlier run that day.
            var before = File.Exists(file) ? File.ReadAllLines(file).Length : 0;

            GlobalPM.Instance.LogMemoryUsage();

            var lines = File.ReadAllLines(file);
            Assert.Equal(before + 1, lines.Length);
            // The new line ends with megabytes written with two decimals.
            Assert.Matches(@" - Memory Usage MB - \d+\.\d\d$", lines.Last());
            File.Delete(file);
            // Directory.Delete without recursion only succeeds when the folder is empty after the
            // file is removed.
            Directory.Delete(folder);
        }

        /// <summary>
        /// Builds an invoice body with one sales line, whose customer reference is the Id the
        /// server returned when the customer was posted.
        /// </summary>
        private static object Invoice(JObject customer, string docNumber, string memo, decimal amount) => new
        {
            CustomerRef = new { value = (string)customer["Id"] },
            DocNumber = docNumber,
            PrivateNote = memo,
            Line = new[] { new { Amount = amount, DetailType = "SalesItemLineDetail" } }
        };

        /// <summary>
        /// Builds a payment whose single line links the whole amount to the given invoice by its
        /// Id, with TxnType Invoice.
        /// </summary>
        private static object Payment(JObject customer, JObject invoice, decimal amount) => new
        {
            CustomerRef = new { value = (string)customer["Id"] },
            TotalAmt = amount,
            Line = new[] { new { Amount = amount, LinkedTxn = new[] { new { TxnId = (string)invoice["Id"], TxnType = "Invoice" } } } }
        };
    }
}
