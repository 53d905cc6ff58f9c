/*
 * Posts one store's daily sales summary to QuickBooks Online as a journal entry, unless the
 * account mappings are incomplete or the summary has already been synced. SyncDailySummary checks
 * the mapped accounts, looks in sync history and then in the cached _journals by a document number
 * built from the summary key, and asks AccountInfoJournal to build the entry lines into ItemInfo
 * before handing retData to QBJournalEntry.Create_Payment. Instance state (retData, ItemInfo,
 * TxnID, SyncToken, QBCredential) carries over between calls. A successful post or an
 * already-existing entry yields a QB_SyncHistory entity, saved at endADD, and advances
 * LastSyncInvoiceTime.
 */
using System;
using System.Data;
using System.Globalization;
using System.Linq;
using System.Text;
using RT2_5.Models;
using IdeaBlade.Persistence;
using EntityServices.Services;
using EntityServices.DTO;
using RT2_5.Models.Interfaces;
using System.Windows.Forms;
using EntityServices.Utilities;
using EntityServices.ViewModels;
using EntityServices;
using RT2_5.Models.RpcClasses;
using RT2_5.Models.Unmapped.QbXml;
using System.Xml;
using RT2_5.Models.Unmapped;
using QBCls;

namespace RT_QBOnlineLink
{
    public sealed partial class GlobalQB
    {
        /// <summary>
        /// Returns a progress text, not a status. Every early skip returns an empty string, a
        /// normal run returns one "Syncing Store" line, and an exception adds its message. Mapping
        /// and sync failures go to the error log, not into the returned text.
        /// </summary>
        public string SyncDailySummary(EntityServices.ViewModels.viewQuickBooksStoreDailySummaryViewModel dr)
        {
            string retVal = string.Empty;
            string type = "JournalEntry";
            try
            {
                // Holds at most one history entity, which is saved once at endADD.
                var entitiesToSave = new EntityList<Entity>();

                // make sure mappings are not null

                if (string.IsNullOrWhiteSpace(QBCredential.CogsAccountId) && string.IsNullOrWhiteSpace(QBCredential.InventoryAssetAccountId) && string.IsNullOrWhiteSpace(QBCredential.SubTotalAccountId) && string.IsNullOrWhiteSpace(QBCredential.TaxCollectedAccountId) && string.IsNullOrWhiteSpace(QBCredential.MerchandiseSalesAccountId)) { goto endADD; }
                // The two cost accounts form the two sides of one cost entry, so they must be
                // mapped together or not at all. The XOR is true when exactly one is set, and that
                // case skips.
                if (!string.IsNullOrWhiteSpace(QBCredential.CogsAccountId) ^ !string.IsNullOrWhiteSpace(QBCredential.InventoryAssetAccountId)) { goto endADD; }
                // Counts three sales-side slots: subtotal, tax and merchandise. The tax slot also
                // counts as filled when Tax is exactly zero and subtotal or merchandise is mapped.
                // A null Tax does not compare equal to 0M. Example: subtotal and merchandise
                // mapped, no tax account, Tax 0 gives 1+1+1 = 3 and the run proceeds; with Tax 5
                // it gives 2 and the summary is skipped.
                int salesMapped = (!string.IsNullOrWhiteSpace(QBCredential.SubTotalAccountId) ? 1 : 0) + (!string.IsNullOrWhiteSpace(QBCredential.TaxCollectedAccountId) || dr.Tax == 0M && !string.IsNullOrWhiteSpace(QBCredential.SubTotalAccountId + QBCredential.MerchandiseSalesAccountId) ? 1 : 0) + (!string.IsNullOrWhiteSpace(QBCredential.MerchandiseSalesAccountId) ? 1 : 0);
                // The sales side must be fully mapped or not mapped at all; a partial mapping
                // would produce lines that do not balance.
                if (salesMapped > 0 && salesMapped < 3) { goto endADD; }

                retVal += string.Format("{0}Syncing Store: {1}, For Date: {2}", Environment.NewLine, dr.StoreName, dr.EndDate);
                string pkId = dr.PkId.ToString();
                using (var svc = new QB_SyncHistoryService())
                {
                    // History is matched on company code, type "JournalEntry" and the summary key.
                    QB_SyncHistorySearchDTO qbsHistorySearch = new QB_SyncHistorySearchDTO(QBCredential.CompanyCode); qbsHistorySearch.Type = type; qbsHistorySearch.PkId = pkId;
                    var item = svc.SearchBy(GlobalPM.Instance.PersistenceManager, qbsHistorySearch, LoggingService.Instance, GlobalPM.Instance.GetQueryStrategy(), GlobalPM.Instance.LoggingLevel);
                    // Already synced: nothing is posted, but the last-sync time still moves to
                    // this summary's date.
                    if (item != null && item.Any()) { UpdateLastSyncInvoiceTime(dr.EndDate); goto endADD; }
                }

                // The same key built here is the lookup key into _journals and the DocNumber sent
                // to QuickBooks, so a repeat post of the same summary is found here.
                string docNumber = EntityServices.Utilities.StringTools.RemoveSpecialCharacters(String.Format("StoreSum_{0}", dr.PkId), "REFNUMBER");
                XmlNode journel;
                // The entry already exists in QuickBooks but has no local history, so history is
                // recorded from its Id and SyncToken instead of posting a duplicate.
                if (_journals.TryGetValue(docNumber, out journel))
                {
                    TxnID = journel["Id"] != null ? journel["Id"].InnerXml : string.Empty;
                    SyncToken = journel["SyncToken"] != null ? journel["SyncToken"].InnerXml : string.Empty;

                    var qbsh = QB_SyncHistory.Create(GlobalPM.Instance.PersistenceManager, QBCredential.CompanyCode, LoggingService.Instance, GlobalPM.Instance.LoggingLevel);
                    // An empty SyncToken makes Convert.ToInt32 throw, which lands in the catch
                    // block before anything is saved. DocNumber is stored as the fixed label, not
                    // as docNumber.
                    qbsh.PkId = dr.PkId.ToString(); qbsh.TxnID = TxnID; qbsh.SyncToken = Convert.ToInt32(SyncToken); qbsh.Type = type; qbsh.SyncAmount = dr.TransactionTotal ?? 0M; qbsh.StoreName = dr.StoreName; qbsh.CustomerName = string.Empty; qbsh.VendorName = string.Empty; qbsh.DocNumber = "Store Summary"; qbsh.SyncDate = dr.EndDate; entitiesToSave.Add(qbsh);
                    UpdateLastSyncInvoiceTime(dr.EndDate);
                    goto endADD;
                }

                // retData and ItemInfo are shared fields and still hold the previous summary's
                // values, so they are cleared before this entry is built.
                retData.Clear(); ItemInfo.Clear();
                // TxnDate is sent only when the summary has an end date.
                if (dr.EndDate.HasValue) { retData.Add("TxnDate", EntityServices.Utilities.StringTools.ConvertDate_QBFormat(dr.EndDate.ToString())); }
                retData.Add("DocNumber", docNumber);
                retData.Add("Memo", EntityServices.Utilities.StringTools.RemoveSpecialCharacters(dr.StoreName.ToString(), "Memo"));

                // Fills ItemInfo with the entry lines. When IsMatch is false, nothing is posted
                // and the reason goes to the error log.
                var result = AccountInfoJournal(dr, ref ItemInfo);
                if (!result.IsMatch)
                {
                    var QErrorInfo = new QBErrorInfo("Item Error: " + result.ErrorMsg);
                    QErrorInfo.CompanyCode = GlobalPM.Instance.CompanyCode; QErrorInfo.PkId = dr.PkId.ToString(); QErrorInfo.Operation = type; QErrorInfo.Date = DateTime.Now; QErrorInfo.StoreName = dr.StoreName; QErrorInfo.DocNumber = "StoreSummary";
                    QB_SyncRPC.AddErrorLog_RPC(GlobalPM.Instance.PersistenceManager, QErrorInfo);
                    LoggingService.Instance.LogTrace("SyncJournal", String.Format("Syncing Store: {0}, For Date: {1}. Account Mapping Failed. Error: {2}", dr.StoreName, dr.EndDate, QErrorInfo.Error), GlobalPM.Instance.LoggingLevel);
                    goto endADD;
                }

                // ItemsInfo carries every line as "Debit|Credit=AccountId=Description=Amount",
                // with lines joined by '^'.
                retData.Add("ItemsInfo", ItemInfo.ToString());

                // Success requires both the "Done" text and a non-empty TxnID. TxnID and SyncToken
                // are filled through the ref arguments.
                string resultdata = QBJournalEntry.Create_Payment(retData, ref TxnID, ref SyncToken, this.QBCredentialVM);
                if (resultdata == "Done" && TxnID != "")
                {
                    var qbs = QB_SyncHistory.Create(GlobalPM.Instance.PersistenceManager, QBCredential.CompanyCode, LoggingService.Instance, GlobalPM.Instance.LoggingLevel);
                    qbs.PkId = dr.PkId.ToString(); qbs.TxnID = TxnID; qbs.SyncToken = Convert.ToInt32(SyncToken); qbs.Type = type; qbs.SyncAmount = dr.TransactionTotal ?? 0M; qbs.StoreName = dr.StoreName; qbs.CustomerName = string.Empty; qbs.VendorName = string.Empty; qbs.DocNumber = "Store Summary"; qbs.SyncDate = dr.EndDate; entitiesToSave.Add(qbs);
                    UpdateLastSyncInvoiceTime(dr.EndDate);

                }
                else
                {
                    // Any other result text is logged as the sync error, and no history is
                    // written, so the summary is tried again on a later run.
                    var QErrorInfo = new QBErrorInfo("Sync Error: " + resultdata);
                    QErrorInfo.CompanyCode = GlobalPM.Instance.CompanyCode; QErrorInfo.PkId = dr.PkId.ToString(); QErrorInfo.Operation = type; QErrorInfo.Date = DateTime.Now; QErrorInfo.StoreName = dr.StoreName; QErrorInfo.DocNumber = "StoreSummary";
                    QB_SyncRPC.AddErrorLog_RPC(GlobalPM.Instance.PersistenceManager, QErrorInfo);
                    LoggingService.Instance.LogTrace("SyncJournal", String.Format("Syncing Store: {0}, For Date: {1}. Sync Failed. Error: {2}", dr.StoreName, dr.EndDate, QErrorInfo.Error), GlobalPM.Instance.LoggingLevel);
                    goto endADD;
                }

            // Reached by every skip and by the normal path. An empty list means nothing changed,
            // so the save is skipped.
            endADD:
                if (entitiesToSave.Count > 0)
                {
                    GlobalPM.Instance.PersistenceManager.SaveChanges(entitiesToSave);
                }
            }
            catch (Exception ex)
            {
                // An exception skips endADD, so no history entity from this call is saved. The
                // message is both returned and written to the error log.
                LoggingService.Instance.LogException(ex, GlobalPM.Instance.ExCoreInfo, false, "SyncDailySummary");
                retVal += Environment.NewLine + "SyncJournal Exception: " + ex.Message;

                var QErrorInfoEx = new QBErrorInfo("Exception: " + ex.Message);
                QErrorInfoEx.CompanyCode = GlobalPM.Instance.CompanyCode; QErrorInfoEx.PkId = dr.PkId.ToString(); QErrorInfoEx.Operation = type; QErrorInfoEx.Date = DateTime.Now; QErrorInfoEx.StoreName = dr.StoreName; QErrorInfoEx.DocNumber = "StoreSummary";
                QB_SyncRPC.AddErrorLog_RPC(GlobalPM.Instance.PersistenceManager, QErrorInfoEx);
            }
            return retVal;
        }

