/*
 * Tests the EntityServices layer directly: the DTO filters of the search services (company, date
 * bounds, exact keys), the StringTools cleaners that strip and shorten values for QuickBooks, and
 * the balances of ArAuditUtility's audit records once saved. Each database test seeds its rows
 * with raw SQL after TestSystem.Start and reads them through GlobalPM's persistence manager and
 * query strategy.
 */
using System;
using System.Globalization;
using System.Linq;
using EntityServices.DTO;
using EntityServices.Models;
using EntityServices.Services;
using EntityServices.Utilities;
using IdeaBlade.Persistence;
using RT2_5.Models;
using Xunit;

namespace RT_QBOnlineLink.Tests
{
    public class EntityServicesTests
    {
        private static readonly DateTime Day = new DateTime(2024, 3, 10);
        /// <summary>
        /// Day plus two days minus 1 ms is 2024-03-11 23:59:59.999, the last instant of the second
        /// day.
        /// </summary>
        private static readonly DateTime End = Day.AddDays(2).AddMilliseconds(-1);

        /// <summary>
        /// Writes a quoted SQL timestamp with milliseconds, so rows can sit 1 ms on either side of
        /// a bound.
        /// </summary>
        private static string Ts(DateTime d) => "'" + d.ToString("yyyy-MM-dd HH:mm:ss.fff", CultureInfo.InvariantCulture) + "'";

        [Fact]
        public void SearchesApplyTheDtoCriteria()
        {
            using (TestSystem.Start())
            {
                var pm = GlobalPM.Instance.PersistenceManager;
                var qs = GlobalPM.Instance.GetQueryStrategy();
                // Each table gets rows exactly on the bounds and 1 ms outside them, so every
                // search below shows whether its bounds are inclusive or strict.
                TestSystem.Sql(
                    "INSERT INTO viewquickbookstender (companycode, tendertimestamp, storename) VALUES " +
                    $"(1, {Ts(Day.AddMilliseconds(-1))}, 'before'), (1, {Ts(Day)}, 'start'), (1, {Ts(End)}, 'end'), " +
                    $"(1, {Ts(End.AddMilliseconds(1))}, 'after'), (2, {Ts(Day.AddHours(1))}, 'other');" +
                    "INSERT INTO viewquickbooksstoredailysummary (companycode, enddate, storename) VALUES " +
                    $"(1, {Ts(Day)}, 'start'), (1, {Ts(Day.AddMilliseconds(1))}, 'next'), (1, {Ts(End)}, 'end'), " +
                    $"(1, {Ts(End.AddMilliseconds(1))}, 'after');" +
                    "INSERT INTO qb_synchistory (companycode, type, pkid, docnumber) VALUES " +
                    "(1, 'Invoice', '12', 'in'), (1, 'Invoice', '120', 'longer'), (1, 'Bill', '12', 'bill'), (2, 'Invoice', '12', 'other');" +
                    "INSERT INTO viewquickbooksreceiving (companycode, receivedatetime, invoicenummodifydate, receivingnum) VALUES " +
                    $"(1, {Ts(Day.AddDays(-9))}, {Ts(Day.AddMilliseconds(-1))}, 'before'), (1, {Ts(Day.AddDays(-9))}, {Ts(Day)}, 'start'), " +
                    $"(1, {Ts(Day.AddDays(-9))}, NULL, 'unchanged');");

                string[] Tenders(long company) => new viewQuickBooksTenderService().SearchBy(pm,
                        new viewQuickBooksTenderSearchDTO(company) { DateRangeStart = Day, DateRangeEnd = End }, null, qs, "")
                    .Select(t => t.StoreName).ToArray();
                // Both bounds are inclusive for tenders. Company 0 also returns company 2's row,
                // and the rows come back in timestamp order, with other at Day + 1 h between start
                // and end.
                Assert.Equal(new[] { "start", "end" }, Tenders(1));
                Assert.Equal(new[] { "start", "other", "end" }, Tenders(0));
                Assert.Equal(new[] { "other" }, Tenders(2));

                var summaries = new viewQuickBooksStoreDailySummaryService().SearchBy(pm,
                    new viewQuickBooksStoreDailySummarySearchDTO(1) { DateRangeStart_GT = Day, DateRangeEnd = End }, null, qs, "");
                // DateRangeStart_GT is strict, so the row exactly at Day is left out while next, 1
                // ms later, is kept.
                Assert.Equal(new[] { "next", "end" }, summaries.Select(s => s.StoreName));

                var history = new QB_SyncHistoryService().SearchBy(pm,
                    new QB_SyncHistorySearchDTO(1) { Type = "Invoice", PkId = "12" }, null, qs, "");
                // PkId must match exactly, so 120 is left out. The Bill row and company 2's row
                // fall to the type and company filters.
                Assert.Equal(new[] { "in" }, history.Select(h => h.DocNumber));

                var receivings = new viewQuickBooksReceivingService().SearchBy(pm,
                    new viewQuickBooksReceivingSearchDTO(1) { InvoiceNumModifyDate_Start = Day }, null, qs, "");
                // The modify-date start bound is inclusive. The row 1 ms earlier and the row with
                // a NULL modify date are both left out.
                Assert.Equal(new[] { "start" }, receivings.Select(r => r.ReceivingNum));
            }
        }

