/*
 * Pushes received-goods documents to QuickBooks Online as bills or vendor credits, then re-sends
 * documents whose invoice number changed since the last run. SyncBillStart finds the start time
 * and runs two passes over the receiving view. The first pass sends each record to SyncBill or
 * SyncBillCredit depending on the sign of TotalCost. The second pass sends changed records to the
 * matching update method. The per-record methods share this class's retData, ItemInfo, CustomerID,
 * TxnID and SyncToken fields, so records must be handled one at a time. SyncBill_Update,
 * SyncBillCredit_Update and QBCredential are handled outside this file.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Data;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using IdeaBlade.Persistence;
using QBCls;
using RT2_5.Models;
using RT2_5.Models.Unmapped;
using RT2_5.Models.Interfaces;
using RT2_5.Models.RpcClasses;
using RT2_5.Models.Unmapped.QbXml;
using EntityServices.DTO;
using EntityServices.ViewModels;
using EntityServices.Services;
using EntityServices.Utilities;

namespace RT_QBOnlineLink
{
    public sealed partial class GlobalQB
    {
        /// <summary>
        /// Runs both passes only when QBCredential.SyncFromAppReceive is set. Progress is gathered
        /// in one string and written as a single trace under "SyncReceiving" at the end, even when
        /// the flag is off and the string is still empty.
        /// </summary>
        public void SyncBillStart()
        {
            string strLog = string.Empty;
            if (QBCredential.SyncFromAppReceive)
            {
                try
                {
                    // Shared by every SyncBill and SyncBillCredit call in this run, so each entity
                    // added stays in the list and goes into every later save call.
                    EntityList<Entity> SaveEntities = new EntityList<Entity>();
                    DateTime checkDate = new DateTime(2021, 11, 1);
                    // Uses LastSyncBillTime when it is set. Otherwise it uses the later of the
                    // credential's CreateDate and the fixed floor in checkDate. For example, with
                    // no last sync time and a CreateDate before checkDate, the run starts at
                    // checkDate.
                    DateTime start = QBCredential.LastSyncBillTime == null ? QBCredential.CreateDate > checkDate ? QBCredential.CreateDate : checkDate : (DateTime)QBCredential.LastSyncBillTime;

                    bool IsSyncTime = true;

                    if (IsSyncTime)
                    {
                        // Adding Records From ReceivingDocument
                        List<viewQuickBooksReceivingViewModel> unsyncRecord = new List<viewQuickBooksReceivingViewModel>();
                        // The first pass selects receiving records by their date range starting at
                        // start. Records already synced are filtered out later, in the per-record
                        // sync history check, not by this query.
                        using (viewQuickBooksReceivingService svc = new viewQuickBooksReceivingService())
                        {
                            viewQuickBooksReceivingSearchDTO searchDTO = new viewQuickBooksReceivingSearchDTO(QBCredential.CompanyCode);
                            searchDTO.DateRangeStart = start;
                            EntityList<viewQuickBooksReceiving> eList = svc.SearchBy(GlobalPM.Instance.PersistenceManager, searchDTO, LoggingService.Instance, GlobalPM.Instance.GetQueryStrategy(), GlobalPM.Instance.LoggingLevel);
                            foreach (viewQuickBooksReceiving dr in eList)
                            {
                                unsyncRecord.Add(new viewQuickBooksReceivingViewModel(dr));
                            }
                        }

                        // Syncing - Create New Bills For Doesn't Exist In Sync History
                        int count = 0;
                        strLog += $"{Environment.NewLine}QB Bill Sync - Retrieved {unsyncRecord.Count} Bills to sync";
                        LoggingService.Instance.LogTrace("SyncBills", $"Bill Sync - Retrieved {unsyncRecord.Count} Bills to sync", GlobalPM.Instance.LoggingLevel);
                        // Vendors are loaded only when there is work to do, before any CheckVendor
                        // call in the loop.
                        if (unsyncRecord.Count > 0)
                        {
                            strLog += GetVendors();
                            int cExisting = 0, cSuccess = 0, cSyncFail = 0, cVendFail = 0, cItemFail = 0;
                            foreach (viewQuickBooksReceivingViewModel dr in unsyncRecord)
                            {
                                // Records with a positive TotalCost become bills. Records with
                                // zero, negative or null TotalCost go to the vendor-credit path.
                                if (dr.TotalCost > 0)
                                    SyncBill(ref strLog, SaveEntities, ref count, ref cExisting, ref cSuccess, ref cSyncFail, ref cVendFail, ref cItemFail, dr);
                                else
                                    SyncBillCredit(ref strLog, SaveEntities, ref count, ref cExisting, ref cSuccess, ref cSyncFail, ref cVendFail, ref cItemFail, dr);
                            }
                            // The credential is saved apart from the per-record entity list, and
                            // only when its row state is Modified.
                            if (QBCredential.RowState == DataRowState.Modified)
                            {
                                GlobalPM.Instance.PersistenceManager.SaveChanges(new EntityList<Entity>() { QBCredential });
                            }
                            strLog += Environment.NewLine + "QB Bill Sync Complete.";
                            strLog += $"{Environment.NewLine}QB Bill Sync - Count Already Synced: {cExisting}";
                            strLog += $"{Environment.NewLine}QB Bill Sync - Count Sync Success: {cSuccess}";
                            strLog += $"{Environment.NewLine}QB Bill Sync - Count Sync Failed: {cSyncFail}";
                            strLog += $"{Environment.NewLine}QB Bill Sync - Count Vendor Match Failed: {cVendFail}";
                            strLog += $"{Environment.NewLine}QB Bill Sync - Count Item Match Failed: {cItemFail}";
                        }

                        //Update Bill base on InvoiceNumModifyDate for each bill in QuickbookOnline               
                        List<viewQuickBooksReceivingViewModel> unupdateRecord = new List<viewQuickBooksReceivingViewModel>();
                        // The second pass selects by InvoiceNumModifyDate from the same start
                        // time, so a record can appear in both passes.
                        using (viewQuickBooksReceivingService svc = new viewQuickBooksReceivingService())
                        {
                            viewQuickBooksReceivingSearchDTO searchDTO = new viewQuickBooksReceivingSearchDTO(QBCredential.CompanyCode);
                            searchDTO.InvoiceNumModifyDate_Start = start;
                            EntityList<viewQuickBooksReceiving> eList = svc.SearchBy(GlobalPM.Instance.PersistenceManager, searchDTO, LoggingService.Instance, GlobalPM.Instance.GetQueryStrategy(), GlobalPM.Instance.LoggingLevel);
                            foreach (viewQuickBooksReceiving dr in eList)
                            {
                                unupdateRecord.Add(new viewQuickBooksReceivingViewModel(dr));
                            }
                        }

                        count = 0;
                        strLog += $"{Environment.NewLine}QB Bill Update - Retrieved {unupdateRecord.Count} Bills to update";
                        if (unupdateRecord.Count > 0)
                        {
                            foreach (viewQuickBooksReceivingViewModel dr in unupdateRecord)
                            {
                                // Uses the same sign split as the first pass, so a record is
                                // updated through the same document kind it was created as.
                                if (dr.TotalCost > 0)
                                {
                                    SyncBill_Update(dr);
                                }
                                else
                                {
                                    SyncBillCredit_Update(dr);
                                }
                            }
                            if (QBCredential.RowState == DataRowState.Modified)
                            {
                                GlobalPM.Instance.PersistenceManager.SaveChanges(new EntityList<Entity>() { QBCredential });
                            }
                            strLog += Environment.NewLine + "QB Bill Update Complete.";
                        }
                    }
                    else
                    {
                        strLog += Environment.NewLine + "QB Bill Sync - Time frame does not allow sync to run.";
                    }
                }
                catch (Exception ex)
                {
                    LoggingService.Instance.LogException(ex, GlobalPM.Instance.ExCoreInfo);
                    strLog += Environment.NewLine + $"QB Bill Sync - SyncBill Exception: {ex.Message}";
                }
            }
            LoggingService.Instance.LogTrace("SyncReceiving", strLog, GlobalPM.Instance.LoggingLevel);
        }
        /// <summary>
        /// Creates one bill for a receiving record unless sync history already has a "Bill" entry
        /// for its Id. The counters passed by ref are totals the caller reports after the loop.
        /// Each failure, whether vendor, item or the create call, writes an error log through
        /// QB_SyncRPC and bumps its own counter. Nothing is thrown for these failures.
        /// </summary>
        private void SyncBill(ref string logString, EntityList<Entity> eList, ref int count, ref int cExisting, ref int cSuccess, ref int cSyncFail, ref int cVendFail, ref int cItemFail, viewQuickBooksReceivingViewModel dr)
        {
            string strLog = $"Sync Bill";
            count++;
            string Type = "Bill";
            string pkID = dr.Id.ToString();
            // The history lookup matches on company, Type and PkId. A null or empty result means
            // the record has not been synced.
            bool alreadySynced = false;
            //Check whether the record exist in sync history
            using (QB_SyncHistoryService syncHistService = new QB_SyncHistoryService())
            {
                QB_SyncHistorySearchDTO searchDTO = new QB_SyncHistorySearchDTO(QBCredential.CompanyCode);
                searchDTO.Type = Type;
                searchDTO.PkId = pkID;
                EntityList<QB_SyncHistory> syncHistEList = syncHistService.SearchBy(GlobalPM.Instance.PersistenceManager, searchDTO, LoggingService.Instance, GlobalPM.Instance.GetQueryStrategy(), GlobalPM.Instance.LoggingLevel);
                if (syncHistEList != null && syncHistEList.Any())
                {
                    strLog += $"{Environment.NewLine}Bill Sync - Bill {dr.ReceivingNum} Already Synced";
                    cExisting++;
                    alreadySynced = true;
                }
            }
            if (!alreadySynced)
            {
                // retData and ItemInfo are instance fields reused for every record, so they are
                // cleared here to drop the previous record's values.
                retData.Clear();
                ItemInfo.Clear();
                // The vendor name is upper-cased and trimmed before matching, and a null Vendor
                // becomes an empty string. The value CheckVendor leaves in CustomerID is the
                // vendor reference sent later.
                QbCheckResult checkVendor = CheckVendor(dr.Vendor?.ToUpper()?.Trim() ?? string.Empty, ref CustomerID);
                logString += checkVendor.LogString;
                // On a vendor mismatch the item check and the create call are skipped for this
                // record.
                if (!checkVendor.IsMatch)
                {
                    QBErrorInfo errorInfo = new QBErrorInfo("Vendor Error: " + checkVendor.ErrorMsg)
                    {
                        CompanyCode = GlobalPM.Instance.CompanyCode,
                        PkId = dr.Id.ToString(),
                        Operation = "Bill",
                        Date = DateTime.Now,
                        StoreName = dr.StoreName,
                        DocNumber = dr.ReceivingNum,
                        VendorName = dr.Vendor
                    };
                    QB_SyncRPC.AddErrorLog_RPC(GlobalPM.Instance.PersistenceManager, errorInfo);
                    strLog += $"{Environment.NewLine}Bill Sync - Bill {dr.ReceivingNum} Vendor Error: {checkVendor.ErrorMsg}";
                    cVendFail++;
                }
                else
                {
                    // Fills ItemInfo with the line data for this record, using the credential's
                    // ReceivingItemId. Its text form becomes the ItemsInfo entry.
                    QbCheckResult checkItem = ItemBillInfo(dr, ref ItemInfo, QBCredential.ReceivingItemId);
                    logString += checkItem.LogString;
                    if (!checkItem.IsMatch)
                    {
                        QBErrorInfo errorInfo = new QBErrorInfo("Item Error: " + checkItem.ErrorMsg)
                        {
                            CompanyCode = GlobalPM.Instance.CompanyCode,
                            PkId = dr.Id.ToString(),
                            Operation = "Bill",
                            Date = DateTime.Now,
                            StoreName = dr.StoreName,
                            DocNumber = dr.ReceivingNum,
                            VendorName = dr.Vendor
                        };
                        QB_SyncRPC.AddErrorLog_RPC(GlobalPM.Instance.PersistenceManager, errorInfo);
                        strLog += $"{Environment.NewLine}Bill Sync - Bill {dr.ReceivingNum} Item Error: {checkItem.ErrorMsg}";
                        cItemFail++;
                    }
                    else
                    {
                        retData.Add("VendorRefID", CustomerID);
                        retData.Add("ItemsInfo", ItemInfo.ToString());
                        // The reference number is InvoiceNum only when InvoiceNum is not blank and
                        // the credential's BillSyncInvoiceNumAsRefNum is on. Otherwise it is
                        // ReceivingNum. For example, a blank InvoiceNum always gives ReceivingNum.
                        var docNum = !string.IsNullOrWhiteSpace(dr.InvoiceNum) && QBCredential.BillSyncInvoiceNumAsRefNum ? dr.InvoiceNum : dr.ReceivingNum;
                        retData.Add("DocNumber", StringTools.RemoveSpecialCharacters(docNum, "REFNUMBER"));
                        // The memo prefers a non-blank InvoiceNum whatever the credential flag
                        // says.
                        var memo = !string.IsNullOrWhiteSpace(dr.InvoiceNum) ? dr.InvoiceNum : dr.ReceivingNum;
                        retData.Add("Memo", StringTools.RemoveSpecialCharacters(memo, "Memo"));
                        // TxnDate is omitted when there is no receive time.
                        if (dr.ReceiveDateTime.HasValue) retData.Add("TxnDate", StringTools.ConvertDate_QBFormat(dr.ReceiveDateTime.Value.ToString()));
                        // TxnID and SyncToken are filled by ref from the create call. They are
                        // read only when the result is the literal "Done".
                        string syncRes = QBBill.Create_Bill(retData, ref TxnID, ref SyncToken, QBCredentialVM);
                        // Success needs both the "Done" result and a non-empty TxnID. Anything
                        // else is handled as a sync error, with the returned text as its message.
                        if (syncRes == "Done" && TxnID != "")
                        {
                            QB_SyncHistory syncDr = QB_SyncHistory.Create(GlobalPM.Instance.PersistenceManager, QBCredential.CompanyCode, LoggingService.Instance, GlobalPM.Instance.LoggingLevel);
                            syncDr.PkId = dr.Id.ToString();
                            syncDr.TxnID = TxnID;
                            syncDr.SyncToken = Convert.ToInt32(SyncToken);
                            syncDr.Type = "Bill";
                            syncDr.SyncAmount = dr.TotalCost.GetValueOrDefault();
                            syncDr.StoreName = dr.StoreName;
                            syncDr.CustomerName = string.Empty;
                            syncDr.VendorName = dr.Vendor;
                            syncDr.DocNumber = dr.ReceivingNum;
                            // The history stores the receive time and the ReceivingNum, even when
                            // the bill was sent with InvoiceNum as its reference number.
                            syncDr.SyncDate = dr.ReceiveDateTime;
                            eList.Add(syncDr);

                            // Called only after a successful create, with the receive time of this
                            // record.
                            UpdateLastSyncBillTime(dr.ReceiveDateTime);

                            strLog += $"{Environment.NewLine}Bill Sync - Bill {dr.ReceivingNum} Sync Success";
                            cSuccess++;
                        }
                        else
                        {
                            QBErrorInfo errorInfo = new QBErrorInfo("Sync Error: " + syncRes)
                            {
                                CompanyCode = GlobalPM.Instance.CompanyCode,
                                PkId = dr.Id.ToString(),
                                Operation = "Bill",
                                Date = DateTime.Now,
                                StoreName = dr.StoreName,
                                DocNumber = dr.ReceivingNum,
                                VendorName = dr.Vendor
                            };
                            QB_SyncRPC.AddErrorLog_RPC(GlobalPM.Instance.PersistenceManager, errorInfo);
                            strLog += $"{Environment.NewLine}Bill Sync - Bill {dr.ReceivingNum} Sync Error: {syncRes}";
                            cSyncFail++;
                        }
                    }
                }
            }
            // The check results' own log text was added to logString first, so it appears before
            // this record's summary lines.
            logString += Environment.NewLine + strLog;

            // The shared list is saved after every record, so a success is persisted even if a
            // later record throws.
            if (eList.Count > 0)
            {
                GlobalPM.Instance.PersistenceManager.SaveChanges(eList);
            }
        }

        /// <summary>
        /// Builds the same payload as SyncBill but sends it as a vendor credit. Its outcomes are
        /// written to the trace log directly instead of the summary string, apart from the check
        /// results' log text.
        /// </summary>
        private void SyncBillCredit(ref string logString, EntityList<Entity> eList, ref int count, ref int cExisting, ref int cSuccess, ref int cSyncFail, ref int cVendFail, ref int cItemFail, viewQuickBooksReceivingViewModel dr)
        {
            count++;
            bool alreadySynced = false;

            using (QB_SyncHistoryService svc = new QB_SyncHistoryService())
            {
                QB_SyncHistorySearchDTO searchDTO = new QB_SyncHistorySearchDTO(QBCredential.CompanyCode);
                // Credits are checked and recorded under Type "Bill" too, so a receiving Id synced
                // by either path counts as already synced in both.
                searchDTO.Type = "Bill";
                searchDTO.PkId = dr.Id.ToString();
                EntityList<QB_SyncHistory> syncHistEList = svc.SearchBy(GlobalPM.Instance.PersistenceManager, searchDTO, LoggingService.Instance, GlobalPM.Instance.GetQueryStrategy(), GlobalPM.Instance.LoggingLevel);
                if (syncHistEList != null && syncHistEList.Any())
                {
                    cExisting++;
                    alreadySynced = true;
                }
            }
            if (!alreadySynced)
            {
                retData.Clear();
                ItemInfo.Clear();
                QbCheckResult checkVendor = CheckVendor(dr.Vendor?.ToUpper()?.Trim() ?? string.Empty, ref CustomerID);
                logString += checkVendor.LogString;
                if (!checkVendor.IsMatch)
                {
                    QBErrorInfo errorInfo = new QBErrorInfo("Vendor Error: " + checkVendor.ErrorMsg)
                    {
                        CompanyCode = GlobalPM.Instance.CompanyCode,
                        PkId = dr.Id.ToString(),
                        Operation = "Bill",
                        Date = DateTime.Now,
                        StoreName = dr.StoreName,
                        DocNumber = dr.ReceivingNum,
                        VendorName = dr.Vendor
                    };
                    QB_SyncRPC.AddErrorLog_RPC(GlobalPM.Instance.PersistenceManager, errorInfo);
                    // A vendor mismatch here also adds a QB_ErrorLog entity to the shared list,
                    // which the save at the end of the method persists. Its message starts with
                    // "Customer Error:".
                    QB_ErrorLog errDr = QB_ErrorLog.Create(GlobalPM.Instance.PersistenceManager, QBCredential.CompanyCode, LoggingService.Instance, GlobalPM.Instance.LoggingLevel);
                    errDr.PkId = dr.Id.ToString();
                    errDr.Operation = "Bill";
                    errDr.SetError("Customer Error: " + checkVendor.ErrorMsg);
                    errDr.Date = DateTime.Now;
                    errDr.StoreName = dr.StoreName;
                    errDr.CustomerName = string.Empty;
                    errDr.VendorName = dr.Vendor;
                    errDr.DocNumber = dr.ReceivingNum;
                    eList.Add(errDr);
                    LoggingService.Instance.LogTrace("SyncBill", $"BillCredit Sync - Bill {dr.ReceivingNum} Vendor Error: {checkVendor.ErrorMsg}", GlobalPM.Instance.LoggingLevel);
                    cVendFail++;
                }
                else
                {
                    QbCheckResult checkItem = ItemBillInfo(dr, ref ItemInfo, QBCredential.ReceivingItemId);
                    logString += checkItem.LogString;
                    if (!checkItem.IsMatch)
                    {
                        QBErrorInfo errorInfo = new QBErrorInfo("Item Error: " + checkItem.ErrorMsg)
                        {
                            CompanyCode = GlobalPM.Instance.CompanyCode,
                            PkId = dr.Id.ToString(),
                            Operation = "Bill",
                            Date = DateTime.Now,
                            StoreName = dr.StoreName,
                            DocNumber = dr.ReceivingNum,
                            VendorName = dr.Vendor
                        };
                        QB_SyncRPC.AddErrorLog_RPC(GlobalPM.Instance.PersistenceManager, errorInfo);
                        LoggingService.Instance.LogTrace("SyncBill", $"BillCredit Sync - Bill {dr.ReceivingNum} Item Error: {checkItem.ErrorMsg}", GlobalPM.Instance.LoggingLevel);
                        cItemFail++;
                    }
                    else
                    {
                        retData.Add("VendorRefID", CustomerID);
                        retData.Add("ItemsInfo", ItemInfo.ToString());
                        // DocNumber is always ReceivingNum here, with no InvoiceNum option as in
                        // SyncBill.
                        retData.Add("DocNumber", StringTools.RemoveSpecialCharacters(dr.ReceivingNum.ToString(), "REFNUMBER"));
                        var memo = !string.IsNullOrWhiteSpace(dr.InvoiceNum) ? dr.InvoiceNum : dr.ReceivingNum;
                        retData.Add("Memo", StringTools.RemoveSpecialCharacters(memo, "Memo"));
                        if (dr.ReceiveDateTime.HasValue) retData.Add("TxnDate", StringTools.ConvertDate_QBFormat(dr.ReceiveDateTime.Value.ToString()));
                        // Uses the same ref fields as the bill path, with the same "Done" and
                        // non-empty TxnID test for success.
                        string syncRes = QBVendorCredit.Create_VendorCredit(retData, ref TxnID, ref SyncToken, QBCredentialVM);
                        if (syncRes == "Done" && TxnID != "")
                        {
                            QB_SyncHistory syncDr = QB_SyncHistory.Create(GlobalPM.Instance.PersistenceManager, QBCredential.CompanyCode, LoggingService.Instance, GlobalPM.Instance.LoggingLevel);
                            syncDr.PkId = dr.Id.ToString();
                            syncDr.TxnID = TxnID;
                            syncDr.SyncToken = Convert.ToInt32(SyncToken);
                            syncDr.Type = "Bill";
                            syncDr.SyncAmount = dr.TotalCost.GetValueOrDefault();
                            syncDr.StoreName = dr.StoreName;
                            syncDr.CustomerName = string.Empty;
                            syncDr.VendorName = dr.Vendor;
                            syncDr.DocNumber = dr.ReceivingNum;
                            syncDr.SyncDate = dr.ReceiveDateTime;
                            eList.Add(syncDr);

                            // A successful credit updates the last-sync time the same way a bill
                            // does.
                            UpdateLastSyncBillTime(dr.ReceiveDateTime);

                            cSuccess++;
                        }
                        else
                        {
                            QBErrorInfo errorInfo = new QBErrorInfo("Sync Error: " + syncRes)
                            {
                                CompanyCode = GlobalPM.Instance.CompanyCode,
                                PkId = dr.Id.ToString(),
                                Operation = "Bill",
                                Date = DateTime.Now,
                                StoreName = dr.StoreName,
                                DocNumber = dr.ReceivingNum,
                                VendorName = dr.Vendor
                            };
                            QB_SyncRPC.AddErrorLog_RPC(GlobalPM.Instance.PersistenceManager, errorInfo);
                            LoggingService.Instance.LogTrace("SyncBill", $"BillCredit Sync - Bill {dr.ReceivingNum} Sync Error: {syncRes}", GlobalPM.Instance.LoggingLevel);
                            cSyncFail++;
                        }
                    }
                }
            }
            // Saves the whole shared list, including entities added for earlier records in this
            // run.
            if (eList.Count > 0)
            {
                GlobalPM.Instance.PersistenceManager.SaveChanges(eList);
            }
        }
    }
}
