/*
 * Pulls unpaid invoices changed since a stored watermark from the online accounting service and
 * mirrors each one into QB_UnPaidInvoice rows, inserting new ones and refreshing stale ones.
 * Before the loop it loads lookup data once: QB customer and invoice sync-history entities copied
 * into view models, all RT customers, the "rtadmin" employee id, an InvGroup id and a workstation
 * in that group. Inside the loop, unprocessed invoices that look like finance charges are posted
 * to the matching RT customer as AR audit records when finance-charge sync is on. Every changed
 * entity, including the credential with its advanced watermark, is queued in one list and saved in
 * a single SaveChanges call.
 */
using EntityServices.DTO;
using EntityServices.Services;
using EntityServices.Utilities;
using IdeaBlade.Persistence;
using IdeaBlade.Persistence.Rdb;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using QBCls;
using QBCls.Models;
using RT2_5.Models;
using RT2_5.Models.Interfaces;
using RT2_5.Models.Unmapped;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Security.Cryptography;
using EntityServices.Models;
using EntityServices.ViewModels;
using DevExpress.XtraEditors;
using Customer = RT2_5.Models.Customer;

namespace RT_QBOnlineLink
{
    public sealed partial class GlobalQB
    {
        public void GetUnpaidInvoices()
        {
            string logMessage = String.Empty;
            if (!QBCredential.SyncFromAppUnpaidInvoice)
            {
                LoggingService.Instance.LogTrace("SyncUnpaidInvoice", logMessage, GlobalPM.Instance.LoggingLevel);
                return;
            }

            try
            {
                // With no stored watermark the pull starts at midnight today, so older changes are
                // not fetched on a first run.
                DateTime updatedSince = QBCredential.LastUnpaidInvoiceTime ?? DateTime.Today;

                Stopwatch stopWatchTime = Stopwatch.StartNew();
                var unpaidInvoices = QBInvoice.Get_Invoice(updatedSince, QBCredentialVM);
                stopWatchTime.Stop();
                LoggingService.Instance.LogTrace("SyncUnpaidInvoice", $"Unpaid Invoices - Retrieved {unpaidInvoices?.Count ?? 0} Unpaid Invoices. Since '{updatedSince}'. Time Taken: {stopWatchTime.Elapsed.TotalMilliseconds}ms", GlobalPM.Instance.LoggingLevel);

                // Collects every entity changed during the run so that one SaveChanges call at the
                // end persists them together; the Contains checks below keep an entity from being
                // queued twice.
                EntityList<Entity> entitiesToSave = new EntityList<Entity>();

                EntityList<Customer> lsCustomers = new EntityList<Customer>();

                List<QB_CustomerMasterViewModel> lsQBCustomers = new List<QB_CustomerMasterViewModel>();

                List<QB_SyncHistoryViewModel> lsQBSyncHistory = new List<QB_SyncHistoryViewModel>();

                // An invoice counts as a finance charge only if its DocNumber starts with this
                // prefix and its memo equals this text exactly (case-sensitive).
                string DocNumberStarts = "FC";
                string InvoiceMemo = "Finance Charge";

                // These ids stay 0 when their lookup finds nothing, and 0 is what is then passed
                // into the AR audit parameters.
                long EmployeeId = 0;
                long InvGroupId = 0;
                long WorkstationId = 0;

                using (QB_CustomerMasterService qbCustomerMasterService = new QB_CustomerMasterService())
                {
                    IRdbQuery RdbQryQBCust = new RdbQuery(typeof(QB_CustomerMaster));

                    EntityList<QB_CustomerMaster> qbCustomerEntities = qbCustomerMasterService.ToEntityList(GlobalPM.Instance.PersistenceManager, LoggingService.Instance, RdbQryQBCust, GlobalPM.Instance.GetQueryStrategy(), GlobalPM.Instance.LoggingLevel);

                    if (qbCustomerEntities?.Count > 0)
                    {
                        foreach (var itemQBCustomer in qbCustomerEntities)
                        {
                            QB_CustomerMasterViewModel qb_CustomerMasterViewModel = new QB_CustomerMasterViewModel(itemQBCustomer);

                            lsQBCustomers.Add(qb_CustomerMasterViewModel);
                        }
                    }

                    // The QB customer entities are removed from the persistence manager once they
                    // are copied into view models, so the lookups below use the copies only.
                    GlobalPM.Instance.PersistenceManager.RemoveEntities(qbCustomerEntities);
                }

                using (CustomerService customerService = new CustomerService())
                {
                    IRdbQuery rdbQryCustomer = new RdbQuery(typeof(Customer));

                    // All RT customers are loaded up front so the finance-charge step can find a
                    // customer in memory by CustomerCode.
                    lsCustomers = customerService.ToEntityList(GlobalPM.Instance.PersistenceManager, LoggingService.Instance, rdbQryCustomer, GlobalPM.Instance.GetQueryStrategy(), GlobalPM.Instance.LoggingLevel);

                }

                using (QB_SyncHistoryService qbSyncHistoryService = new QB_SyncHistoryService())
                {
                    IRdbQuery RdbQryQBSyncH = new RdbQuery(typeof(QB_SyncHistory));

                    // Only sync-history rows of type "Invoice" are loaded; their TxnID values mark
                    // invoices that already have a finance charge in RT.
                    RdbQryQBSyncH.AddClause(QB_SyncHistoryDataRow.TypeEntityColumn, EntityQueryOp.EQ, "Invoice");

                    EntityList<QB_SyncHistory> qB_SyncHistories = qbSyncHistoryService.ToEntityList(GlobalPM.Instance.PersistenceManager, LoggingService.Instance, RdbQryQBSyncH, GlobalPM.Instance.GetQueryStrategy(), GlobalPM.Instance.LoggingLevel);

                    if (qB_SyncHistories?.Count > 0)
                    {
                        foreach (var itemQBSyncHistory in qB_SyncHistories)
                        {
                            lsQBSyncHistory.Add(new QB_SyncHistoryViewModel(itemQBSyncHistory));
                        }
                    }

                    // As with the customer master, the entities are removed once their view-model
                    // copies exist.
                    GlobalPM.Instance.PersistenceManager.RemoveEntities(qB_SyncHistories);
                }

                using (EmployeeService hsEmployees = new EmployeeService())
                {
                    IRdbQuery rdbEmployee = new RdbQuery(typeof(Employee));
                    rdbEmployee.AddClause(EmployeeDataRow.UserNameEntityColumn, EntityQueryOp.EQ, "rtadmin");
                    Employee employee = hsEmployees.ToEntityList(GlobalPM.Instance.PersistenceManager, LoggingService.Instance, rdbEmployee, GlobalPM.Instance.GetQueryStrategy(), GlobalPM.Instance.LoggingLevel)?.FirstOrDefault();
                    if (employee != null && !employee.IsNullEntity)
                    {
                        EmployeeId = employee.EmployeeId;
                    }
                }

                using (InvGroupService hsInvGroup = new InvGroupService())
                {
                    IRdbQuery rdbInvGroup = new RdbQuery(typeof(InvGroup));
                    // No filter is applied, so the id comes from whichever InvGroup the query
                    // returns first.
                    InvGroup invGroup = hsInvGroup.ToEntityList(GlobalPM.Instance.PersistenceManager, LoggingService.Instance, rdbInvGroup, GlobalPM.Instance.GetQueryStrategy(), GlobalPM.Instance.LoggingLevel)?.FirstOrDefault();
                    if (invGroup != null && !invGroup.IsNullEntity)
                    {
                        InvGroupId = invGroup.InvGroupId;
                    }
                }

                using (WorkstationService hsWork = new WorkstationService())
                {
                    IRdbQuery rdbWork = new RdbQuery(typeof(Workstation));
                    // If no InvGroup was found this filters on group id 0.
                    rdbWork.AddClause(WorkstationDataRow.InvGroupIdEntityColumn, EntityQueryOp.EQ, InvGroupId);

                    Workstation Workstation = hsWork.ToEntityList(GlobalPM.Instance.PersistenceManager, LoggingService.Instance, rdbWork, GlobalPM.Instance.GetQueryStrategy(), GlobalPM.Instance.LoggingLevel)?.FirstOrDefault();

                    if (Workstation != null && !Workstation.IsNullEntity)
                    {
                        WorkstationId = Workstation.WorkstationId;
                    }
                }

                using (QB_UnPaidInvoiceService qbUnPaidInvoiceService = new QB_UnPaidInvoiceService())
                {
                    var searchData = new QB_UnPaidInvoiceSearchDTO(QBCredential.CompanyCode);

                    // Existing unpaid-invoice rows for the company code are loaded once, and each
                    // pulled invoice is matched against this list in memory.
                    EntityList<QB_UnPaidInvoice> existingUnPaidInvoices = qbUnPaidInvoiceService.SearchBy(GlobalPM.Instance.PersistenceManager, searchData, LoggingService.Instance, GlobalPM.Instance.GetQueryStrategy(), GlobalPM.Instance.LoggingLevel);

                    int insertCount = 0;
                    int updateCount = 0;
                    int skippedCount = 0;

                    foreach (var queryData in unpaidInvoices)
                    {
                        int quickbookId = 0;

                        // An Id that is not numeric leaves quickbookId at 0, and the lookup then
                        // matches a stored row whose QuickBookId is 0, if one exists.
                        int.TryParse(queryData.Id, out quickbookId);
                        //Look for existing record.
                        QB_UnPaidInvoice qbUnPaidInvoice = existingUnPaidInvoices.Find(x => x.QuickBookId == quickbookId);

                        if (qbUnPaidInvoice == null || qbUnPaidInvoice.IsNullEntity)
                        {
                            insertCount++;
                            // A new row is created for the company code and filled from the pulled
                            // invoice; text amounts and ids that fail to parse are stored as 0.
                            qbUnPaidInvoice = QB_UnPaidInvoice.Create(GlobalPM.Instance.PersistenceManager, QBCredential.CompanyCode, LoggingService.Instance, GlobalPM.Instance.LoggingLevel);

                            decimal balance = 0;
                            decimal.TryParse(queryData.Balance, out balance);
                            qbUnPaidInvoice.Balance = balance;

                            qbUnPaidInvoice.CreateTime = queryData.MetaData.CreateTime;

                            qbUnPaidInvoice.Customer = queryData.CustomerRef;

                            int queryDataCustomerid = 0;
                            int.TryParse(queryData.CustomerID, out queryDataCustomerid);
                            qbUnPaidInvoice.CustomerID = queryDataCustomerid;

                            qbUnPaidInvoice.DocNumber = queryData.DocNumber;

                            qbUnPaidInvoice.DueDate = queryData.DueDate;

                            qbUnPaidInvoice.LastUpdatedTime = queryData.MetaData.LastUpdatedTime;

                            qbUnPaidInvoice.QuickBookId = quickbookId;

                            int syncId = 0;
                            int.TryParse(queryData.SyncToken, out syncId);
                            qbUnPaidInvoice.SyncToken = syncId;

                            decimal totalAmt = 0;
                            decimal.TryParse(queryData.TotalAmt, out totalAmt);
                            qbUnPaidInvoice.TotalAmt = totalAmt;

                            qbUnPaidInvoice.TxnDate = queryData.TxnDate;

                            qbUnPaidInvoice.Memo = queryData.Memo;

                            // New rows start unprocessed so the finance-charge step below looks at
                            // them.
                            qbUnPaidInvoice.RtProcessed = false;

                            entitiesToSave.Add(qbUnPaidInvoice);
                        }
                        else
                        {
                            //Last Update time on QB is greater than updated time on RT_Data.
                            if (qbUnPaidInvoice.LastUpdatedTime < queryData.MetaData.LastUpdatedTime)
                            {
                                // Update runs only when the service's copy is newer: stored 10:00
                                // and pulled 10:05 refreshes the row, while equal times count as
                                // unchanged. RtProcessed is not reset here, so an already
                                // processed row stays processed after the refresh.
                                updateCount++;

                                decimal balance = 0;
                                decimal.TryParse(queryData.Balance, out balance);
                                qbUnPaidInvoice.Balance = balance;

                                qbUnPaidInvoice.CreateTime = queryData.MetaData.CreateTime;

                                qbUnPaidInvoice.Customer = queryData.CustomerRef;

                                int queryDataCustomerid = 0;
                                int.TryParse(queryData.CustomerID, out queryDataCustomerid);
                                qbUnPaidInvoice.CustomerID = queryDataCustomerid;

                                qbUnPaidInvoice.DocNumber = queryData.DocNumber;

                                qbUnPaidInvoice.DueDate = queryData.DueDate;

                                qbUnPaidInvoice.LastUpdatedTime = queryData.MetaData.LastUpdatedTime;

                                int syncId = 0;
                                int.TryParse(queryData.SyncToken, out syncId);
                                qbUnPaidInvoice.SyncToken = syncId;

                                decimal totalAmt = 0;
                                decimal.TryParse(queryData.TotalAmt, out totalAmt);
                                qbUnPaidInvoice.TotalAmt = totalAmt;

                                qbUnPaidInvoice.TxnDate = queryData.TxnDate;

                                qbUnPaidInvoice.Memo = queryData.Memo;

                                entitiesToSave.Add(qbUnPaidInvoice);
                            }
                            else
                            {
                                skippedCount++;
                            }
                        }

                        //Check if the update date on QB is greater than Last Sync Date so we can update that on the QB Credential
                        if ((QBCredential.LastUnpaidInvoiceTime ?? DateTime.MinValue) < queryData.MetaData.LastUpdatedTime)
                        {
                            // The watermark moves to the newest LastUpdatedTime seen. If pulled
                            // invoices carry 09:00 and then 11:00, it ends at 11:00, and the next
                            // run passes that as updatedSince. A null watermark compares as
                            // DateTime.MinValue, so the first invoice always sets it.
                            QBCredential.LastUnpaidInvoiceTime = queryData.MetaData.LastUpdatedTime;
                            if (!entitiesToSave.Contains(QBCredential))
                            {
                                // The credential is queued once so the new watermark is saved with
                                // the rest.
                                entitiesToSave.Add(QBCredential);
                            }
                        }

                        //process the Unpaid Invoices used for syncing finance charges
                        if (qbUnPaidInvoice != null
                            && !qbUnPaidInvoice.IsNullEntity
                            && qbUnPaidInvoice.RtProcessed != true
                            && qbUnPaidInvoice.CustomerID > 0
                            && QBCredential.SyncFinanceCharges)
                        {
                            // A sync-history entry whose TxnID equals the invoice's QuickBookId
                            // means the charge is already in RT. The row is then only marked
                            // processed so no second AR audit record is created.
                            var existingSyncId = lsQBSyncHistory.FirstOrDefault(f => f.TxnID.Equals(qbUnPaidInvoice.QuickBookId));

                            if (existingSyncId != null)
                            {
                                qbUnPaidInvoice.RtProcessed = true;
                                if (!entitiesToSave.Contains(qbUnPaidInvoice))
                                {
                                    entitiesToSave.Add(qbUnPaidInvoice);
                                }

                                // Nothing else in the iteration remains to run for an invoice
                                // already in sync history.
                                continue;
                            }
                            else //we didnt find this finance charge in our syn history so lets sync with rt
                            {
                                //check if invoice is a FC and memo is Finance Charge
                                if (qbUnPaidInvoice.DocNumber?.StartsWith(DocNumberStarts) == true
                                    && InvoiceMemo.Equals(qbUnPaidInvoice.Memo))
                                {
                                    //cross check if customer exists in QB Customer Master
                                    var qbCustomer = lsQBCustomers.FirstOrDefault(f => f.QuickBookId.Equals(qbUnPaidInvoice.CustomerID));

                                    if (qbCustomer != null
                                        && qbCustomer.RtCustomerCode > 0)
                                    {
                                        //search if customer code exists in rt
                                        Customer customer = lsCustomers.FirstOrDefault(f => f.CustomerCode.Equals(qbCustomer.RtCustomerCode));

                                        if (customer != null
                                            && !customer.IsNullEntity)
                                        {
                                            // The whole invoice total becomes the charge, with 0
                                            // used when TotalAmt is null. For example, a 12.50
                                            // invoice creates an AR audit record with ChargeAmount
                                            // 12.50 and PaymentAmount 0.
                                            var finChargeAmt = qbUnPaidInvoice.TotalAmt ?? 0M;
                                            ArAuditParams arAuditParams = new ArAuditParams(GlobalPM.Instance.PersistenceManager, customer, LoggingService.Instance);
                                            arAuditParams.ChargeAmount = finChargeAmt;
                                            arAuditParams.PaymentAmount = 0.00M;
                                            arAuditParams.InvGroupId = InvGroupId;
                                            arAuditParams.WorkstationId = WorkstationId;
                                            arAuditParams.EmployeeId = EmployeeId;
                                            arAuditParams.LoggingLevel = GlobalPM.Instance.LoggingLevel;
                                            arAuditParams.ArNonTransType = (int)ArNonTransTypeEnum.FinanceCharge;
                                            // The audit record is built from the customer and
                                            // these parameters; its ResultingBalance is then
                                            // copied onto the customer so the stored AR balance
                                            // matches the new audit entry.
                                            ArAudit arAudit = ArAuditUtility.CreateArAuditRecord(arAuditParams);

                                            // The updated balance is saved together with the audit
                                            // record, since both are queued in the same list.
                                            customer.ARBalance = arAudit.ResultingBalance;

                                            if (!entitiesToSave.Contains(arAudit))
                                            {
                                                entitiesToSave.Add(arAudit);
                                            }

                                            if (!entitiesToSave.Contains(customer))
                                            {
                                                entitiesToSave.Add(customer);
                                            }

                                            // Only a successful posting marks the finance charge
                                            // processed, which keeps it from being charged again
                                            // on later runs.
                                            qbUnPaidInvoice.RtProcessed = true;

                                            if (!entitiesToSave.Contains(qbUnPaidInvoice))
                                            {
                                                entitiesToSave.Add(qbUnPaidInvoice);
                                            }
                                        }
                                    }
                                }
                                else
                                {
                                    // Invoices that are not finance charges are marked processed
                                    // so this step ignores them from now on.
                                    qbUnPaidInvoice.RtProcessed = true;
                                    if (!entitiesToSave.Contains(qbUnPaidInvoice))
                                    {
                                        entitiesToSave.Add(qbUnPaidInvoice);
                                    }
                                }
                            }
                        }
                    }

                    // Inserted, updated and unchanged counts add up to the number pulled, because
                    // each invoice increments exactly one of them.
                    string message = $"Unpaid Invoices Pulled From QB: {unpaidInvoices.Count}" +
                        $"{Environment.NewLine}Count New: {insertCount}" +
                        $"{Environment.NewLine}Count Updated: {updateCount}" +
                        $"{Environment.NewLine}Count Unchanged: {skippedCount}";

                    LoggingService.Instance.LogTrace("SyncUnpaidInvoice", message, GlobalPM.Instance.LoggingLevel);

                    // SaveChanges is called only when something was queued, so a run with no
                    // changes writes nothing.
                    if (entitiesToSave.Count > 0)
                    {
                        GlobalPM.Instance.PersistenceManager.SaveChanges(entitiesToSave);
                    }
                }

                // Customers are removed from the persistence manager only after the save, since
                // some of them may have had their ARBalance changed and been queued.
                GlobalPM.Instance.PersistenceManager.RemoveEntities(lsCustomers);
            }
            catch (Exception ex)
            {
                // Any failure, including a failed save, is logged here, and no entities are saved
                // after the point of failure.
                LoggingService.Instance.LogException(ex, GlobalPM.Instance.ExCoreInfo);
                logMessage = $"{Environment.NewLine}GetUnpaidInvoices Exception: {ex.Message}";
            }

            // On success logMessage is still empty; after an exception it holds the exception
            // text.
            LoggingService.Instance.LogTrace("SyncUnpaidInvoice", logMessage, GlobalPM.Instance.LoggingLevel);
        }

    }
}