        /// <summary>
        /// Builds the journal lines for one summary into ItemInfos. Each amount is written as an
        /// absolute value in "N2" invariant format with commas removed, for example -1234.5 becomes
        /// "1234.50"; the sign instead decides Debit or Credit. IsMatch becomes true only when the
        /// method ends without a tender mismatch or an exception.
        /// </summary>
        private QbCheckResult AccountInfoJournal(EntityServices.ViewModels.viewQuickBooksStoreDailySummaryViewModel dr, ref StringBuilder ItemInfos)
        {
            QbCheckResult retVal = new QbCheckResult();
            try
            {
                string Credit = "Credit";
                string Debit = "Debit";

                // A positive cost debits COGS and a negative one credits it. A null cost compares
                // false against zero, so it yields a Debit of 0.00.
                if (!string.IsNullOrWhiteSpace(QBCredential.CogsAccountId)) // CostOfGoodsSold
                {
                    decimal allotmentAmt = Math.Abs(dr.CostOfGoodsSold ?? 0M);

                    string StartDC = dr.CostOfGoodsSold < 0M ? Credit : Debit;
                    if (ItemInfos.ToString() == "") ItemInfos.Append(StartDC + "=" + QBCredential.CogsAccountId + "=" + dr.StoreName + "=" + allotmentAmt.ToString("N2", CultureInfo.InvariantCulture).Replace(",", "").Replace("-", ""));
                    else ItemInfos.Append("^" + StartDC + "=" + QBCredential.CogsAccountId + "=" + dr.StoreName + "=" + allotmentAmt.ToString("N2", CultureInfo.InvariantCulture).Replace(",", "").Replace("-", ""));
                }

                // Mirrors the COGS line: same amount in the opposite direction, so the two lines
                // balance each other.
                if (!string.IsNullOrWhiteSpace(QBCredential.InventoryAssetAccountId)) // MerchandiseCostVariance
                {
                    decimal allotmentAmt = Math.Abs(dr.CostOfGoodsSold ?? 0M);

                    string StartDC = dr.CostOfGoodsSold < 0M ? Debit : Credit;
                    if (ItemInfos.ToString() == "") ItemInfos.Append(StartDC + "=" + QBCredential.InventoryAssetAccountId + "=" + dr.StoreName + "=" + allotmentAmt.ToString("N2", CultureInfo.InvariantCulture).Replace(",", "").Replace("-", ""));
                    else ItemInfos.Append("^" + StartDC + "=" + QBCredential.InventoryAssetAccountId + "=" + dr.StoreName + "=" + allotmentAmt.ToString("N2", CultureInfo.InvariantCulture).Replace(",", "").Replace("-", ""));
                }

                // A positive subtotal is credited; a negative one (net returns) is debited.
                if (!string.IsNullOrWhiteSpace(QBCredential.SubTotalAccountId)) // TransactionSubTotal
                {
                    decimal allotmentAmt = Math.Abs(dr.TransactionSubTotal ?? 0M);

                    string StartDC = dr.TransactionSubTotal < 0M ? Debit : Credit;
                    if (ItemInfos.ToString() == "") ItemInfos.Append(StartDC + "=" + QBCredential.SubTotalAccountId + "=" + dr.StoreName + "=" + allotmentAmt.ToString("N2", CultureInfo.InvariantCulture).Replace(",", "").Replace("-", ""));
                    else ItemInfos.Append("^" + StartDC + "=" + QBCredential.SubTotalAccountId + "=" + dr.StoreName + "=" + allotmentAmt.ToString("N2", CultureInfo.InvariantCulture).Replace(",", "").Replace("-", ""));
                }

                // A positive tax is credited; a negative one is debited.
                if (!string.IsNullOrWhiteSpace(QBCredential.TaxCollectedAccountId)) // Tax
                {
                    decimal allotmentAmt = Math.Abs(dr.Tax ?? 0M);

                    string StartDC = dr.Tax < 0M ? Debit : Credit;
                    if (ItemInfos.ToString() == "") ItemInfos.Append(StartDC + "=" + QBCredential.TaxCollectedAccountId + "=" + dr.StoreName + "=" + allotmentAmt.ToString("N2", CultureInfo.InvariantCulture).Replace(",", "").Replace("-", ""));
                    else ItemInfos.Append("^" + StartDC + "=" + QBCredential.TaxCollectedAccountId + "=" + dr.StoreName + "=" + allotmentAmt.ToString("N2", CultureInfo.InvariantCulture).Replace(",", "").Replace("-", ""));
                }

                // Debits subtotal plus tax to balance the two credits above. Example: subtotal 100
                // and tax 8 give Credit 100.00, Credit 8.00 and Debit 108.00.
                if (!string.IsNullOrWhiteSpace(QBCredential.MerchandiseSalesAccountId)) // MerchandiseSales
                {
                    decimal merchdandise = (dr.TransactionSubTotal ?? 0M) + (dr.Tax ?? 0M);
                    decimal allotmentAmt = Math.Abs(merchdandise);

                    string StartDC = merchdandise < 0M ? Credit : Debit;
                    if (ItemInfos.ToString() == "") ItemInfos.Append(StartDC + "=" + QBCredential.MerchandiseSalesAccountId + "=" + dr.StoreName + "=" + allotmentAmt.ToString("N2", CultureInfo.InvariantCulture).Replace(",", "").Replace("-", ""));
                    else ItemInfos.Append("^" + StartDC + "=" + QBCredential.MerchandiseSalesAccountId + "=" + dr.StoreName + "=" + allotmentAmt.ToString("N2", CultureInfo.InvariantCulture).Replace(",", "").Replace("-", ""));
                }

                // With both tender accounts mapped, one pair of lines covers all tenders, and the
                // per-tender breakdown below is not used.
                if (!string.IsNullOrWhiteSpace(QBCredential.TendersAccountId) && !string.IsNullOrWhiteSpace(QBCredential.TenderCounterAccountId))// tender totals
                {
                    // Master Debit and Credit
                    decimal allotmentAmt = Math.Abs(dr.TendersCollected);
                    string StartDC = dr.TendersCollected < 0M ? Credit : Debit;
                    if (ItemInfos.ToString() == "") ItemInfos.Append(StartDC + "=" + QBCredential.TendersAccountId + "=" + dr.StoreName + "=" + allotmentAmt.ToString("N2", CultureInfo.InvariantCulture).Replace(",", "").Replace("-", ""));
                    else ItemInfos.Append("^" + StartDC + "=" + QBCredential.TendersAccountId + "=" + dr.StoreName + "=" + allotmentAmt.ToString("N2", CultureInfo.InvariantCulture).Replace(",", "").Replace("-", ""));
                    // The counter line uses the opposite direction with the same amount, so the
                    // pair nets to zero.
                    string CounterStartDC = dr.TendersCollected < 0M ? Debit : Credit;
                    if (ItemInfos.ToString() == "") ItemInfos.Append(CounterStartDC + "=" + QBCredential.TenderCounterAccountId + "=" + dr.StoreName + "=" + allotmentAmt.ToString("N2", CultureInfo.InvariantCulture).Replace(",", "").Replace("-", ""));
                    else ItemInfos.Append("^" + CounterStartDC + "=" + QBCredential.TenderCounterAccountId + "=" + dr.StoreName + "=" + allotmentAmt.ToString("N2", CultureInfo.InvariantCulture).Replace(",", "").Replace("-", ""));
                }
                else if (!string.IsNullOrWhiteSpace(QBCredential.CashCreditAccountId) && !string.IsNullOrWhiteSpace(QBCredential.CashDebitAccountId))// tender totals
                {
                    // Both totals are signed sums. A tender with both account ids counts toward
                    // each total.
                    decimal creditTotal = dr.TendersBreakdown.Where(w => !string.IsNullOrWhiteSpace(w.CreditAccountId)).Sum(s => s.Amount);
                    decimal debitTotal = dr.TendersBreakdown.Where(w => !string.IsNullOrWhiteSpace(w.DebitAccountId)).Sum(s => s.Amount);

                    // The per-tender lines balance only when the credit and debit totals agree, so
                    // a mismatch stops the whole entry.
                    if (creditTotal == debitTotal)
                    {
                        var creditTenders = dr.TendersBreakdown.Where(w => !string.IsNullOrWhiteSpace(w.CreditAccountId)).ToList();
                        foreach (var ten in creditTenders)
                        {
                            decimal allotmentAmt = Math.Abs(ten.Amount);
                            // Zero-amount tenders would add empty lines, so they are left out.
                            if (allotmentAmt > 0M)
                            {
                                // A positive tender is credited to its credit account. Example:
                                // Cash 50 with both ids gives Credit 50.00 here and Debit 50.00
                                // below.
                                string StartDC = ten.Amount < 0 ? Debit : Credit;
                                var description = ten.TenderType + " " + dr.StoreName;

                                if (ItemInfos.ToString() == "") ItemInfos.Append(StartDC + "=" + ten.CreditAccountId + "=" + description + "=" + allotmentAmt.ToString("N2", CultureInfo.InvariantCulture).Replace(",", "").Replace("-", ""));
                                else ItemInfos.Append("^" + StartDC + "=" + ten.CreditAccountId + "=" + description + "=" + allotmentAmt.ToString("N2", CultureInfo.InvariantCulture).Replace(",", "").Replace("-", ""));
                            }
                        }

                        var debitTenders = dr.TendersBreakdown.Where(w => !string.IsNullOrWhiteSpace(w.DebitAccountId)).ToList();
                        foreach (var ten in debitTenders)
                        {
                            decimal allotmentAmt = Math.Abs(ten.Amount);
                            if (allotmentAmt > 0M)
                            {
                                // The direction is reversed from the credit loop: a positive
                                // amount is a Debit.
                                string StartDC = ten.Amount > 0M ? Debit : Credit;
                                var description = ten.TenderType + " " + dr.StoreName;

                                if (ItemInfos.ToString() == "") ItemInfos.Append(StartDC + "=" + ten.DebitAccountId + "=" + description + "=" + allotmentAmt.ToString("N2", CultureInfo.InvariantCulture).Replace(",", "").Replace("-", ""));
                                else ItemInfos.Append("^" + StartDC + "=" + ten.DebitAccountId + "=" + description + "=" + allotmentAmt.ToString("N2", CultureInfo.InvariantCulture).Replace(",", "").Replace("-", ""));
                            }
                        }
                    }
                    else
                    {
                        // Returns with IsMatch false. Lines already appended stay in ItemInfos,
                        // but the caller does not post them.
                        retVal.ErrorMsg = "Tender Credit Total " + creditTotal + " Does Not Match Debit Total " + debitTotal;
                        return retVal;
                    }
                }
                else
                {
                    // With no tender mapping, the entry still counts as matched and is posted
                    // without tender lines.
                    LoggingService.Instance.LogTrace("SyncJournal", "No Valid Tender Mappings Found", GlobalPM.Instance.LoggingLevel);
                }
                retVal.IsMatch = true;
            }
            catch (Exception ex)
            {
                LoggingService.Instance.LogException(ex, GlobalPM.Instance.ExCoreInfo, false, "AccountInfoJournal");
                retVal.LogString += Environment.NewLine + "AccountInfoJournal Exception: " + ex.Message;
                retVal.ErrorMsg = "AccountInfoJournal Exception: " + ex.Message;
            }
            return retVal;
        }

        /// <summary>
        /// Moves the last-sync watermark forward only. A null time is ignored, and an unset stored
        /// time counts as DateTime.MinValue, so the first date always wins.
        /// </summary>
        private void UpdateLastSyncInvoiceTime(DateTime? newTime)
        {
            if (!newTime.HasValue) { return; }
            else if ((QBCredential.LastSyncInvoiceTime ?? DateTime.MinValue) < newTime) { QBCredential.LastSyncInvoiceTime = newTime; }
        }
    }
}
