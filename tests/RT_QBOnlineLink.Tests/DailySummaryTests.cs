/*
 * Checks that StartDailySummarySync turns one store's day, from viewquickbooksstoredailysummary
 * and its tenders, into a single balanced journal entry. The credential's account ids are written
 * in SQL and reloaded with LoadQBOConfig before each run. First one required account is left
 * unmapped and nothing may post. Then it is mapped, the sync runs twice, and exactly one entry
 * must match the summary and tender totals. A last run with only the cost accounts mapped checks
 * that a day without tax still posts its cost lines.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Xunit;

namespace RT_QBOnlineLink.Tests
{
    public class DailySummaryTests
    {
        /// <summary>
        /// The names of the nine credential account-id columns. Each one is also posted as a
        /// QuickBooks account of the same name.
        /// </summary>
        private static readonly string[] Accounts =
        {
            "CogsAccountId", "InventoryAssetAccountId", "SubTotalAccountId", "TaxCollectedAccountId", "MerchandiseSalesAccountId",
            "CashCreditAccountId", "CashDebitAccountId", "EpsCreditAccountId", "EpsDebitAccountId"
        };

        [Fact]
        public void StoreDayPostsOneBalancedJournalEntryOnceAndOnlyWhenMapped()
        {
            using (TestSystem.Start())
            {
                var day = DateTime.Today.AddDays(-1);
                decimal subTotal = 100.00m, tax = 8.25m, cost = 61.40m, cash1 = 50.00m, cash2 = 20.00m, card = 38.25m;
                // Maps each column name to the id of the account posted for it.
                var id = Accounts.ToDictionary(a => a, a => (string)TestSystem.Post("Account", new { Name = a, AccountType = "Other Current Asset" })["Id"]);
                // Sets every account except the inventory asset account, so the first sync below
                // must post nothing.
                TestSystem.Sql($"UPDATE qbcredential SET syncfromappdailysum = true, lastsyncinvoicetime = '{day.AddDays(-1):yyyy-MM-dd}', " +
                    string.Join(", ", id.Where(a => a.Key != "InventoryAssetAccountId").Select(a => $"{a.Key} = '{a.Value}'")) + ";" +
                    "INSERT INTO viewquickbooksstoredailysummary (id, companycode, storename, enddate, transactiontype, tax, transactionsubtotal, transactiontotal, costofgoodssold) " +
                    $"VALUES (7, 1, 'Main St', '{day:yyyy-MM-dd}', 'Sale', {tax}, {subTotal}, {subTotal + tax}, {cost});" +
                    // no tender has the summary's id: a later run that re-read the posted day's tenders would post them again
                    "INSERT INTO viewquickbookstender (companycode, storename, tendertimestamp, tendertype, amount, transactiontype) VALUES " +
                    $"(1, 'Main St', '{day:yyyy-MM-dd} 10:15', 'CASH', {cash1}, 'Sale'), (1, 'Main St', '{day:yyyy-MM-dd} 14:30', 'CREDIT/DEBIT', {card}, 'Sale'), " +
                    $"(1, 'Main St', '{day:yyyy-MM-dd} 16:00', 'CASH', {cash2}, 'Sale');");
                GlobalQB.Instance.LoadQBOConfig();

                GlobalQB.Instance.StartDailySummarySync();
                Assert.Empty(TestSystem.Stored("JournalEntry"));

                TestSystem.Sql($"UPDATE qbcredential SET inventoryassetaccountid = '{id["InventoryAssetAccountId"]}'");
                GlobalQB.Instance.LoadQBOConfig();
                // Read before the syncs run. Before 5:00 the test expects nothing to post and
                // stops early.
                var hourAllows = DateTime.Now.Hour >= 5;
                GlobalQB.Instance.StartDailySummarySync();
                // The second run must not post the day again, which Assert.Single below checks.
                GlobalQB.Instance.StartDailySummarySync();

                var journals = TestSystem.Stored("JournalEntry");
                if (!hourAllows)
                {
                    Assert.Empty(journals);
                    return;
                }
                var journal = Assert.Single(journals);
                var summaryId = TestSystem.Scalar("SELECT id FROM viewquickbooksstoredailysummary");
                Assert.Equal($"StoreSum_{summaryId}", (string)journal["DocNumber"]);
                Assert.Equal(day.ToString("yyyy-MM-dd"), (string)journal["TxnDate"]);
                var lines = journal["Line"].Select(l => ((string)l["JournalEntryLineDetail"]["PostingType"],
                    (string)l["JournalEntryLineDetail"]["AccountRef"]["value"], (decimal)l["Amount"])).ToList();
                // Debits 61.40 + 108.25 + 70 + 38.25 and credits 61.40 + 100 + 8.25 + 70 + 38.25
                // both come to 277.90.
                Assert.Equal(lines.Where(l => l.Item1 == "Debit").Sum(l => l.Item3), lines.Where(l => l.Item1 == "Credit").Sum(l => l.Item3));
                var expected = new List<(string, string, decimal)>
                {
                    ("Debit", id["CogsAccountId"], cost), ("Credit", id["InventoryAssetAccountId"], cost),
                    ("Credit", id["SubTotalAccountId"], subTotal), ("Credit", id["TaxCollectedAccountId"], tax),
                    ("Debit", id["MerchandiseSalesAccountId"], subTotal + tax),
                    ("Credit", id["CashCreditAccountId"], cash1 + cash2), ("Debit", id["CashDebitAccountId"], cash1 + cash2),
                    ("Credit", id["EpsCreditAccountId"], card), ("Debit", id["EpsDebitAccountId"], card)
                };
                // Both lists are sorted by their text, so the check ignores the order in which the
                // lines were posted.
                Assert.Equal(expected.OrderBy(l => l.ToString()), lines.OrderBy(l => l.ToString()));
                Assert.Equal((string)journal["Id"], TestSystem.Scalar("SELECT txnid FROM qb_synchistory WHERE type = 'JournalEntry'"));
                // The last sync time moves to the posted summary's day.
                Assert.Equal(day, TestSystem.Scalar("SELECT lastsyncinvoicetime FROM qbcredential"));

                // with only the cost accounts mapped, a day without tax posts its cost lines
                TestSystem.Sql("UPDATE qbcredential SET subtotalaccountid = NULL, taxcollectedaccountid = NULL, merchandisesalesaccountid = NULL, " +
                    $"lastsyncinvoicetime = '{day.AddDays(-3):yyyy-MM-dd}';" +
                    "INSERT INTO viewquickbooksstoredailysummary (id, companycode, storename, enddate, transactiontype, tax, transactionsubtotal, transactiontotal, costofgoodssold) " +
                    $"VALUES (8, 1, 'Side St', '{day.AddDays(-2):yyyy-MM-dd}', 'Sale', 0, 40, 40, {cost});");
                GlobalQB.Instance.LoadQBOConfig();
                GlobalQB.Instance.StartDailySummarySync();
                var side = TestSystem.Stored("JournalEntry").Single(j => (string)j["DocNumber"] == "StoreSum_8");
                // Only the two cost lines may post, each for 61.40. Sorting by posting type puts
                // Credit before Debit to match the expected order.
                Assert.Equal(new[] { ("Credit", id["InventoryAssetAccountId"], cost), ("Debit", id["CogsAccountId"], cost) },
                    side["Line"].Select(l => ((string)l["JournalEntryLineDetail"]["PostingType"], (string)l["JournalEntryLineDetail"]["AccountRef"]["value"], (decimal)l["Amount"])).OrderBy(l => l.Item1));
            }
        }
    }
}
