/*
 * Pushes edits of a receiving record to the accounting service as a bill or vendor-credit change,
 * and resolves vendor names to remote ids. Both update methods load the receiving view row by id
 * and the sync-history row whose PkId matches it. They query the remote transaction by the stored
 * TxnID to get its id, sync token, vendor ref and line id, then build a NameValueCollection of
 * fields and send a modify call. When the reply is "Done", a new sync-history row holding the
 * returned TxnID is saved; other outcomes are logged, and exceptions are logged and swallowed.
 * CheckVendor looks in the local vendor master, then the cached _qbVendors list, and finally
 * creates the vendor remotely, storing a local master row when an id is found.
 */
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Globalization;
using System.Linq;
using EntityServices.DTO;
using EntityServices.Services;
using EntityServices.Utilities;
using EntityServices.ViewModels;
using IdeaBlade.Persistence;
using IdeaBlade.Persistence.Rdb;
using Newtonsoft.Json;
using RT2_5.Models;
using RT2_5.Models.Utilities;
using QBCls;
using RT2_5.Models.RpcClasses;
using RT2_5.Models.Unmapped.QbXml;
using EntityState = IdeaBlade.Persistence.EntityState;
using QB_VendorMaster = RT2_5.Models.QB_VendorMaster;

namespace RT_QBOnlineLink
{
    public sealed partial class GlobalQB
    {
        /// <summary>
        /// Resyncs an existing bill after its receiving record changed; it only works when a
        /// sync-history row already exists, since that row supplies the remote TxnID to modify.
        /// </summary>
        private void SyncBill_Update(viewQuickBooksReceivingViewModel dr)
        {
            // Collects a step-by-step result text that is written to the trace log once the
            // outcome is known.
            string MsgStr = "Sync Bill Update";

            // Found Sync Item
            QB_SyncHistoryViewModel syncItem = null;
            // Only the success path queues an entity here; everything queued is saved in one call
            // at the end of the try block.
            EntityList<Entity> entsToSave = new EntityList<Entity>();

            try
            {
                viewQuickBooksReceiving match = null;
                using (var myService = new viewQuickBooksReceivingService())
                {
                    RdbQuery qryMatched = new RdbQuery(typeof(viewQuickBooksReceiving));
                    qryMatched.AddClause(viewQuickBooksReceivingDataRow.IdEntityColumn, EntityQueryOp.EQ, dr.Id);
                    // Reloads the row from the database instead of trusting the passed view model;
                    // the null-conditional leaves match null when the service returns no list.
                    match = myService.ToEntityList(GlobalPM.Instance.PersistenceManager, LoggingService.Instance, qryMatched, GlobalPM.Instance.GetQueryStrategy(), GlobalPM.Instance.LoggingLevel)?.FirstOrDefault();
                }

                using (var mySyncService = new QB_SyncHistoryService())
                {
                    RdbQuery syncQry = new RdbQuery(typeof(QB_SyncHistory));
                    // PkId is a string column, so the numeric id is converted with ToString before
                    // comparing.
                    syncQry.AddClause(QB_SyncHistoryDataRow.PkIdEntityColumn, EntityQueryOp.EQ, dr.Id.ToString());
                    // Each successful update adds another history row with the same PkId, so
                    // several can exist; the last one the query returns is used.
                    QB_SyncHistory foundSync = mySyncService.ToEntityList(GlobalPM.Instance.PersistenceManager, LoggingService.Instance, syncQry, GlobalPM.Instance.GetQueryStrategy(), GlobalPM.Instance.LoggingLevel)?.LastOrDefault();
                    if (foundSync != null && !foundSync.IsNullEntity)
                    {
                        syncItem = new QB_SyncHistoryViewModel(foundSync);
                    }
                }

                // Both the database row and a history row are required: the row supplies the saved
                // values, and the history row supplies the TxnID to look up remotely.
                if (match != null && !match.IsNullEntity && syncItem != null)
                {
                    string billId = string.Empty;
                    string billSyncToken = string.Empty;
                    string vendRefID = string.Empty;
                    string txnLineID = string.Empty;
                    string newTxnID = string.Empty;
                    string txnLineIDFound = string.Empty;

                    // The ref arguments are filled from the remote bill; any value other than
                    // "Done" means they cannot be relied on, and the modify step is skipped.
                    string query_result = QBBill.Query_Bill(syncItem.TxnID, ref billId, ref billSyncToken, ref vendRefID, ref txnLineID, QBCredentialVM);
                    string mod_result = string.Empty;

                    if (query_result.Equals("Done"))
                    {
                        // The remote id always goes first; the other keys are added only when they
                        // have values or the settings allow them.
                        NameValueCollection values = new NameValueCollection { { "ID", billId } };
                        LoggingService.Instance.LogTrace("SyncToken: " + billSyncToken, GlobalPM.Instance.LoggingLevel);
                        // A blank sync token is left out entirely rather than sent as an empty
                        // value.
                        if (!string.IsNullOrWhiteSpace(billSyncToken))
                        {
                            values.Add("SyncToken", billSyncToken);
                        }

                        values.Add("VendorRefID", vendRefID); //Required
                        // The invoice number replaces the document number only when one exists and
                        // the credential setting asks for it; otherwise no DocNumber key is sent.
                        if (!string.IsNullOrWhiteSpace(dr.InvoiceNum) && QBCredentialVM.BillSyncInvoiceNumAsRefNum)
                        {
                            values.Add("DocNumber", StringTools.RemoveSpecialCharacters(dr.InvoiceNum, "REFNUMBER"));
                        }

                        // The memo falls back to the receiving number, so an invoice number of
                        // only spaces gives a memo built from ReceivingNum.
                        string InvoiceNum = !string.IsNullOrWhiteSpace(dr.InvoiceNum) ? dr.InvoiceNum : dr.ReceivingNum;
                        values.Add("Memo", StringTools.RemoveSpecialCharacters(InvoiceNum, "Memo"));

                        // Line cost is sent only when the remote bill returned a line id. A null
                        // TotalCost becomes "0", and the invariant culture keeps a '.' separator,
                        // so 1234.5 becomes "1234.5" on any locale.
                        if (!string.IsNullOrWhiteSpace(txnLineID))
                        {
                            values.Add("TxnLineID", txnLineID);
                            values.Add("LineCost", dr.TotalCost.GetValueOrDefault().ToString(CultureInfo.InvariantCulture));
                        }

                        // On success the new transaction id comes back through newTxnID, and that
                        // value is stored in the new history row.
                        mod_result = QBBill.Modify_Bill(values, ref newTxnID, ref txnLineIDFound, QBCredentialVM);

                        if (mod_result.Equals("Done")) //Update sync item to reflect new values
                        {
                            // A fresh history row is added instead of editing the old one; the
                            // token is cleared, and the amount and names come from the database
                            // row, not from dr.
                            QB_SyncHistory newSyncItem = QB_SyncHistory.Create(GlobalPM.Instance.PersistenceManager, QBCredential.CompanyCode, LoggingService.Instance, GlobalPM.Instance.LoggingLevel);
                            newSyncItem.PkId = match.Id.ToString();
                            newSyncItem.TxnID = newTxnID;
                            newSyncItem.SyncToken = null;
                            newSyncItem.Type = "Bill Update";
                            newSyncItem.SyncAmount = match.TotalCost.GetValueOrDefault();
                            newSyncItem.StoreName = match.StoreName;
                            newSyncItem.CustomerName = "";
                            newSyncItem.VendorName = match.Vendor;
                            newSyncItem.DocNumber = match.ReceivingNum;
                            newSyncItem.SyncDate = match.ReceiveDateTime;
                            entsToSave.Add(newSyncItem);

                            MsgStr += Environment.NewLine + "Update Bill '" + dr.ReceivingNum + "' Successfull";
                        }
                        else
                        {
                            // A failure goes to the error log through the RPC call, so it does not
                            // depend on the final SaveChanges.
                            QBErrorInfo error = new QBErrorInfo("Sync Error: " + mod_result)
                            {
                                CompanyCode = GlobalPM.Instance.CompanyCode,
                                PkId = dr.Id.ToString(),
                                Operation = "Bill Update",
                                Date = DateTime.Now,
                                StoreName = dr.StoreName,
                                DocNumber = dr.ReceivingNum,
                                VendorName = dr.Vendor,
                            };

                            QB_SyncRPC.AddErrorLog_RPC(GlobalPM.Instance.PersistenceManager, error);

                            MsgStr += Environment.NewLine + "Update Bill '" + dr.ReceivingNum + "' Failed. Error: " + mod_result;
                        }
                    }
                    else
                    {
                        MsgStr += Environment.NewLine + "Update Bill '" + dr.ReceivingNum + "' Failed. No Query Result";
                    }

                    // Only this branch writes the collected MsgStr; the no-history branch logs a
                    // fixed message instead.
                    LoggingService.Instance.LogTrace("SyncBill", MsgStr, GlobalPM.Instance.LoggingLevel);
                }
                else
                {
                    MsgStr += Environment.NewLine + "Update Bill '" + dr.ReceivingNum + "' Failed. No SyncItem To Resync";
                    LoggingService.Instance.LogTrace("Bill Modify Sync", "No SyncItem To Resync", GlobalPM.Instance.LoggingLevel);
                }

                if (entsToSave.Count > 0)
                {
                    // Nothing is written when the modify failed or was skipped, because only the
                    // success path adds to entsToSave.
                    GlobalPM.Instance.PersistenceManager.SaveChanges(entsToSave);
                }
            }
            catch (Exception ex)
            {
                // Exceptions are logged and swallowed, so the caller gets no signal that the
                // resync failed.
                LoggingService.Instance.LogException(ex, GlobalPM.Instance.ExCoreInfo);
            }
        }

