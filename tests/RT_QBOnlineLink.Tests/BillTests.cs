/*
 * Checks the receiving-to-bill sync. GlobalQB.Instance.SyncBillStart turns receivings in
 * viewquickbooksreceiving into bills, or into vendor credits when the cost is negative. Each one
 * is linked to an existing vendor matched by name regardless of case, or to a vendor created for
 * it. The credential is changed in SQL and reloaded with LoadQBOConfig before the first run. A
 * second run, after an invoice number changes, must update the same bill instead of adding a new
 * one.
 */
using System;
using System.Globalization;
using System.Linq;
using System.Threading;
using Xunit;

namespace RT_QBOnlineLink.Tests
{
    public class BillTests
    {
        [Fact]
        public void ReceivingsBecomeBillsAndVendorCreditsToTheirVendors()
        {
            using (TestSystem.Start())
            {
                var day = DateTime.Today.AddDays(-1);
                var item = (string)TestSystem.Post("Item", new { Name = "Receiving", Type = "NonInventory" })["Id"];
                TestSystem.Post("Vendor", new { DisplayName = "Other Supply" });
                var acme = (string)TestSystem.Post("Vendor", new { DisplayName = "Acme Supply" })["Id"];
                // These amounts give a first bill of 100 + 12.50 - 7.25 = 105.25 and a vendor
                // credit of 40 from the -40 receiving. The second bill is 250.40.
                decimal cost = 100.00m, freight = 12.50m, discount = 7.25m, acmeCost = 250.40m, credit = -40.00m;
                // With lastsyncbilltime NULL and the create date two days back, all three
                // receivings from yesterday are picked up. New Vendor has no match and gets
                // created, while "acme supply" must match Acme Supply regardless of case.
                TestSystem.Sql($"UPDATE qbcredential SET syncfromappreceive = true, billsyncinvoicenumasrefnum = true, receivingitemid = '{item}', " +
                    $"lastsyncbilltime = NULL, createdate = '{day.AddDays(-1):yyyy-MM-dd}';" +
                    "INSERT INTO viewquickbooksreceiving (companycode, storename, vendor, receivingnum, invoicenum, receivedatetime, totalcost, totalfreight, totaldiscountamount, receivedqty) VALUES " +
                    $"(1, 'Main St', 'New Vendor', 'R-1', 'INV-1', '{day:yyyy-MM-dd} 09:00', {cost}, {freight}, {discount}, 4), " +
                    $"(1, 'Main St', 'acme supply', 'R-2', 'INV-2', '{day:yyyy-MM-dd} 10:00', {acmeCost}, 0, 0, 10), " +
                    $"(1, 'Main St', 'Acme Supply', 'R-3', 'INV-3', '{day:yyyy-MM-dd} 11:00', {credit}, 0, 0, -2);");
                // Reloads the credential so the sync uses the settings just written in SQL.
                GlobalQB.Instance.LoadQBOConfig();

                // amounts reach QuickBooks whole where the decimal separator is a comma
                var culture = Thread.CurrentThread.CurrentCulture;
                Thread.CurrentThread.CurrentCulture = new CultureInfo("de-DE");
                try
                {
                    GlobalQB.Instance.SyncBillStart();
                }
                finally
                {
                    // Restores the culture in finally, so a failing sync cannot leave de-DE in
                    // place for later tests on this thread.
                    Thread.CurrentThread.CurrentCulture = culture;
                }

                var newVendor = TestSystem.Stored("Vendor").Single(v => ((string)v["DisplayName"]).Equals("New Vendor", StringComparison.OrdinalIgnoreCase));
                Assert.Equal(1L, TestSystem.Scalar($"SELECT count(*) FROM qb_vendormaster WHERE quickbookid = {newVendor["Id"]} AND upper(displayname) = 'NEW VENDOR'"));
                var bills = TestSystem.Stored("Bill");
                Assert.Equal(2, bills.Length);
                var bill1 = bills.Single(b => (string)b["DocNumber"] == "INV-1");
                Assert.Equal((string)newVendor["Id"], (string)bill1["VendorRef"]["value"]);
                Assert.Equal(cost + freight - discount, (decimal)bill1["TotalAmt"]);
                var bill2 = bills.Single(b => (string)b["DocNumber"] == "INV-2");
                Assert.Equal(acme, (string)bill2["VendorRef"]["value"]);
                Assert.Equal(acmeCost, (decimal)bill2["TotalAmt"]);
                var vendorCredit = Assert.Single(TestSystem.Stored("VendorCredit"));
                Assert.Equal(acme, (string)vendorCredit["VendorRef"]["value"]);
                Assert.Equal(-credit, (decimal)vendorCredit["TotalAmt"]);
                // Three Bill history rows are expected: the two bills and the vendor credit.
                Assert.Equal(3L, TestSystem.Scalar("SELECT count(*) FROM qb_synchistory WHERE type = 'Bill'"));
                // The last bill sync time moves to the latest receiving read, which is 11:00
                // yesterday.
                Assert.Equal(day.AddHours(11), TestSystem.Scalar("SELECT lastsyncbilltime FROM qbcredential"));

                // Changing the invoice number and its modify date must make the next run update
                // bill1 in place: same id, new DocNumber and PrivateNote, a changed SyncToken and
                // a Bill Update history row.
                TestSystem.Sql("UPDATE viewquickbooksreceiving SET invoicenum = 'INV-1B', invoicenummodifydate = now() WHERE receivingnum = 'R-1'");
                GlobalQB.Instance.SyncBillStart();

                Assert.Equal(2, TestSystem.Stored("Bill").Length);
                Assert.Single(TestSystem.Stored("VendorCredit"));
                var modified = TestSystem.Stored("Bill").Single(b => (string)b["Id"] == (string)bill1["Id"]);
                Assert.Equal("INV-1B", (string)modified["DocNumber"]);
                Assert.Equal("INV-1B", (string)modified["PrivateNote"]);
                Assert.NotEqual((string)bill1["SyncToken"], (string)modified["SyncToken"]);
                Assert.Equal(modified["Id"].ToString(), TestSystem.Scalar("SELECT txnid FROM qb_synchistory WHERE type = 'Bill Update'"));
            }
        }
    }
}
