/*
 * Collects per-store daily sales summaries and tender totals for each complete day since the last
 * invoice sync, then hands each summary to SyncDailySummary inside a single gated run.
 * StartDailySummarySync first checks that the accounting account IDs in QBCredential form a usable
 * setup and that a new day's data is due. It then loads store summary records and tender records
 * and merges the tender totals into the matching summaries. Next it loads the journal range into
 * the shared _journals field before the per-summary loop, and saves QBCredential afterwards when
 * it has pending changes. Progress text builds up in one response string that is logged once at
 * the end.
 */
#region

    using System;
    using System.Collections.Generic;
    using System.Data;
    using System.Linq;
    using System.Xml;
    using IdeaBlade.Persistence;
    using EntityServices.DTO;
    using EntityServices.Services;
    using EntityServices.ViewModels;
    using QBCls;
    using RT2_5.Models;
    using RT2_5.Models.RpcClasses;
    using RT2_5.Models.Unmapped.QbXml;
    using RT_QBOnlineLink.Constants;

    #endregion

namespace RT_QBOnlineLink
{
    public sealed partial class GlobalQB
    {
        public void StartDailySummarySync()
        {
            // Progress messages are appended here as each stage finishes, and the whole string is
            // traced once at the very end, even when nothing ran.
            var response = string.Empty;
            var companyCode = GlobalPM.Instance.CompanyCode;
            var companyName = GlobalPM.Instance.CompanyName;
            // Everything below is skipped when daily-summary sync is switched off; the method then
            // only logs an empty response.
            if (QBCredential.SyncFromAppDailySum)
            {
                try
                {
                    // Three setups end the run with no work and no log entry. The first is all
                    // five account IDs blank or "0". The second is exactly one of COGS and
                    // inventory asset blank, where "0" counts as set in this check. The third is
                    // one or two, but not all three, of subtotal, tax collected and merchandise
                    // sales set; for example, only the subtotal and tax accounts filled gives a
                    // count of 2 and stops the sync.
                    if ((string.IsNullOrWhiteSpace(QBCredential.CogsAccountId) ||
                         QBCredential.CogsAccountId.Equals("0")) &&
                        (string.IsNullOrWhiteSpace(QBCredential.InventoryAssetAccountId) ||
                         QBCredential.InventoryAssetAccountId.Equals("0")) &&
                        (string.IsNullOrWhiteSpace(QBCredential.SubTotalAccountId) ||
                         QBCredential.SubTotalAccountId.Equals("0")) &&
                        (string.IsNullOrWhiteSpace(QBCredential.TaxCollectedAccountId) ||
                         QBCredential.TaxCollectedAccountId.Equals("0")) &&
                        (string.IsNullOrWhiteSpace(QBCredential.MerchandiseSalesAccountId) ||
                         QBCredential.MerchandiseSalesAccountId.Equals("0")))
                    {
                        //No sync possible accounting structure not setup properly.
                    }
                    else if (string.IsNullOrWhiteSpace(QBCredential.CogsAccountId) !=
                             string.IsNullOrWhiteSpace(QBCredential.InventoryAssetAccountId))
                    {
                        //No sync possible accounting structure not setup properly.
                    }
                    else if ((string.IsNullOrWhiteSpace(QBCredential.SubTotalAccountId) ? 0 : 1) +
                             (string.IsNullOrWhiteSpace(QBCredential.TaxCollectedAccountId) ? 0 : 1) +
                             (string.IsNullOrWhiteSpace(QBCredential.MerchandiseSalesAccountId) ? 0 : 1) is > 0 and < 3)
                    {
                        //No sync possible accounting structure not setup properly.
                    }
                    else
                    {
                        //Sync Invoices
                        DateTime minDate = new(2021, 11, 1);
                        // The starting point is the stored last sync time. If none is stored, it
                        // is the credential's creation date, but never earlier than the fixed
                        // minDate floor.
                        DateTime lastSyncInvoiceTime =
                            QBCredential.LastSyncInvoiceTime ??
                            (QBCredential.CreateDate > minDate ? QBCredential.CreateDate : minDate);

                        // One millisecond before today's midnight is the last instant of
                        // yesterday, so only whole past days are ever collected.
                        var endTime = DateTime.Today.AddMilliseconds(-1);
                        var syncInvoices = false;
                        LoggingService.Instance.LogTrace("SyncDailySummary",
                            $"QB LastSyncInvoiceTime: {lastSyncInvoiceTime:G}",
                            GlobalPM.Instance.LoggingLevel);

                        // A run happens only when the last sync is not after yesterday's end, the
                        // local hour is 5 or later, and the last sync was not already today. For
                        // example, a last sync two days ago with the clock at 06:00 syncs, while
                        // the same state at 04:30 waits.
                        if (lastSyncInvoiceTime <= endTime &&
                            DateTime.Now.Hour >= 5 &&
                            lastSyncInvoiceTime.Date != DateTime.Today)
                        {
                            syncInvoices = true;
                        }

                        if (syncInvoices)
                        {
                            response = $"{Environment.NewLine}Beginning Sync of Invoices";
                            LoggingService.Instance.LogTrace("SyncDailySummary",
                                "Beginning Sync Of Invoices For Company: " + companyName,
                                GlobalPM.Instance.LoggingLevel);

                            // The view-model copy of the credential supplies the debit and credit
                            // account IDs and names for every tender type below.
                            var credential = QBCredentialVM;
                            List<viewQuickBooksStoreDailySummaryViewModel> viewModels = new();
                            using (viewQuickBooksStoreDailySummaryService service = new())
                            {
                                // The summary query starts on the last sync date at midnight
                                // through its _GT start property. The tender query below starts on
                                // the following day; both end at endTime.
                                viewQuickBooksStoreDailySummarySearchDTO rpcDto = new(companyCode)
                                {
                                    DateRangeStart_GT = lastSyncInvoiceTime.Date,
                                    DateRangeEnd = endTime
                                };
                                var dbResults =
                                    service.SearchBy(
                                        GlobalPM.Instance.PersistenceManager,
                                        rpcDto,
                                        LoggingService.Instance,
                                        GlobalPM.Instance.GetQueryStrategy(),
                                        GlobalPM.Instance.LoggingLevel);

                                LoggingService.Instance.LogTrace("SyncDailySummary",
                                    $"Sales Summary Records Retrieved: {dbResults.Count}",
                                    GlobalPM.Instance.LoggingLevel);

                                // Each database row is wrapped in a view model so tender totals
                                // can be attached to it later.
                                foreach (var dbMod in dbResults)
                                {
                                    viewModels.Add(new viewQuickBooksStoreDailySummaryViewModel(dbMod));
                                }
                            }

                            response += $"{Environment.NewLine}Retrieved Store Sales Totals";

                            using (viewQuickBooksTenderService service = new())
                            {
                                viewQuickBooksTenderSearchDTO dto = new(companyCode)
                                {
                                    DateRangeStart = lastSyncInvoiceTime.Date.AddDays(1),
                                    DateRangeEnd = endTime
                                };

                                var dbResults =
                                    service.SearchBy(
                                        GlobalPM.Instance.PersistenceManager,
                                        dto,
                                        LoggingService.Instance,
                                        GlobalPM.Instance.GetQueryStrategy(),
                                        GlobalPM.Instance.LoggingLevel);

                                // Tenders without a timestamp are dropped. The rest are grouped by
                                // store name and calendar day, so one group holds one store's
                                // tenders for one date.
                                var summariesByStoreAndDate = from tender in dbResults
                                    where tender.TenderTimeStamp.HasValue
                                    group tender by new { tender.StoreName, tender.TenderTimeStamp.Value.Date }
                                    into g
                                    select g;

                                LoggingService.Instance.LogTrace("SyncDailySummary",
                                    $"Tenders Summary Records Retrieved: {dbResults.Count}",
                                    GlobalPM.Instance.LoggingLevel);

                                foreach (var tenderGroup in summariesByStoreAndDate)
                                {
                                    // All rows in a group share the key's store and date, so Min
                                    // and Max here just read back those key values.
                                    var storeName = tenderGroup.Min(m => m.StoreName);
                                    var tenderDate = tenderGroup.Max(m => m.TenderTimeStamp.Value.Date);
                                    // The group total covers every tender type, with a null amount
                                    // counted as zero.
                                    var tenderCollected = tenderGroup.Sum(s => s.Amount.GetValueOrDefault());

                                    // Each known tender type is summed by an exact, case-sensitive
                                    // match on TenderType and paired with that type's debit and
                                    // credit accounts from the credential.
                                    var cashTender = new TenderTotalsViewModel("CASH",
                                        tenderGroup.Where(w => w.TenderType.Equals("CASH"))
                                            .Sum(s => s.Amount.GetValueOrDefault()))
                                    {
                                        CreditAccountId = credential.CashCreditAccountId,
                                        CreditAccountName = credential.CashCreditAccountName,
                                        DebitAccountId = credential.CashDebitAccountId,
                                        DebitAccountName = credential.CashDebitAccountName
                                    };

                                    var cardTender = new TenderTotalsViewModel("CREDIT/DEBIT",
                                        tenderGroup.Where(w => w.TenderType.Equals("CREDIT/DEBIT"))
                                            .Sum(s => s.Amount.GetValueOrDefault()))
                                    {
                                        CreditAccountId = credential.EpsCreditAccountId,
                                        CreditAccountName = credential.EpsCreditAccountName,
                                        DebitAccountId = credential.EpsDebitAccountId,
                                        DebitAccountName = credential.EpsDebitAccountName
                                    };

                                    var checkTender = new TenderTotalsViewModel("CHECK",
                                        tenderGroup.Where(w => w.TenderType.Equals("CHECK"))
                                            .Sum(s => s.Amount.GetValueOrDefault()))
                                    {
                                        CreditAccountId = credential.CheckCreditAccountId,
                                        CreditAccountName = credential.CheckCreditAccountName,
                                        DebitAccountId = credential.CheckDebitAccountId,
                                        DebitAccountName = credential.CheckDebitAccountName
                                    };
                                    var storeCredit = new TenderTotalsViewModel("STORE CREDIT",
                                        tenderGroup.Where(w => w.TenderType.Equals("STORE CREDIT"))
                                            .Sum(s => s.Amount.GetValueOrDefault()))
                                    {
                                        CreditAccountId = credential.StoreCreditCreditAccountId,
                                        CreditAccountName = credential.StoreCreditCreditAccountName,
                                        DebitAccountId = credential.StoreCreditDebitAccountId,
                                        DebitAccountName = credential.StoreCreditDebitAccountName
                                    };
                                    var giftCard = new TenderTotalsViewModel("GIFT CARD",
                                        tenderGroup.Where(w => w.TenderType.Equals("GIFT CARD"))
                                            .Sum(s => s.Amount.GetValueOrDefault()))
                                    {
                                        CreditAccountId = credential.GiftCardCreditAccountId,
                                        CreditAccountName = credential.GiftCardCreditAccountName,
                                        DebitAccountId = credential.GiftCardDebitAccountId,
                                        DebitAccountName = credential.GiftCardDebitAccountName
                                    };
                                    var arCharge = new TenderTotalsViewModel("AR CHARGE",
                                        tenderGroup.Where(w => w.TenderType.Equals("AR CHARGE"))
                                            .Sum(s => s.Amount.GetValueOrDefault()))
                                    {
                                        CreditAccountId = credential.ArChargeCreditAccountId,
                                        CreditAccountName = credential.ArChargeCreditAccountName,
                                        DebitAccountId = credential.ArChargeDebitAccountId,
                                        DebitAccountName = credential.ArChargeDebitAccountName
                                    };

                                    // Any amount not matched by the six named types is treated as
                                    // custom tender. For example, a 500.00 total with 200.00 cash
                                    // and 250.00 card, and nothing else named, leaves 50.00 as
                                    // custom.
                                    var customTenderAmt = tenderCollected - cashTender.Amount - cardTender.Amount -
                                                          checkTender.Amount - storeCredit.Amount - giftCard.Amount -
                                                          arCharge.Amount;
                                    var customTender =
                                        new TenderTotalsViewModel("Custom", customTenderAmt)
                                        {
                                            CreditAccountId = credential.CustomTenderCreditAccountId,
                                            CreditAccountName = credential.CustomTenderCreditAccountName,
                                            DebitAccountId = credential.CustomTenderDebitAccountId,
                                            DebitAccountName = credential.CustomTenderDebitAccountName
                                        };

                                    // The breakdown always holds seven entries in this fixed
                                    // order, including types whose amount is zero.
                                    List<TenderTotalsViewModel> tenderBreakdown = new()
                                    {
                                        cashTender, cardTender, checkTender, storeCredit, giftCard, arCharge,
                                        customTender
                                    };
                                    // A tender group is joined to a loaded summary when the store
                                    // name matches exactly and the summary's EndDate equals the
                                    // tender day.
                                    var existingModel =
                                        viewModels.FirstOrDefault(f =>
                                            f.StoreName.Equals(storeName) && f.EndDate.Equals(tenderDate));
                                    // For a matched summary, the tender total and breakdown are
                                    // replaced outright, not added to any existing values.
                                    if (existingModel != null)
                                    {
                                        existingModel.TendersCollected = tenderCollected;
                                        existingModel.TendersBreakdown = tenderBreakdown;
                                    }
                                    else
                                    {
                                        // Days with tenders but no summary record get a new
                                        // summary. It takes its Id from the group's first tender
                                        // and its TransactionType and WorkstationName from the
                                        // greatest value in the group.
                                        var newModel = new viewQuickBooksStoreDailySummaryViewModel(
                                            tenderGroup.FirstOrDefault()?.Id ?? 0,
                                            storeName,
                                            tenderDate,
                                            tenderCollected)
                                        {
                                            CompanyCode = companyCode,
                                            TransactionType =
                                                tenderGroup.Max(m => m.TransactionType),
                                            WorkstationName = tenderGroup.Max(m => m.WorkstationName),
                                            TendersBreakdown = tenderBreakdown
                                        };
                                        viewModels.Add(newModel);
                                    }

                                    LoggingService.Instance.LogTrace("SyncDailySummary",
                                        $"Store: {storeName}, Day: {tenderDate} Tenders Collected: {tenderCollected:C}, Tender Breakdown Count: {tenderBreakdown.Count}",
                                        GlobalPM.Instance.LoggingLevel);
                                }
                            }

                            // With no summaries and no tenders in the window, no journal lookup,
                            // per-day sync or credential save happens, and no completion message
                            // is added.
                            if (viewModels.Count > 0)
                            {
                                // Min over the nullable EndDate yields null only when every
                                // summary lacks one; the last sync time is then used as the start
                                // of the journal lookup.
                                var startDateChanged =
                                    viewModels.Min(m => m.EndDate) ??
                                    lastSyncInvoiceTime;

                                // Journals are fetched once from the earliest summary date and
                                // kept in the _journals field before the loop runs. A null result
                                // becomes an empty dictionary, so the field always holds a
                                // collection.
                                _journals = QBJournalEntry.Query_Range(credential, startDateChanged, "application/xml") ??
                                            new Dictionary<string, XmlNode>();

                                var recordCount = viewModels.Count;
                                response +=
                                    $"{Environment.NewLine}Processing {recordCount} Journal Entries";

                                LoggingService.Instance.LogTrace("SyncDailySummary",
                                    $"Processing {recordCount} Journal Entries",
                                    GlobalPM.Instance.LoggingLevel);
                                // Summaries are processed in list order, loaded records first and
                                // then days that only had tenders, and each call's text is
                                // appended to the response.
                                foreach (var model in viewModels)
                                {
                                    response += SyncDailySummary(model);
                                }

                                // The credential entity is saved only when its row state shows
                                // pending modifications, so an unchanged credential causes no
                                // database write.
                                if (QBCredential.RowState == DataRowState.Modified)
                                {
                                    EntityList<Entity> toBeSaved = new() { QBCredential };
                                    GlobalPM.Instance.PersistenceManager.SaveChanges(toBeSaved);
                                }


                                response += Environment.NewLine + "QB Invoice Sync Complete";
                                LoggingService.Instance.LogTrace("SyncDailySummary",
                                    "QB Invoice Sync Complete",
                                    GlobalPM.Instance.LoggingLevel);
                            }
                        }
                    }
                }
                catch (Exception e)
                {
                    // A failure anywhere in the run is logged and also written as a sync error
                    // entry. It is not rethrown, and the response keeps whatever text was gathered
                    // before the exception.
                    LoggingService.Instance.LogException(e,
                        GlobalPM.Instance.ExCoreInfo);
                    // The error entry uses fixed "StoreSummary" values for its key, store and
                    // document fields, since no single record identifies the failure.
                    var logError = new QBErrorInfo($"Exception: {e.Message}")
                    {
                        CompanyCode = companyCode,
                        PkId = "StoreSummary", Operation = QboOperationConstants.StoreSummary, Date = DateTime.Now, StoreName = "StoreSummary",
                        DocNumber = "StoreSummary"
                    };
                    QB_SyncRPC.AddErrorLog_RPC(GlobalPM.Instance.PersistenceManager, logError);
                }
            }

            // The accumulated response is traced on every call, whether the sync ran, was skipped,
            // or failed partway.
            LoggingService.Instance.LogTrace("SyncDailySummary",
                response,
                GlobalPM.Instance.LoggingLevel);
        }
    }
}