        [Fact]
        public void StringToolsCleanValuesForQuickBooks()
        {
            // For REFNUMBER, colon, asterisk and exclamation mark are dropped while dash and slash
            // are kept, and 30 characters are cut to 21.
            Assert.Equal("INV-12/3", StringTools.RemoveSpecialCharacters("INV:-12*/3!", "REFNUMBER"));
            Assert.Equal(new string('7', 21), StringTools.RemoveSpecialCharacters(new string('7', 30), "REFNUMBER"));
            // For Customer the apostrophe, ampersand, comma and period stay while the semicolon
            // goes. Names are cut to 100 characters, and FirstName to 25.
            Assert.Equal("O'Brien & Sons, Inc.", StringTools.RemoveSpecialCharacters("O'Brien & Sons, Inc.;", "Customer"));
            Assert.Equal(100, StringTools.RemoveSpecialCharacters(new string('a', 150), "Customer").Length);
            Assert.Equal(25, StringTools.RemoveSpecialCharacters(new string('b', 40), "FirstName").Length);
            // The space and angle brackets are removed from an email. For Phone the symbol and the
            // space before it go, and for Zip the hash goes.
            Assert.Equal("ann.lee+qb@mail.com", StringTools.RemoveSpecialCharacters("ann.lee+qb @mail.com<>", "Email"));
            Assert.Equal("(555) 123-4567", StringTools.RemoveSpecialCharacters("(555) 123-4567 ☎", "Phone"));
            Assert.Equal("12345-6789", StringTools.RemoveSpecialCharacters("12345-6789#", "Zip"));
            Assert.Equal("", StringTools.RemoveSpecialCharacters(null, "Memo"));

            var date = new DateTime(2024, 1, 31, 17, 45, 0);
            // The date text is made with the current culture, and the result is date only in
            // yyyy-MM-dd form, with the time of day dropped.
            Assert.Equal(date.ToString("yyyy-MM-dd", CultureInfo.InvariantCulture), StringTools.ConvertDate_QBFormat(date.ToString()));

            // Letters, digits and spaces survive, so (555) 123-4567 becomes 555 1234567. Null
            // gives an empty string.
            Assert.Equal("555 1234567", StringTools.AlphaNumOnly("(555) 123-4567"));
            Assert.Equal("", StringTools.AlphaNumOnly(null));
        }

        [Fact]
        public void ArAuditRecordCarriesTheResultingBalance()
        {
            using (TestSystem.Start())
            {
                var pm = GlobalPM.Instance.PersistenceManager;
                // C2's NULL balance counts as 0 in the expected resulting balance.
                TestSystem.Sql("INSERT INTO customer (companycode, customerid, arbalance) VALUES (1, 'C1', 40.10), (1, 'C2', NULL)");
                var customers = pm.GetEntities<Customer>(QueryStrategy.DataSourceOnly).OrderBy(c => c.CustomerCode).ToArray();
                // C1: 40.10 + 12.5 - 0 = 52.60. C2: 0 + 0 - 7.25 = -7.25.
                var audits = new[] { (customers[0], 12.5M, 0M), (customers[1], 0M, 7.25M) }.Select(t =>
                {
                    var p = new ArAuditParams(pm, t.Item1, null)
                    {
                        ChargeAmount = t.Item2, PaymentAmount = t.Item3, InvGroupId = 1, WorkstationId = 1, EmployeeId = 1,
                        LoggingLevel = "", ArNonTransType = (int)ArNonTransTypeEnum.FinanceCharge
                    };
                    var audit = ArAuditUtility.CreateArAuditRecord(p);
                    Assert.Equal((t.Item1.ARBalance ?? 0M) + t.Item2 - t.Item3, audit.ResultingBalance);
                    return audit;
                }).ToList();
                pm.SaveChanges(audits);

                var rows = TestSystem.Query("SELECT customercode, initialbalance, resultingbalance FROM araudit ORDER BY id");
                Assert.Equal(customers.Select(c => (object)c.CustomerCode), rows.Select(r => r[0]));
                // The saved initial balances are 40.10 and 0, so C2's NULL balance is stored as
                // zero.
                Assert.Equal(new object[] { 40.10M, 0M }, rows.Select(r => r[1]));
                Assert.Equal(audits.Select(a => (object)a.ResultingBalance), rows.Select(r => r[2]));
            }
        }
    }
}
