/*
 * Pushes accounts-receivable activity from local views to QuickBooks Online as payments, payment
 * voids, credit memos or invoices. StartArPush works out a date window from the credential's last
 * AR sync time and gathers rows from three views into one list. It then hands each row to
 * SyncArRecord, which picks a handler by the sign of the payment amount, the transaction type and
 * the charges. The handlers share instance fields on GlobalQB (retData, ItemInfo, CustomerID,
 * TxnID, SyncToken), which each handler resets or overwrites before use. Successful pushes become
 * QB_SyncHistory rows, which later calls read to skip repeats and to find the payment a void
 * refers to; failures go to the error log through QB_SyncRPC.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Globalization;
using System.Linq;
using EntityServices.DTO;
using EntityServices.Services;
using EntityServices.Utilities;
using EntityServices.ViewModels;
using IdeaBlade.Persistence;
using QBCls;
using QBCls.Models;
using RT2_5.Models;
using RT2_5.Models.Extensions;
using RT2_5.Models.Interfaces;
using RT2_5.Models.RpcClasses;
using RT2_5.Models.Unmapped.QbXml;
using RT_QBOnlineLink.HelperClass;
using QB_ApiCustomerInfo = RT_QBOnlineLink.HelperClass.QB_ApiCustomerInfo;


namespace RT_QBOnlineLink
{
    public sealed partial class GlobalQB
    {
        /// <summary>
        /// Does nothing but log unless QBCredential.SyncFromAppArPush is set. Any exception while
        /// gathering or syncing is logged and ends the run; the rows already handled by then keep
        /// their results.
        /// </summary>
        public void StartArPush()
        {
            // Collects a summary for one trace line written at the end, and stays empty when AR
            // push is switched off.
            String Msg = string.Empty;

            if (QBCredential.SyncFromAppArPush)
            {
                try
                {
                    // When no AR sync has happened yet, the start is the credential's CreateDate
                    // if that is later than this fixed floor, else the floor itself. Example: a
                    // CreateDate before the floor starts the window at the floor.
                    DateTime MinDate = new DateTime(2021, 11, 1);
                    var dateStart = (QBCredential.LastSyncArTime ?? ((QBCredential.CreateDate > MinDate) ? QBCredential.CreateDate : MinDate));
                    // The end is one day after now, so the window reaches past the current moment.
                    var dateEnd = DateTime.Now.AddDays(1);

                    var runIt = false;
                    Msg += string.Format("{0}QB AR Sync startDate: {1}, dateEnd: {2}", Environment.NewLine, dateStart, dateEnd);

                    // The window is empty, and nothing runs, only when LastSyncArTime is more than
                    // a day in the future.
                    if (dateStart <= dateEnd)
                    {
                        runIt = true;
                    }

                    if (runIt)
                    {
                        LoggingService.Instance.LogTrace("SyncAR", string.Format("QB AR Sync startDate: {0}, dateEnd: {1}", dateStart, dateEnd), GlobalPM.Instance.LoggingLevel);

                        Msg = Msg + Environment.NewLine + " QB AR Sync Start";

                        // Rows from all three views are merged into one list and then processed in
                        // the order they were added: sales, then sales orders, then voids.
                        List<viewQuickBooksCustomerArViewModel> customerAr = new List<viewQuickBooksCustomerArViewModel>();

                        //retrieve invoices & credits
                        using (viewQuickBooksCustomerArService vs = new viewQuickBooksCustomerArService())
                        {
                            viewQuickBooksCustomerArSearchDTO dtoSearch = new EntityServices.DTO.viewQuickBooksCustomerArSearchDTO(0);
                            dtoSearch.DateRangeStart = dateStart;
                            dtoSearch.DateRangeEnd = dateEnd;

                            EntityList<viewQuickBooksCustomerAr> lst = vs.SearchBy(GlobalPM.Instance.PersistenceManager, dtoSearch, LoggingService.Instance, GlobalPM.Instance.GetQueryStrategy(), GlobalPM.Instance.LoggingLevel);
                            foreach (viewQuickBooksCustomerAr d in lst)
                            {
                                // Each view row is copied into a view model before the entity list
                                // is removed from the persistence manager below.
                                customerAr.Add(new viewQuickBooksCustomerArViewModel(d));
                            }
                            // The fetched view entities are not needed once they are copied, so
                            // they are taken out of the persistence manager.
                            GlobalPM.Instance.PersistenceManager.RemoveEntities(lst);
                            LoggingService.Instance.LogTrace("SyncAR", string.Format("Retrieved {0} Sales AR To Process", lst.Count), GlobalPM.Instance.LoggingLevel);
                        }

                        //retrieve sales order invoices and credits
                        using (viewQuickBooksCustomerArSalesOrderService vs = new viewQuickBooksCustomerArSalesOrderService())
                        {
                            viewQuickBooksCustomerArSearchDTO dtoSearch = new EntityServices.DTO.viewQuickBooksCustomerArSearchDTO(0);
                            dtoSearch.DateRangeStart = dateStart;
                            dtoSearch.DateRangeEnd = dateEnd;

                            EntityList<viewQuickBooksCustomerArSalesOrder> lst = vs.SearchBy(GlobalPM.Instance.PersistenceManager, dtoSearch, LoggingService.Instance, GlobalPM.Instance.GetQueryStrategy(), GlobalPM.Instance.LoggingLevel);
                            foreach (viewQuickBooksCustomerArSalesOrder d in lst)
                            {
                                customerAr.Add(new viewQuickBooksCustomerArViewModel(d));
                            }
                            GlobalPM.Instance.PersistenceManager.RemoveEntities(lst);
                            LoggingService.Instance.LogTrace("SyncAR", string.Format("Retrieved {0} Sales Order AR To Process", lst.Count), GlobalPM.Instance.LoggingLevel);
                        }

                        //retrieve payment void
                        using (viewQuickBooksCustomerArVoidsService vs = new viewQuickBooksCustomerArVoidsService())
                        {
                            viewQuickBooksCustomerArVoidsSearchDTO dtoSearch = new EntityServices.DTO.viewQuickBooksCustomerArVoidsSearchDTO(0);
                            // Voids are searched from seven days before the normal start, so their
                            // window is wider than the one used for invoices and payments.
                            dtoSearch.DateRangeStart = dateStart.AddDays(-7);
                            dtoSearch.DateRangeEnd = dateEnd;

                            EntityList<viewQuickBooksCustomerArVoids> lst = vs.SearchBy(GlobalPM.Instance.PersistenceManager, dtoSearch, LoggingService.Instance, GlobalPM.Instance.GetQueryStrategy(), GlobalPM.Instance.LoggingLevel);
                            foreach (viewQuickBooksCustomerArVoids d in lst)
                            {
                                customerAr.Add(new viewQuickBooksCustomerArViewModel(d));
                            }
                            GlobalPM.Instance.PersistenceManager.RemoveEntities(lst);
                            LoggingService.Instance.LogTrace("SyncAR", string.Format("Retrieved {0} Payment Void AR To Process", lst.Count), GlobalPM.Instance.LoggingLevel);
                        }

                        // The record count covers all three views together.
                        Msg += string.Format("{0} QB AR Sync Record Count: {1}", Environment.NewLine, customerAr.Count);

                        // Customer data is only loaded when there is at least one row to push.
                        if (customerAr.Count > 0)
                        {
                            // GetCustomer runs once before the loop, and its message is appended
                            // to the summary.
                            Msg += GetCustomer();

                            int aPCount = 0, aPVCount = 0, arInCount = 0, arCMCount = 0;

                            foreach (viewQuickBooksCustomerArViewModel dr in customerAr)
                            {
                                // The four counters are passed by reference so that SyncArRecord
                                // can count each row under the branch it took.
                                SyncArRecord(dr, ref aPCount, ref aPVCount, ref arInCount, ref arCMCount);
                            }

                            // SyncPayment may change QBCredential through UpdateLastSyncArTime.
                            // The credential is saved once after all rows, and only if its row
                            // state shows a change.
                            if (QBCredential.RowState == DataRowState.Modified)
                            {
                                GlobalPM.Instance.PersistenceManager.SaveChanges(new EntityList<Entity> { QBCredential });
                            }

                            Msg += string.Format("{0}QB AR Payment Count: {1}", Environment.NewLine, aPCount);
                            Msg += string.Format("{0}QB AR Payment Void Count: {1}", Environment.NewLine, aPVCount);
                            Msg += string.Format("{0}QB AR Invoice Count: {1}", Environment.NewLine, arInCount);
                            Msg += string.Format("{0}QB AR CreditMemo Count: {1}", Environment.NewLine, arCMCount);
                            Msg = Msg + Environment.NewLine + "QB AR Sync Complete";
                        }
                    }

                }
                catch (Exception ex)
                {
                    LoggingService.Instance.LogException(ex, GlobalPM.Instance.ExCoreInfo);
                }
            }

            // Written even when the sync is off or an exception stopped it, so the trace always
            // shows how far the run got.
            LoggingService.Instance.LogTrace("SyncAR", Msg, GlobalPM.Instance.LoggingLevel);

        }

        /// <summary>
        /// The branches are tested in order, so the payment amount decides first. Example:
        /// ArPayments 50 goes to SyncPayment even on a Return; -50 goes to the void handler; null
        /// or 0 with type "Exchange" and total -20 becomes a credit memo; "Exchange" with total 20
        /// and no negative charges becomes an invoice. A counter is incremented whether or not its
        /// handler succeeded, and the handlers' return messages are discarded.
        /// </summary>
        internal void SyncArRecord(viewQuickBooksCustomerArViewModel dr, ref int aPCount, ref int aPVCount, ref int arInCount, ref int arCMCount)
        {
            if ((dr.ArPayments ?? 0) > 0) //there are payments
            {
                SyncPayment(dr);
                aPCount++;
            }
            else if ((dr.ArPayments ?? 0) < 0)
            {
                SyncARPayment_Void(dr);
                aPVCount++;
            }
            else if ((dr.TransactionType.Equals("Return")) || (dr.TransactionType.Equals("Exchange") && ((dr.TransactionTotal ?? 0) < 0)) || ((dr.ArCharges ?? 0) < 0)) //credits
            {
                SyncARCM(dr);
                arCMCount++;
            }
            else
            {
                SyncARInvoice(dr); //invoice
                arInCount++;
            }
        }

        /// <summary>
        /// Creates one QuickBooks payment per transaction number. It returns an empty message at
        /// once if a "Payment" history row already exists for that number under this company, so
        /// rows seen again in later windows are not pushed twice. Each failed check writes an
        /// error-log entry with the same fields and returns.
        /// </summary>
        private String SyncPayment(viewQuickBooksCustomerArViewModel dr)
        {
            var Msg = string.Empty;
            try
            {
                EntityList<Entity> entitiesToSave = new EntityList<Entity>();

                const string DocType = "Payment";
                var TrsNo = dr.TransactionNumber;

                using (var vs = new QB_SyncHistoryService())
                {
                    QB_SyncHistorySearchDTO dtoSearch = new EntityServices.DTO.QB_SyncHistorySearchDTO(QBCredential.CompanyCode);
                    dtoSearch.Type = DocType;
                    dtoSearch.PkId = TrsNo;

                    var lst = vs.SearchBy(GlobalPM.Instance.PersistenceManager, dtoSearch, LoggingService.Instance, GlobalPM.Instance.GetQueryStrategy(), GlobalPM.Instance.LoggingLevel);

                    if (lst != null && lst.Any())
                        return Msg;
                }

                // retData and ItemInfo are shared fields that still hold the previous row's data,
                // so both are emptied before this row fills them.
                retData.Clear();
                ItemInfo.Clear();

                var customerInfo = new QB_ApiCustomerInfo(dr);
                // CheckCustomer writes the matched QuickBooks customer id into the shared
                // CustomerID field, which is later sent as CustomerRefID.
                var custResult = CheckCustomer(customerInfo, ref CustomerID);
                Msg += custResult.LogString;

                if (!custResult.IsMatch)
                {
                    var errorInfo = new QBErrorInfo("Customer Error: " + custResult.ErrorMsg)
                    {
                        CompanyCode = GlobalPM.Instance.CompanyCode,
                        PkId = dr.TransactionNumber,
                        Operation = DocType,
                        Date = DateTime.Now,
                        StoreName = dr.StoreName,
                        DocNumber = dr.TransactionNumber,
                        CustomerName = dr.CustomerFullName
                    };
                    QB_SyncRPC.AddErrorLog_RPC(GlobalPM.Instance.PersistenceManager, errorInfo);
                    return Msg;
                }

                //item processing
                var res = BuildInvoiceInfo(dr, ref ItemInfo);
                if (!res.IsMatch)
                {
                    var errorInfo = new QBErrorInfo("Item Error: " + res.ErrorMsg)
                    {
                        CompanyCode = GlobalPM.Instance.CompanyCode,
                        PkId = dr.TransactionNumber,
                        Operation = DocType,
                        Date = DateTime.Now,
                        StoreName = dr.StoreName,
                        DocNumber = dr.TransactionNumber,
                        CustomerName = dr.CustomerFullName
                    };
                    QB_SyncRPC.AddErrorLog_RPC(GlobalPM.Instance.PersistenceManager, errorInfo);
                    return Msg;
                }

                retData.Add("CustomerRefID", CustomerID);
                retData.Add("ItemsInfo", ItemInfo.ToString());
                if (dr.EndDate.HasValue) retData.Add("TxnDate", EntityServices.Utilities.StringTools.ConvertDate_QBFormat(dr.EndDate.Value.ToString()));

                // The same transaction number is cleaned twice with different rule names, once for
                // DocNumber and once for PrivateNote.
                retData.Add("DocNumber", EntityServices.Utilities.StringTools.RemoveSpecialCharacters(dr.TransactionNumber, "REFNUMBER"));
                retData.Add("PrivateNote", EntityServices.Utilities.StringTools.RemoveSpecialCharacters(dr.TransactionNumber, "Memo"));
                // The invariant culture keeps a dot as the decimal separator. Example: 1234.5 is
                // sent as "1234.5" even on a machine whose culture would write "1234,5".
                retData.Add("TotalAmt", (dr.ArPayments ?? 0).ToString(CultureInfo.InvariantCulture));

                // A deposit account is required. It is checked only after the customer and item
                // checks have passed.
                if (!string.IsNullOrWhiteSpace(QBCredential.DepositId))
                    retData.Add("DepositToAccountRef", QBCredential.DepositId);
                else
                {
                    var errorInfo = new QBErrorInfo("Deposit Account Must Be Set")
                    {
                        CompanyCode = GlobalPM.Instance.CompanyCode,
                        PkId = dr.TransactionNumber,
                        Operation = DocType,
                        Date = DateTime.Now,
                        StoreName = dr.StoreName,
                        DocNumber = dr.TransactionNumber,
                        CustomerName = dr.CustomerFullName
                    };
                    QB_SyncRPC.AddErrorLog_RPC(GlobalPM.Instance.PersistenceManager, errorInfo);

                    return Msg;
                }

                // TxnID and SyncToken are shared fields that Create_Payment fills by reference.
                var r = QBPayment.Create_Payment(retData, ref TxnID, ref SyncToken, QBCredentialVM);
                // Success needs both the "Done" result and a non-empty TxnID. Any other result is
                // treated as a failure, and the raw request is traced.
                if (r == "Done" && TxnID != "")
                {
                    //update History
                    var qb_SyncHistory = QB_SyncHistory.Create(GlobalPM.Instance.PersistenceManager, QBCredential.CompanyCode, LoggingService.Instance, GlobalPM.Instance.LoggingLevel);
                    qb_SyncHistory.PkId = TrsNo;
                    qb_SyncHistory.TxnID = TxnID;
                    // A SyncToken that is not numeric throws here and ends in the catch below,
                    // before any history row is saved.
                    qb_SyncHistory.SyncToken = Convert.ToInt32(SyncToken);
                    qb_SyncHistory.Type = DocType;
                    qb_SyncHistory.SyncAmount = dr.ArPayments ?? 0;
                    qb_SyncHistory.StoreName = dr.StoreName;
                    qb_SyncHistory.CustomerName = dr.CustomerFullName;
                    qb_SyncHistory.VendorName = string.Empty;
                    qb_SyncHistory.DocNumber = dr.TransactionNumber;
                    qb_SyncHistory.SyncDate = dr.EndDate;
                    entitiesToSave.Add(qb_SyncHistory);

                    // Only a successful payment passes its EndDate to UpdateLastSyncArTime; failed
                    // rows leave it alone.
                    UpdateLastSyncArTime(dr.EndDate);

                }
                else
                {
                    // The QuickBooks response is checked for an invalid-customer case before the
                    // error is logged.
                    CheckArInvalidCustomerId(dr, r);
                    var errorInfo = new QBErrorInfo("Sync Error: " + r)
                    {
                        CompanyCode = GlobalPM.Instance.CompanyCode,
                        PkId = dr.TransactionNumber,
                        Operation = DocType,
                        Date = DateTime.Now,
                        StoreName = dr.StoreName,
                        DocNumber = dr.TransactionNumber,
                        CustomerName = dr.CustomerFullName
                    };
                    QB_SyncRPC.AddErrorLog_RPC(GlobalPM.Instance.PersistenceManager, errorInfo);

                    LoggingService.Instance.LogTrace("SyncDailySummary", "Sync Error: " + r, GlobalPM.Instance.LoggingLevel);
                    LoggingService.Instance.LogTrace("SyncDailySummary", "Payment RAW REQUEST: " + QBPayment.QBRequest, GlobalPM.Instance.LoggingLevel);
                }

                // The list holds at most the one history row created above, so it is saved only
                // after a successful create.
                if (entitiesToSave.Count > 0)
                {
                    GlobalPM.Instance.PersistenceManager.SaveChanges(entitiesToSave);
                }

            }
            catch (Exception ex)
            {
                LoggingService.Instance.LogException(ex, GlobalPM.Instance.ExCoreInfo);
                Msg += Environment.NewLine + "SyncPayment Exception: " + ex.Message;
            }

            return Msg;
        }



        /// <summary>
        /// Voids a QuickBooks payment that an earlier run created. A void whose payment was never
        /// recorded in sync history is only traced and skipped.
        /// </summary>
        private String SyncARPayment_Void(viewQuickBooksCustomerArViewModel dr)
        {
            var Msg = string.Empty;
            var DocType = "Payment Void";
            var ParentDocType = "Payment";
            EntityList<Entity> entitiesToSave = new EntityList<Entity>();
            // The void row's number carries a suffix that the original payment's history key does
            // not have. Example: "P100 (Void)" becomes "P100".
            var paymentNumber = dr.TransactionNumber.Replace(" (Void)", "");
            try
            {
                QB_SyncHistory qb_SyncHistory = null;
                using (var vs = new QB_SyncHistoryService())
                {
                    QB_SyncHistorySearchDTO dtoSearch = new EntityServices.DTO.QB_SyncHistorySearchDTO(QBCredential.CompanyCode);
                    dtoSearch.Type = ParentDocType;
                    dtoSearch.PkId = paymentNumber;

                    // Only the first matching "Payment" history row is used.
                    qb_SyncHistory = vs.SearchBy(GlobalPM.Instance.PersistenceManager, dtoSearch, LoggingService.Instance, GlobalPM.Instance.GetQueryStrategy(), GlobalPM.Instance.LoggingLevel)?.FirstOrDefault();

                    if (qb_SyncHistory == null || qb_SyncHistory.IsNullEntity)
                    {
                        LoggingService.Instance.LogTrace("SyncDailySummary", DocType + " - Exiting History Item For '" + paymentNumber + "' Not Found" , GlobalPM.Instance.LoggingLevel);
                        return Msg;
                    }
                }

                if (qb_SyncHistory != null)
                {
                    LoggingService.Instance.LogTrace("SyncDailySummary", DocType + " - History Item For '" + dr.TransactionNumber + "' Found", GlobalPM.Instance.LoggingLevel);

                    var customerInfo = new QB_ApiCustomerInfo(dr);

                    // A customer mismatch is logged to the error log, the summary and the trace,
                    // and no void is sent.
                    var custResult = CheckCustomer(customerInfo, ref CustomerID);

                    if (!custResult.IsMatch)
                    {
                        var errorInfo = new QBErrorInfo("Customer is not found")
                        {
                            CompanyCode = GlobalPM.Instance.CompanyCode,
                            PkId = dr.TransactionNumber,
                            Operation = DocType,
                            Date = DateTime.Now,
                            StoreName = dr.StoreName,
                            DocNumber = dr.TransactionNumber,
                            CustomerName = dr.CustomerFullName
                        };
                        QB_SyncRPC.AddErrorLog_RPC(GlobalPM.Instance.PersistenceManager, errorInfo);
                        Msg += Environment.NewLine + "Error on Customer Check: Customer is not found";
                        LoggingService.Instance.LogTrace("SyncDailySummary", DocType + " - Error on Customer Check: Customer is not found", GlobalPM.Instance.LoggingLevel);
                    }
                    else
                    {
                        var aTrxId = qb_SyncHistory.TxnID;

                        // The stored TxnID is wrapped in single quotes for the query. Example: 123
                        // is passed as "'123'". Only the first payment returned is used.
                        var payments = QBCls.QBPayment.QueryPayment("'" + aTrxId + "'", QBCredentialVM);

                        if (payments != null && payments.Count > 0)
                        {
                            LoggingService.Instance.LogTrace("SyncDailySummary", DocType + " - QB Query Success", GlobalPM.Instance.LoggingLevel);

                            var payment = payments[0];
                            if (payment != null)
                            {
                                LoggingService.Instance.LogTrace("SyncDailySummary", DocType + " - QB Invoice Identified", GlobalPM.Instance.LoggingLevel);
                                var txnId = payment.Id;
                              
                                retData.Clear();
                                retData.Add("TxnId", txnId);
                                // The void uses the SyncToken just returned by the query rather
                                // than the one stored in history, so it matches the payment's
                                // current version in QuickBooks.
                                retData.Add("SyncToken", payment.SyncToken);
                                retData.Add("CustomerRefID", CustomerID);
                                // The void request sends a total of zero.
                                retData.Add("TotalAmt", decimal.Zero.ToString());
                                var r = QBCls.QBPayment.Void_Payment(retData, ref TxnID, ref SyncToken, QBCredentialVM);
                                if (r == "Done" && TxnID != "")
                                {
                                    //update History
                                    qb_SyncHistory = QB_SyncHistory.Create(GlobalPM.Instance.PersistenceManager, QBCredential.CompanyCode, LoggingService.Instance, GlobalPM.Instance.LoggingLevel);
                                    qb_SyncHistory.PkId = dr.TransactionNumber;
                                    qb_SyncHistory.TxnID = TxnID;
                                    qb_SyncHistory.SyncToken = Convert.ToInt32(SyncToken);
                                    qb_SyncHistory.Type = DocType;
                                    // SyncAmount keeps the row's negative payment amount.
                                    qb_SyncHistory.SyncAmount = dr.ArPayments ?? 0;
                                    qb_SyncHistory.StoreName = dr.StoreName;
                                    qb_SyncHistory.CustomerName = dr.CustomerFullName;
                                    qb_SyncHistory.VendorName = string.Empty;
                                    qb_SyncHistory.DocNumber = dr.TransactionNumber;
                                    qb_SyncHistory.SyncDate = dr.EndDate;
                                    entitiesToSave.Add(qb_SyncHistory);

                                    LoggingService.Instance.LogTrace("SyncDailySummary", DocType + " - Resync Compelte" , GlobalPM.Instance.LoggingLevel);  

                                    // On success the message is replaced, not appended to.
                                    Msg = "Resync Complete";
                                }
                                else
                                {
                                    var errorInfo = new QBErrorInfo("Sync Error: " + r)
                                    {
                                        CompanyCode = GlobalPM.Instance.CompanyCode,
                                        PkId = dr.TransactionNumber,
                                        Operation = DocType,
                                        Date = DateTime.Now,
                                        StoreName = dr.StoreName,
                                        DocNumber = dr.TransactionNumber,
                                        CustomerName = dr.CustomerFullName
                                    };
                                    QB_SyncRPC.AddErrorLog_RPC(GlobalPM.Instance.PersistenceManager, errorInfo);

                                    LoggingService.Instance.LogTrace("SyncDailySummary", DocType + " - Sync Error: " + r, GlobalPM.Instance.LoggingLevel);
                                }
                            }
                        }
                        else
                        {
                            LoggingService.Instance.LogTrace("SyncDailySummary", DocType + " - Query Failed", GlobalPM.Instance.LoggingLevel);
                        }
                    }
                }
                else
                {
                    LoggingService.Instance.LogTrace("SyncDailySummary", DocType + " - Exiting History Item For '" + dr.TransactionNumber + "' Not Found" , GlobalPM.Instance.LoggingLevel);
                }

                if (entitiesToSave.Count > 0)
                {
                    // Unlike SyncPayment, this calls SaveChanges with no entity list.
                    GlobalPM.Instance.PersistenceManager.SaveChanges();
                }

            }
            catch (Exception ex)
            {
                // Exceptions are logged only; the caller gets whatever message was built before
                // the failure.
                LoggingService.Instance.LogException(ex, GlobalPM.Instance.ExCoreInfo);
            }

            return Msg;
        }
    }
}
