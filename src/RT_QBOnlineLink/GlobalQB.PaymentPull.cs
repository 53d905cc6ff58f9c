/*
 * Pulls QuickBooks payments changed since the stored last-payment time and copies them into
 * QB_Payment rows for the current company. For each stored payment that is not yet processed and
 * has a customer, it posts the amount to the mapped RT customer's AR balance through a new ArAudit
 * row, and auto-matches the QuickBooks customer to an RT customer when no mapping exists. All
 * reference data is loaded first: the QB customer master, RT customers, payment sync history, the
 * rtadmin employee, and an inventory group with one of its workstations. Every changed entity goes
 * into one queue that a single SaveChanges call writes. The loaded customer entities are then
 * removed from the PersistenceManager, and the results text is written to the trace log.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using EntityServices.DTO;
using EntityServices.Services;
using EntityServices.ViewModels;
using IdeaBlade.Persistence;
using IdeaBlade.Persistence.Rdb;
using QBCls;
using QBCls.Models;
using RT_QBOnlineLink.ViewModels;
using RT2_5.Models;
using Customer = RT2_5.Models.Customer;

namespace RT_QBOnlineLink
{
    public sealed partial class GlobalQB
    {
        /// <summary>
        /// Takes no input and returns nothing; it works entirely through QBCredential, the GlobalPM
        /// persistence manager, and the _qbCustomers and _rtCustomers fields.
        /// </summary>
        public void GetPayments()
        {
            // Only the catch block adds to this text, so a run without an exception logs an empty
            // string at the end.
            var actions = string.Empty;

            // The whole pull is skipped unless AR pulls are enabled, and payments are then further
            // gated by SyncPayments.
            if (QBCredential.SyncFromAppArPull)
            {
                try
                {
                    // An empty Payment instance is passed to Get_Payment together with the
                    // credential view model and the start time.
                    var metaPayment = new Payment();

                    if (QBCredential.SyncPayments)
                    {
                        var results = "Beginning Pull Of Payments";

                        // When no pull has been recorded yet, the window starts at midnight five
                        // days before today.
                        var lastPaymentTime = QBCredential.LastPaymentTime ?? DateTime.Today.AddDays(-5);

                        var payList = QBPayment.Get_Payment(metaPayment, QBCredentialVM, lastPaymentTime);

                        // Each stage adds a line to this running text, which is written as one
                        // trace entry after the payment loop.
                        results += $"{Environment.NewLine}Retrieved {payList?.Count ?? 0} Payments. " +
                            $"Call Status: {QBPayment.CallStatus}.";
                        
                        // Collects new and modified entities of several types so that one
                        // SaveChanges call can write them all together.
                        var saveQueue = new EntityList<Entity>();                        
                        var rtCustomers = new EntityList<Customer>();
                        var qbCustomerList = new List<QB_CustomerMasterViewModel>();
                        var syncList = new List<QB_SyncHistoryViewModel>();

                        // These ids stay 0 when the matching lookups below find nothing, and 0 is
                        // then written into each ArAudit.
                        var employeeId = 0L;
                        var invGroupId = 0L;
                        var workstationId = 0L;

                        using (var service = new QB_CustomerMasterService())
                        {
                            var rdbQuery = new RdbQuery(typeof(QB_CustomerMaster));

                            // Kept in a field rather than a local so that the auto-match branches
                            // can update RtCustomerCode on the matching master entity and queue it
                            // for saving.
                            _qbCustomers = service.ToEntityList(GlobalPM.Instance.PersistenceManager, 
                                LoggingService.Instance, rdbQuery, GlobalPM.Instance.GetQueryStrategy(), 
                                GlobalPM.Instance.LoggingLevel);

                            if (_qbCustomers?.Count > 0)
                            {
                                // The view models are what the payment loop searches by
                                // QuickBookId; the entities are only touched when a mapping
                                // changes.
                                foreach (var qbCustomer in _qbCustomers)
                                {
                                    var qbCusVM = new QB_CustomerMasterViewModel(qbCustomer);
                                    qbCustomerList.Add(qbCusVM);
                                }
                            }
                        }
                        
                        results += $"{Environment.NewLine}Retrieved {qbCustomerList?.Count ?? 0} QB Customers.";

                        using (var service = new CustomerService())
                        {
                            var rdbQuery = new RdbQuery(typeof(Customer));

                            // All RT customers are loaded without a filter, because the posting
                            // step looks up any customer by CustomerCode and changes its ARBalance
                            // in place.
                            rtCustomers = service.ToEntityList(GlobalPM.Instance.PersistenceManager, 
                                LoggingService.Instance, rdbQuery, GlobalPM.Instance.GetQueryStrategy(), 
                                GlobalPM.Instance.LoggingLevel);
                        }
                        
                        results += $"{Environment.NewLine}Retrieved {rtCustomers?.Count ?? 0} RTCustomers Entities.";

                        using (var service = new viewCustomerPrimaryDetailService())
                        {
                            // The field is cleared before each run so that customer details loaded
                            // by an earlier run do not remain in the list.
                            _rtCustomers.Clear();

                            var rdbQuery = new RdbQuery(typeof(viewCustomerPrimaryDetail));
  
                            var customerDetails = service.ToEntityList(GlobalPM.Instance.PersistenceManager, 
                                LoggingService.Instance, rdbQuery, GlobalPM.Instance.GetQueryStrategy(), 
                                GlobalPM.Instance.LoggingLevel);

                            foreach (var rt in customerDetails)
                            {
                                _rtCustomers.Add(new RtCustomerMappingViewModel(rt));
                            }                            
                        }

                        results += $"{Environment.NewLine}Retrieved {rtCustomers?.Count ?? 0} RTCustomers VMs.";

                        using (var service = new QB_SyncHistoryService())
                        {
                            syncList.Clear();
                         
                            var rdbQuery = new RdbQuery(typeof(QB_SyncHistory));

                            // Only sync history of type "Payment" is loaded; a matching TxnID
                            // later marks a payment as processed without posting it to AR again.
                            rdbQuery.AddClause(QB_SyncHistoryDataRow.TypeEntityColumn, EntityQueryOp.EQ, "Payment");
                            
                            var syncHistory = service.ToEntityList(GlobalPM.Instance.PersistenceManager, LoggingService.Instance, 
                                rdbQuery, GlobalPM.Instance.GetQueryStrategy(), GlobalPM.Instance.LoggingLevel);

                            if (syncHistory?.Count > 0)
                            {
                                foreach (var sync in syncHistory)
                                {
                                    syncList.Add(new QB_SyncHistoryViewModel(sync));
                                }
                            }

                            // The loaded rows are removed from the PersistenceManager once they
                            // have been copied into view models, and only the view models are used
                            // after this point.
                            GlobalPM.Instance.PersistenceManager.RemoveEntities(syncHistory);
                        }

                        results += $"{Environment.NewLine}Retrieved {syncList?.Count ?? 0} Payment SyncHistory.";

                        using (var service = new EmployeeService())
                        {
                            var rdbQuery = new RdbQuery(typeof(Employee));

                            // The employee with user name "rtadmin" supplies the EmployeeId
                            // recorded on every ArAudit created in this run.
                            rdbQuery.AddClause(EmployeeDataRow.UserNameEntityColumn, EntityQueryOp.EQ, "rtadmin");

                            var employees = service.ToEntityList(GlobalPM.Instance.PersistenceManager,
                                LoggingService.Instance, rdbQuery,
                                GlobalPM.Instance.GetQueryStrategy(), GlobalPM.Instance.LoggingLevel);

                            var rtEmp = employees?.FirstOrDefault();

                            if (rtEmp != null && !rtEmp.IsNullEntity)
                            {
                                employeeId = rtEmp.EmployeeId;
                            }
                        }
                        
                        results += $"{Environment.NewLine}Retrieved EmployeeId {employeeId}.";

                        using (var service = new InvGroupService())
                        {
                            var rdbQuery = new RdbQuery(typeof(InvGroup));

                            // No filter is applied, so the first InvGroup returned is used; its id
                            // also filters the workstation query below.
                            var invGroup = service.ToEntityList(GlobalPM.Instance.PersistenceManager, 
                                LoggingService.Instance, rdbQuery, GlobalPM.Instance.GetQueryStrategy(), 
                                GlobalPM.Instance.LoggingLevel);

                            var rtInv = invGroup?.FirstOrDefault();

                            if (rtInv != null && !rtInv.IsNullEntity)
                            {
                                invGroupId = rtInv.InvGroupId;
                            }
                        }

                        results += $"{Environment.NewLine}Retrieved InvGroupId {invGroupId}.";

                        using (var service = new WorkstationService())
                        {
                            var rdbQuery = new RdbQuery(typeof(Workstation));

                            // If no InvGroup was found, this filters on invGroupId 0.
                            rdbQuery.AddClause(WorkstationDataRow.InvGroupIdEntityColumn, EntityQueryOp.EQ, invGroupId);

                            var workstations = service.ToEntityList(GlobalPM.Instance.PersistenceManager, 
                                LoggingService.Instance, rdbQuery, GlobalPM.Instance.GetQueryStrategy(), 
                                GlobalPM.Instance.LoggingLevel);

                            var workstation = workstations?.FirstOrDefault();

                            if (workstation != null && !workstation.IsNullEntity)
                            {
                                workstationId = workstation.WorkstationId;
                            }
                        }

                        results += $"{Environment.NewLine}Retrieved WorkstationId {workstationId}.";

                        using (var service = new QB_PaymentService())
                        {
                            // Loads the QB_Payment rows already stored for this company, so that
                            // each pulled payment can be matched by its QuickBooks id.
                            var searchCriteria = new QB_PaymentSearchDTO(QBCredential.CompanyCode);

                            var paymentList = service.SearchBy(GlobalPM.Instance.PersistenceManager, 
                                searchCriteria, LoggingService.Instance, GlobalPM.Instance.GetQueryStrategy(), 
                                GlobalPM.Instance.LoggingLevel);

                            results += $"{Environment.NewLine}Retrieved {paymentList?.Count ?? 0} RT Payment Records To Compare Against.";

                            // The counters only feed the summary text; they do not affect control
                            // flow.
                            var countNew = 0;
                            var countUpdated = 0;
                            var countUnchanged = 0;
                            var countProcessed = 0;
                            var countUnprocessed = 0;
                            var countAutoCustomerMatch = 0;
                            var countInvalidCustomer = 0;
                            var countNullEntity = 0;

                            foreach (var item in payList)
                            {
                                // A failed parse leaves 0, so a non-numeric Id is matched against
                                // stored payments whose QuickBooksId is 0.
                                int.TryParse(item.Id, out var quickbookId);
                                int.TryParse(item.CustomerID, out var CustID);

                                var entity = paymentList.Find(es => es.QuickBooksId == quickbookId);

                                // An unknown QuickBooks id creates a new row. It starts with
                                // RtProcessed false, so the posting step below can pick it up in
                                // the same pass.
                                if (entity == null || entity.IsNullEntity)
                                {
                                    countNew++;

                                    entity = QB_Payment.Create(GlobalPM.Instance.PersistenceManager,
                                        QBCredential.CompanyCode, LoggingService.Instance, GlobalPM.Instance.LoggingLevel);

                                    decimal.TryParse(item.Balance, out decimal balance);
                                    entity.Balance = balance;
                                    entity.CreateTime = item.MetaData.CreateTime;
                                    entity.Customer = item.CustomerRef?.name ?? string.Empty;
                                    entity.CustomerId = CustID;
                                    entity.DocNumber = item.DocNumber ?? string.Empty;
                                    entity.DueDate = item.DueDate ?? string.Empty;
                                    // A missing QuickBooks update time is stored as the local
                                    // current time.
                                    entity.LastUpdatedTime = item.MetaData.LastUpdatedTime ?? DateTime.Now;
                                    entity.QuickBooksId = quickbookId;
                                    int.TryParse(item.SyncToken, out var syncTok);
                                    entity.SyncToken = syncTok;
                                    decimal.TryParse(item.TotalAmt, out decimal totalAmt);
                                    entity.TotalAmt = totalAmt;
                                    entity.TxnDate = item.TxnDate ?? string.Empty;
                                    entity.Memo = item.Memo ?? string.Empty;
                                    entity.RtProcessed = false;

                                    saveQueue.Add(entity);
                                }
                                else if (entity.LastUpdatedTime < item.MetaData.LastUpdatedTime)
                                {
                                    countUpdated++;

                                    // The same fields as the create branch are copied, except
                                    // QuickBooksId, which already matches, and RtProcessed, which
                                    // keeps its stored value.
                                    decimal.TryParse(item.Balance, out decimal balance);
                                    entity.Balance = balance;
                                    entity.CreateTime = item.MetaData.CreateTime;
                                    entity.Customer = item.CustomerRef?.name ?? string.Empty;
                                    entity.CustomerId = CustID;
                                    entity.DocNumber = item.DocNumber ?? string.Empty;
                                    entity.DueDate = item.DueDate ?? string.Empty;
                                    entity.LastUpdatedTime = item.MetaData.LastUpdatedTime ?? DateTime.Now;
                                    int.TryParse(item.SyncToken, out var syncTok);
                                    entity.SyncToken = syncTok;
                                    decimal.TryParse(item.TotalAmt, out decimal totalAmt);
                                    entity.TotalAmt = totalAmt;
                                    entity.TxnDate = item.TxnDate ?? string.Empty;
                                    entity.Memo = item.Memo ?? string.Empty;

                                    saveQueue.Add(entity);
                                }
                                else
                                {
                                    countUnchanged++;
                                }

                                // Only payments not yet posted that carry a positive customer id
                                // go on to AR posting. All others, including processed ones, add
                                // to countNullEntity.
                                if (entity != null && !entity.IsNullEntity && entity.RtProcessed == false &&
                                    entity.CustomerId > 0)
                                {
                                    // A sync-history row whose TxnID equals the payment's
                                    // QuickBooks id as text means the payment was already handled,
                                    // so it is only flagged and no AR change is made.
                                    var syncMatch = syncList.FirstOrDefault(es => es.TxnID == entity.QuickBooksId.ToString());

                                    if (syncMatch != null)
                                    {
                                        countProcessed++;

                                        entity.RtProcessed = true;

                                        // A new or updated payment is already in the queue; this
                                        // check keeps it from being added twice.
                                        if (!saveQueue.Contains(entity))
                                        {
                                            saveQueue.Add(entity);
                                        }
                                    }
                                    else
                                    {
                                        // The QuickBooks customer id stored on the payment selects
                                        // the customer-master view model that holds its
                                        // RtCustomerCode mapping.
                                        var qbCustomerRec = qbCustomerList.FirstOrDefault(t =>
                                            t.QuickBookId == entity.CustomerId);

                                        // Allows at most one auto-match attempt per payment. Once
                                        // it is false, a second pass that still finds no RT
                                        // customer ends the loop, so the loop runs at most twice.
                                        var qbMatch = true;

                                        while (true)
                                        {
                                            // A positive RtCustomerCode means the QuickBooks
                                            // customer is already mapped to an RT customer; 0 or
                                            // less means it is unmapped.
                                            if (qbCustomerRec != null && qbCustomerRec.RtCustomerCode > 0)
                                            {
                                                var rtCustomer = rtCustomers.FirstOrDefault(c =>
                                                    c.CustomerCode == qbCustomerRec.RtCustomerCode);

                                                if (rtCustomer != null && !rtCustomer.IsNullEntity)
                                                {
                                                    // Payments are posted as the full TotalAmt, whatever
                                                    // the Balance value is.
                                                    var paymentAmount = entity.TotalAmt;

                                                    var arAudit = ArAudit.Create(GlobalPM.Instance.PersistenceManager,
                                                        rtCustomer.CustomerCode, LoggingService.Instance, GlobalPM.Instance.LoggingLevel);

                                                    arAudit.CompanyCode = QBCredential.CompanyCode;
                                                    arAudit.InitialBalance = rtCustomer.ARBalance;
                                                    arAudit.ChargeAmount = decimal.Zero;
                                                    arAudit.PaymentAmount = paymentAmount;
                                                    // Payment-only entries have no charge, so the
                                                    // balance simply falls by the payment. Example: an
                                                    // ARBalance of 250 and a TotalAmt of 100 give a
                                                    // ResultingBalance of 150.
                                                    arAudit.ResultingBalance = arAudit.InitialBalance + arAudit.ChargeAmount - arAudit.PaymentAmount;
                                                    arAudit.InvGroupId = invGroupId;
                                                    arAudit.WorkstationId = workstationId;
                                                    arAudit.EmployeeId = employeeId;
                                                    arAudit.CustomerCode = rtCustomer.CustomerCode;
                                                    // The entry is not tied to a sales transaction;
                                                    // NonTransTypeId below marks it as a payment
                                                    // instead.
                                                    arAudit.TransactionId = null;
                                                    arAudit.LocalTimeStamp = DateTime.Now;
                                                    arAudit.NonTransTypeId = (int)ArNonTransTypeEnum.Payment;

                                                    // The customer's balance is updated in memory here
                                                    // and only written when the queue is saved at the
                                                    // end.
                                                    rtCustomer.ARBalance = arAudit.ResultingBalance;

                                                    if (!saveQueue.Contains(arAudit))
                                                    {
                                                        saveQueue.Add(arAudit);
                                                    }

                                                    if (!saveQueue.Contains(rtCustomer))
                                                    {
                                                        saveQueue.Add(rtCustomer);
                                                    }

                                                    // Marking the payment processed stops a later run
                                                    // from posting it again, once the queue has been
                                                    // saved.
                                                    entity.RtProcessed = true;

                                                    if (!saveQueue.Contains(entity))
                                                    {
                                                        saveQueue.Add(entity);
                                                    }

                                                    // This counts payments posted to AR in this run,
                                                    // meaning payments that were unprocessed until now.
                                                    countUnprocessed++;
                                                }
                                                else if (!string.IsNullOrWhiteSpace(item.CustomerRef?.value) && qbMatch)
                                                {
                                                    qbMatch = false;

                                                    countAutoCustomerMatch++;

                                                    qbCustomerRec = qbCustomerList.FirstOrDefault(t =>
                                                        t.QuickBookId?.ToString() == item.CustomerRef.value);

                                                    if (qbCustomerRec == null)
                                                    {
                                                        // On the next pass qbCustomerRec is null, so the
                                                        // check after the if block counts the payment as an
                                                        // invalid customer and leaves the loop.
                                                        continue; // counted below as an invalid customer
                                                    }

                                                    var custMapping = new QBCustomerMappingViewModel(qbCustomerRec);
                                                    
                                                    custMapping.CustomerId = qbCustomerRec.Id;
                                                    
                                                    // AutoMatchRtCustomer picks an RT customer code for
                                                    // this QuickBooks customer. Both the view model and
                                                    // the master entity receive it, so the retry below
                                                    // and the saved mapping agree.
                                                    var matchRtCustomerCode = AutoMatchRtCustomer(custMapping);

                                                    qbCustomerRec.RtCustomerCode = matchRtCustomerCode;

                                                    var qbMaster = _qbCustomers.FirstOrDefault(t => t.CustomerId == qbCustomerRec.Id);

                                                    if (qbMaster != null && !qbMaster.IsNullEntity)
                                                    {
                                                        qbMaster.RtCustomerCode = matchRtCustomerCode;

                                                        if (!saveQueue.Contains(qbMaster))
                                                        {
                                                            saveQueue.Add(qbMaster);
                                                        }
                                                    }

                                                    // Runs the loop again with the new mapping. Because
                                                    // qbMatch is now false, a second failure ends up in
                                                    // the invalid-customer branch.
                                                    continue;
                                                }
                                                else
                                                {
                                                    countInvalidCustomer++;
                                                }

                                                // Reached after a successful posting or an
                                                // invalid-customer count; either way the payment is
                                                // finished.
                                                break;
                                            }

                                            // This point is reached when there is no
                                            // customer-master record or when it has no positive
                                            // RtCustomerCode mapping.
                                            if (qbCustomerRec == null)
                                            {
                                                countInvalidCustomer++;
                                                break;
                                            }

                                            // An unmapped record is auto-matched only once, and
                                            // only when the pulled CustomerID parsed to a positive
                                            // value. Otherwise the payment is left unposted and is
                                            // not counted as invalid.
                                            if (CustID <= 0 || !qbMatch)
                                            {
                                                break;
                                            }

                                            // Auto-matches an unmapped customer using its own
                                            // record, then loops back so that a positive result is
                                            // posted on the second pass.
                                            qbMatch = false;
                                            countAutoCustomerMatch++;

                                            var custMappingById = new QBCustomerMappingViewModel(qbCustomerRec);

                                            custMappingById.CustomerId = qbCustomerRec.Id;

                                            var matchRtCustomerCodeById = AutoMatchRtCustomer(custMappingById);

                                            qbCustomerRec.RtCustomerCode = matchRtCustomerCodeById;

                                            // The master entity is found by its CustomerId
                                            // matching the view model's Id; if none is found, only
                                            // the in-memory view model holds the new code.
                                            var qbMasterById = _qbCustomers.FirstOrDefault(t => t.CustomerId == qbCustomerRec.Id);

                                            if (qbMasterById != null && !qbMasterById.IsNullEntity)
                                            {
                                                qbMasterById.RtCustomerCode = matchRtCustomerCodeById;

                                                if (!saveQueue.Contains(qbMasterById))
                                                {
                                                    saveQueue.Add(qbMasterById);
                                                }
                                            }
                                        }
                                    }
                                }
                                else
                                {
                                    countNullEntity++;
                                }

                                // The credential's time is overwritten for every item, so it ends
                                // as the last item's update time in list order, which may be null.
                                // With an empty pull it is not changed or queued.
                                QBCredential.LastPaymentTime = item.MetaData.LastUpdatedTime;
                                if (!saveQueue.Contains(QBCredential))
                                {
                                    saveQueue.Add(QBCredential);
                                }
                            }

                            results += $"{Environment.NewLine}Count New: {countNew}" +
                                       $"{Environment.NewLine}Count Updated: {countUpdated}" +
                                       $"{Environment.NewLine}Count Unchanged: {countUnchanged}" +
                                       $"{Environment.NewLine}Count Processed: {countProcessed}" +
                                       $"{Environment.NewLine}Count Unprocessed: {countUnprocessed}" +
                                       $"{Environment.NewLine}Count Auto Match Customer: {countAutoCustomerMatch}" +
                                       $"{Environment.NewLine}Count Invalid Customer: {countInvalidCustomer}" +
                                       $"{Environment.NewLine}Count Null Entity: {countNullEntity}";

                            // Nothing is saved when the queue is empty. Otherwise new and updated
                            // payments, AR audits, customer balances, customer-master mappings and
                            // the credential are written in one call.
                            if (saveQueue.Count > 0)
                            {
                                LoggingService.Instance.LogTrace("PullPayments", "Saving Changes.",
                                    GlobalPM.Instance.LoggingLevel);

                                GlobalPM.Instance.PersistenceManager.SaveChanges(saveQueue);
                            }
                        }

                        // The loaded customer entities are removed from the PersistenceManager
                        // after the save, so the next run starts from freshly queried rows.
                        GlobalPM.Instance.PersistenceManager.RemoveEntities(rtCustomers);
                        GlobalPM.Instance.PersistenceManager.RemoveEntities(_qbCustomers);

                            LoggingService.Instance.LogTrace("PullPayments", results, GlobalPM.Instance.LoggingLevel);
                    }
                }
                catch (Exception ex)
                {
                       // Any failure in the pull is logged with the core exception info and its
                       // message is added to the actions text. Nothing is rethrown, so the caller
                       // continues.
                       LoggingService.Instance.LogException(ex, GlobalPM.Instance.ExCoreInfo);
                       
                    actions += $"{Environment.NewLine}GetUnpaidPayments Exception: {ex.Message}";
                }
            }

            // Runs whether or not the pull was enabled or succeeded.
            LoggingService.Instance.LogTrace("PullPayments", actions, GlobalPM.Instance.LoggingLevel);
        }
    }
}