        /// <summary>
        /// Does the same resync as SyncBill_Update for a vendor credit, with three differences:
        /// DocNumber is always sent, the line cost is made positive, and failures are saved as
        /// QB_ErrorLog entities.
        /// </summary>
        private void SyncBillCredit_Update(viewQuickBooksReceivingViewModel dr)
        {
            // Found Sync Item
            QB_SyncHistoryViewModel syncItem = null;
            EntityList<Entity> entsToSave = new EntityList<Entity>();

            try
            {
                viewQuickBooksReceiving match = null;
                using (var myService = new viewQuickBooksReceivingService())
                {
                    RdbQuery qryMatched = new RdbQuery(typeof(viewQuickBooksReceiving));
                    qryMatched.AddClause(viewQuickBooksReceivingDataRow.IdEntityColumn, EntityQueryOp.EQ, dr.Id);
                    match = myService.ToEntityList(GlobalPM.Instance.PersistenceManager, LoggingService.Instance, qryMatched, GlobalPM.Instance.GetQueryStrategy(), GlobalPM.Instance.LoggingLevel)?.FirstOrDefault();
                }

                using (var mySyncService = new QB_SyncHistoryService())
                {
                    RdbQuery syncQry = new RdbQuery(typeof(QB_SyncHistory));
                    syncQry.AddClause(QB_SyncHistoryDataRow.PkIdEntityColumn, EntityQueryOp.EQ, dr.Id.ToString());
                    QB_SyncHistory foundSync = mySyncService.ToEntityList(GlobalPM.Instance.PersistenceManager, LoggingService.Instance, syncQry, GlobalPM.Instance.GetQueryStrategy(), GlobalPM.Instance.LoggingLevel)?.LastOrDefault();
                    if (foundSync != null && !foundSync.IsNullEntity)
                    {
                        syncItem = new QB_SyncHistoryViewModel(foundSync);
                    }
                }

                if (match != null && !match.IsNullEntity && syncItem != null)
                {
                    string billId = string.Empty;
                    string billSyncToken = string.Empty;
                    string vendRefID = string.Empty;
                    string txnLineID = string.Empty;
                    string newTxnID = string.Empty;
                    string txnLineIDFound = string.Empty;

                    // Looks up the remote vendor credit by the stored TxnID; the ref values are
                    // filled the same way as for a bill.
                    string query_result = QBVendorCredit.Query_VendorCredit(syncItem.TxnID, ref billId, ref billSyncToken, ref vendRefID, ref txnLineID, QBCredentialVM);
                    string mod_result = string.Empty;

                    if (query_result.Equals("Done"))
                    {
                        NameValueCollection values = new NameValueCollection { { "ID", billId } };
                        LoggingService.Instance.LogTrace("SyncToken: " + billSyncToken, GlobalPM.Instance.LoggingLevel);
                        if (!string.IsNullOrWhiteSpace(billSyncToken))
                        {
                            values.Add("SyncToken", billSyncToken);
                        }

                        values.Add("VendorRefID", vendRefID); //Required
                        // The document number is the invoice number when present and enabled by
                        // QBCredential; otherwise it is the receiving number, so a DocNumber value
                        // is always sent.
                        string refNum = (!string.IsNullOrWhiteSpace(dr.InvoiceNum) && QBCredential.BillSyncInvoiceNumAsRefNum) ? dr.InvoiceNum : dr.ReceivingNum;
                        values.Add("DocNumber", StringTools.RemoveSpecialCharacters(refNum, "REFNUMBER"));

                        string memo = !string.IsNullOrWhiteSpace(dr.InvoiceNum) ? dr.InvoiceNum : dr.ReceivingNum;
                        values.Add("Memo", StringTools.RemoveSpecialCharacters(memo, "Memo"));

                        if (!string.IsNullOrWhiteSpace(txnLineID))
                        {
                            values.Add("TxnLineID", txnLineID);
                            decimal cost = dr.TotalCost.GetValueOrDefault();
                            // The line cost is sent as an absolute value, so a total of -75.25 is
                            // sent as "75.25".
                            if (cost < 0) { cost = 0 - cost; }
                            values.Add("LineCost", cost.ToString(CultureInfo.InvariantCulture));
                        }

                        mod_result = QBVendorCredit.Modify_VendorCredit(values, ref newTxnID, ref txnLineIDFound, QBCredentialVM);

                        if (mod_result.Equals("Done")) //Update sync item to reflect new values
                        {
                            QB_SyncHistory newSyncItem = QB_SyncHistory.Create(GlobalPM.Instance.PersistenceManager, QBCredential.CompanyCode, LoggingService.Instance, GlobalPM.Instance.LoggingLevel);
                            newSyncItem.PkId = match.Id.ToString();
                            newSyncItem.TxnID = newTxnID;
                            newSyncItem.SyncToken = null;
                            newSyncItem.Type = "Bill Update";
                            // The history row keeps TotalCost with its original sign, unlike the
                            // LineCost sent remotely.
                            newSyncItem.SyncAmount = match.TotalCost.GetValueOrDefault();
                            newSyncItem.StoreName = match.StoreName;
                            newSyncItem.CustomerName = "";
                            newSyncItem.VendorName = match.Vendor;
                            newSyncItem.DocNumber = match.ReceivingNum;
                            newSyncItem.SyncDate = match.ReceiveDateTime;
                            entsToSave.Add(newSyncItem);
                        }
                        else
                        {
                            LoggingService.Instance.LogTrace("SyncBill", "VendorCredit '" + dr.ReceivingNum + "' Sync Error: " + mod_result, GlobalPM.Instance.LoggingLevel);

                            // Unlike SyncBill_Update, the error row is queued in entsToSave and
                            // saved with the same final SaveChanges call.
                            QB_ErrorLog newErrorLogItem = QB_ErrorLog.Create(GlobalPM.Instance.PersistenceManager, QBCredential.CompanyCode, LoggingService.Instance, GlobalPM.Instance.LoggingLevel);
                            newErrorLogItem.PkId = match.Id.ToString();
                            newErrorLogItem.Operation = "Bill Update";
                            newErrorLogItem.SetError("Sync Error: " + mod_result);
                            newErrorLogItem.Date = DateTime.Now;
                            newErrorLogItem.StoreName = match.StoreName;
                            newErrorLogItem.CustomerName = "";
                            newErrorLogItem.VendorName = match.Vendor;
                            newErrorLogItem.DocNumber = match.ReceivingNum;
                            entsToSave.Add(newErrorLogItem);
                        }
                    }
                    else
                    {
                        // The raw query result is included in the trace to show why the lookup
                        // failed.
                        LoggingService.Instance.LogTrace("SyncBill", "VendorCredit '" + dr.ReceivingNum + "' Failed. No Query Result: " + query_result, GlobalPM.Instance.LoggingLevel);
                    }
                }
                else
                {
                    LoggingService.Instance.LogTrace("VendorCredit Modify Sync", "No SyncItem To Resync", GlobalPM.Instance.LoggingLevel);
                }

                if (entsToSave.Count > 0)
                {
                    GlobalPM.Instance.PersistenceManager.SaveChanges(entsToSave);
                }
            }
            catch (Exception ex)
            {
                LoggingService.Instance.LogException(ex, GlobalPM.Instance.ExCoreInfo);
            }
        }

        /// <summary>
        /// Returns whether a remote vendor id was found and, through CusID, that id. It checks the
        /// local master, then the cached remote list, then creates the vendor remotely.
        /// </summary>
        private QbCheckResult CheckVendor(string Vendor, ref string CusID)
        {
            QbCheckResult result = new QbCheckResult();

            try
            {
                // Check Match in DataBase
                using (QB_VendorMasterService myService = new QB_VendorMasterService())
                {
                    // Searches by the raw Vendor text within the current company; the
                    // special-character stripping is applied only in the later steps.
                    QB_VendorMasterSearchDTO criteria = new QB_VendorMasterSearchDTO(QBCredential.CompanyCode)
                    {
                        DisplayName = Vendor,
                    };

                    EntityList<QB_VendorMaster> matchs = myService.SearchBy(GlobalPM.Instance.PersistenceManager, criteria, LoggingService.Instance,
                        GlobalPM.Instance.GetQueryStrategy(), GlobalPM.Instance.LoggingLevel);

                    if (matchs != null && matchs.Count > 0)
                    {
                        // With several matches the first is taken; a match returns at once, so no
                        // remote call is made.
                        CusID = matchs.FirstOrDefault()?.QuickBookId.ToString();
                        result.IsMatch = true;
                        return result;
                    }
                }

                // The cleaned name is used only for comparison with the cached remote vendors.
                string vendorName = StringTools.RemoveSpecialCharacters(Vendor, "");

                // Check Match in Matched List
                QBCls.Models.Vendor foundVendor = _qbVendors.FirstOrDefault(f => f.DisplayName.IsEqual(vendorName));

                if (foundVendor != null)
                {
                    CusID = foundVendor.Id;
                    // A non-numeric remote id leaves qbIdInt at 0, and the master row is still
                    // created with it.
                    int.TryParse(CusID, out var qbIdInt);
                    var newVendor = QB_VendorMaster.Create(GlobalPM.Instance.PersistenceManager, QBCredential.CompanyCode, qbIdInt, LoggingService.Instance, GlobalPM.Instance.LoggingLevel);
                    newVendor.DisplayName = StringTools.RemoveSpecialCharacters(Vendor, "Vendor");
                    newVendor.Active = true;
                    // Saved at once so the next call for the same name is answered by the database
                    // step.
                    GlobalPM.Instance.PersistenceManager.SaveChanges(new EntityList<Entity> { newVendor });
                    result.IsMatch = true;
                }
                else
                {
                    // retData is shared instance state, so it is cleared to drop keys left by
                    // earlier calls before the create request is built.
                    retData.Clear();
                    retData.Add("DisplayName", StringTools.RemoveSpecialCharacters(Vendor, "Vendor"));

                    string createResult = QBVendor.Create_Vendor(retData, ref CusID, QBCredentialVM);

                    // Creation counts as matched only when the reply is "Find Vendor" and CusID
                    // was filled; any other reply becomes the error message.
                    if (createResult == "Find Vendor" && CusID != "")
                    {
                        int.TryParse(CusID, out var qbIdInt);
                        var newVendor = QB_VendorMaster.Create(GlobalPM.Instance.PersistenceManager, QBCredential.CompanyCode, qbIdInt, LoggingService.Instance, GlobalPM.Instance.LoggingLevel);
                        newVendor.DisplayName = StringTools.RemoveSpecialCharacters(Vendor, "Vendor");
                        newVendor.Active = true;
                        GlobalPM.Instance.PersistenceManager.SaveChanges(new EntityList<Entity> { newVendor });
                        result.IsMatch = true;
                    }
                    else
                    {
                        result.ErrorMsg = "Vendor not created. Response: " + createResult;
                    }
                }
            }
            catch (Exception ex)
            {
                LoggingService.Instance.LogException(ex, GlobalPM.Instance.ExCoreInfo);

                // Exceptions are logged, and their message is also added to the result's log and
                // error text; IsMatch is not set on this path.
                result.LogString += Environment.NewLine + "CheckVendor Exception: " + ex.Message;
                result.ErrorMsg = "Check Vendor Exception: " + ex.Message;
            }

            return result;
        }

    }
}
