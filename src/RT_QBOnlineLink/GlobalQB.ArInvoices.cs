/*
 * Pushes receivable rows from the customer AR view to the accounting service as credit memos or
 * invoices, and records each accepted push in the sync-history table so the same transaction
 * number is not sent twice. Both sync methods take the same path: look up history by type and
 * transaction number, clear the shared retData and ItemInfo buffers, resolve the customer, build
 * the item string, fill retData with header fields, call the create API, then queue a history
 * entity and save it at the ToReturn label. Failures at each step go to the error log through
 * QB_SyncRPC instead of being thrown. retData, ItemInfo, CustomerID, TxnID and SyncToken are
 * instance fields that each call resets or overwrites, so calls on one instance must not overlap.
 */
using DevExpress.XtraEditors;
using EntityServices.DTO;
using EntityServices.Services;
using EntityServices.Utilities;
using EntityServices.ViewModels;
using IdeaBlade.Persistence;
using QBCls;
using QBCls.Models;
using RT2_5.Models;
using RT2_5.Models.RpcClasses;
using RT2_5.Models.Unmapped.QbXml;
using RT_CoreUi;
using RT_QBOnlineLink.HelperClass;
using RT_QBOnlineLink.Properties;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text;
using System.Windows.Forms;
using System.Xml.Serialization;

namespace RT_QBOnlineLink
{
    public sealed partial class GlobalQB
    {
        /// <summary>
        /// Sends one AR row as a credit memo. It returns nothing and writes its own trace at the
        /// end, unlike SyncARInvoice, which hands its log text back to the caller.
        /// </summary>
        private void SyncARCM(viewQuickBooksCustomerArViewModel dr)
        {
            // Collects messages from every branch, including the catch block, and is traced once
            // after the try.
            var LogString = string.Empty;
            try
            {
                // Holds the entities for the single SaveChanges at ToReturn. Only the success
                // branch adds to it, so every failure path saves nothing.
                var entityList = new EntityList<Entity>();

                //Check Duplicate
                var type = "CreditMemo";
                // The transaction number and the type "CreditMemo" together form the duplicate
                // key. The success branch stores the same pair in the history row.
                var pkId = dr.TransactionNumber;
                using (var serv = new QB_SyncHistoryService())
                {
                    var searchDTO = new QB_SyncHistorySearchDTO(QBCredential.CompanyCode);
                    searchDTO.Type = type;
                    searchDTO.PkId = pkId;
                    var checkDup = serv.SearchBy(GlobalPM.Instance.PersistenceManager, searchDTO, LoggingService.Instance, GlobalPM.Instance.GetQueryStrategy(), GlobalPM.Instance.LoggingLevel);
                    // A row already in history jumps to ToReturn with an empty entityList, so
                    // nothing is saved and nothing is logged.
                    if (checkDup != null && checkDup.Any())
                        goto ToReturn;
                }

                // These are shared fields. Entries left over from a previous transaction would
                // otherwise go out with this one.
                retData.Clear();
                ItemInfo.Clear();

                //Check Customer
                var customer = new QB_ApiCustomerInfo(dr);
                // CheckCustomer fills CustomerID through ref, and the success path later sends
                // that value as CustomerRefID.
                var checkCustomer = CheckCustomer(customer, ref CustomerID);
                if (!checkCustomer.IsMatch)
                {
                    LogString += Environment.NewLine + $"CreditMemo, Transaction '{dr.TransactionNumber}' Customer Check Failed. Error: {checkCustomer.ErrorMsg}";
                    var qbError = new QBErrorInfo("Customer Error: " + checkCustomer.ErrorMsg) { CompanyCode = GlobalPM.Instance.CompanyCode, PkId = dr.TransactionNumber, Operation = type, Date = DateTime.Now, StoreName = dr.StoreName, DocNumber = dr.TransactionNumber, CustomerName = dr.CustomerFullName };
                    QB_SyncRPC.AddErrorLog_RPC(GlobalPM.Instance.PersistenceManager, qbError);
                }
                else
                {
                    //Check Item
                    var checkItem = ItemsARCMInfo(dr, ref ItemInfo, QBCredential.ItemId);
                    // The credit-memo item builder is ItemsARCMInfo. It writes into the shared
                    // ItemInfo builder, which is then sent as the "ItemsInfo" value.
                    if (!checkItem.IsMatch)
                    {
                        LogString += Environment.NewLine + $"CreditMemo, Transaction '{dr.TransactionNumber}' Item Check Failed. Error: {checkItem.ErrorMsg}";
                        var qbError = new QBErrorInfo("Item Error: " + checkItem.ErrorMsg) { CompanyCode = GlobalPM.Instance.CompanyCode, PkId = dr.TransactionNumber, Operation = type, Date = DateTime.Now, StoreName = dr.StoreName, DocNumber = dr.TransactionNumber, CustomerName = dr.CustomerFullName };
                        QB_SyncRPC.AddErrorLog_RPC(GlobalPM.Instance.PersistenceManager, qbError);
                    }
                    else
                    {
                        retData.Add("CustomerRefID", CustomerID);
                        retData.Add("ItemsInfo", ItemInfo.ToString());
                        if (dr.EndDate != null) retData.Add("TxnDate", StringTools.ConvertDate_QBFormat(dr.EndDate.Value.ToString()));
                        retData.Add("DocNumber", StringTools.RemoveSpecialCharacters(dr.TransactionNumber, "REFNUMBER"));
                        retData.Add("Memo", StringTools.RemoveSpecialCharacters(dr.TransactionNumber, "Memo"));
                        // The amount is sent as a positive plain number. For example, ArCharges of
                        // -1234.5 gives Abs 1234.5, then "1,234.50", then "1234.50" once commas
                        // and any minus sign are stripped. A null ArCharges gives "0.00".
                        retData.Add("TotalAmt", Math.Abs(dr.ArCharges.GetValueOrDefault()).ToString("N2", CultureInfo.InvariantCulture).Replace(",", "").Replace("-", ""));
                        // A credit memo requires a deposit account. Unlike the invoice path, a
                        // blank DepositId logs an error and exits before the API call.
                        if (!string.IsNullOrWhiteSpace(QBCredential.DepositId))
                        {
                            retData.Add("DepositToAccountRef", QBCredential.DepositId);
                        }
                        else
                        {
                            LogString += Environment.NewLine + $"CreditMemo, Transaction '{dr.TransactionNumber}' Deposit Account Must Be Set";
                            var qbError = new QBErrorInfo("Deposit Account Must Be Set") { CompanyCode = GlobalPM.Instance.CompanyCode, PkId = dr.TransactionNumber, Operation = type, Date = DateTime.Now, StoreName = dr.StoreName, DocNumber = dr.TransactionNumber, CustomerName = dr.CustomerFullName };
                            QB_SyncRPC.AddErrorLog_RPC(GlobalPM.Instance.PersistenceManager, qbError);
                            goto ToReturn;
                        }

                        // Create_CreditMemo returns "Done" on success and sets TxnID and SyncToken
                        // through ref. Any other return value is treated as error text.
                        var Response = QBCreditMemo.Create_CreditMemo(retData, ref TxnID, ref SyncToken, QBCredentialVM);
                        // A "Done" reply with an empty TxnID still counts as a failure, because
                        // the history row needs the remote id.
                        if (Response == "Done" && TxnID != "")
                        {
                            var Sync = QB_SyncHistory.Create(GlobalPM.Instance.PersistenceManager, QBCredential.CompanyCode, LoggingService.Instance, GlobalPM.Instance.LoggingLevel);
                            Sync.PkId = dr.TransactionNumber;
                            Sync.TxnID = TxnID;
                            Sync.SyncToken = Convert.ToInt32(SyncToken);
                            Sync.Type = type;
                            Sync.SyncAmount = dr.ArCharges.GetValueOrDefault();
                            Sync.StoreName = dr.StoreName;
                            Sync.CustomerName = dr.CustomerFullName;
                            Sync.VendorName = string.Empty;
                            Sync.DocNumber = dr.TransactionNumber;
                            Sync.SyncDate = dr.EndDate;
                            entityList.Add(Sync);
                            // Moves the last-AR-sync marker to this row's end date before the
                            // history entity is saved at ToReturn.
                            UpdateLastSyncArTime(dr.EndDate);
                        }
                        else
                        {
                            CheckArInvalidCustomerId(dr, Response);
                            LogString += Environment.NewLine + $"CreditMemo, Transaction '{dr.TransactionNumber}' Sync Failed. Error: {Response}";
                            // The raw request text is added to the trace next to the error so the
                            // rejected payload can be inspected.
                            LogString += Environment.NewLine + $"CreditMemo, Raw Request: {QBCreditMemo.QBRequest}";
                            var qbError = new QBErrorInfo("Sync Error: " + Response) { CompanyCode = GlobalPM.Instance.CompanyCode, PkId = dr.TransactionNumber, Operation = type, Date = DateTime.Now, StoreName = dr.StoreName, DocNumber = dr.TransactionNumber, CustomerName = dr.CustomerFullName };
                            QB_SyncRPC.AddErrorLog_RPC(GlobalPM.Instance.PersistenceManager, qbError);
                        }
                    }
                }

            // Shared exit for the duplicate, validation, failure and success paths. Only success
            // has queued an entity to save.
            ToReturn:

                if (entityList.Count > 0)
                {
                    GlobalPM.Instance.PersistenceManager.SaveChanges(entityList); //need save
                }

            }
            catch (Exception e)
            {
                // Exceptions are logged and swallowed here. Unlike SyncARInvoice, this method
                // writes no QB error-log entry for them.
                LoggingService.Instance.LogException(e, GlobalPM.Instance.ExCoreInfo, false);
                LogString += Environment.NewLine + $"SyncARCM Exception: {e.Message}";
            }

            // The trace is written only when some branch appended text, so a skipped duplicate
            // leaves no trace.
            if (!string.IsNullOrWhiteSpace(LogString))
            {
                LoggingService.Instance.LogTrace(LogString, GlobalPM.Instance.LoggingLevel);
            }
        }

        /// <summary>
        /// Creates a local customer-master record for an id from the accounting service and saves
        /// it at once in its own SaveChanges, returning that save result.
        /// </summary>
        private IdeaBlade.Persistence.SaveResult AddCustomerToRt(QB_ApiCustomerInfo customerInfo, string CusID)
        {
            // An id that does not parse leaves cusId at 0. For example, "abc" creates the master
            // record with id 0.
            int cusId; int.TryParse(CusID, out cusId);

            var customerMaster = QB_CustomerMaster.Create(GlobalPM.Instance.PersistenceManager, QBCredential.CompanyCode, cusId, LoggingService.Instance, GlobalPM.Instance.LoggingLevel);
            customerMaster.DisplayName = StringTools.RemoveSpecialCharacters(customerInfo.CustomerDisplayName, "Customer");
            customerMaster.Active = true;
            customerMaster.RtCustomerCode = customerInfo.RtCustomerCode;
            customerMaster.PrimaryPhone = customerInfo.CustomerPhone;
            customerMaster.PrimaryEmailAddr = customerInfo.CustomerEmail;
            // The given name comes from SyncFirstName, while the family name comes from
            // CustomerLastName.
            customerMaster.GivenName = customerInfo.SyncFirstName;
            customerMaster.FamilyName = customerInfo.CustomerLastName;
            customerMaster.CompanyName = customerInfo.CustomerCompany;
            customerMaster.PostalCode = customerInfo.CustomerZip;

            EntityList<Entity> entityList = new EntityList<Entity>();
            entityList.Add(customerMaster);
            return GlobalPM.Instance.PersistenceManager.SaveChanges(entityList);
        }

        /// <summary>
        /// Turns the XML blob on the row into a '^'-separated list of "Id=Amount" pairs appended to
        /// ItemInfos. For example, entries (5, 10) and (7, 1234.5) give "5=10.00^7=1,234.50".
        /// Unlike TotalAmt above, N2 keeps the thousands separator here.
        /// </summary>
        private QbCheckResult BuildInvoiceInfo(viewQuickBooksCustomerArViewModel dr, ref StringBuilder ItemInfos)
        {
            var check = new QbCheckResult();
            try
            {
                var serializer = new XmlSerializer(typeof(QbArInvoice));
                QbArInvoice InvoiceItemList = null;
                if (!string.IsNullOrWhiteSpace(dr.ArInvoiceBlob))
                {
                    using (var reader = new System.IO.StringReader(dr.ArInvoiceBlob))
                    {
                        InvoiceItemList = (QbArInvoice)serializer.Deserialize(reader);
                    }
                    if (InvoiceItemList?.ArInvoiceInfo != null && InvoiceItemList.ArInvoiceInfo.Length > 0)
                    {
                        foreach (var DtInfo in InvoiceItemList.ArInvoiceInfo.ToList())
                        {
                            // The separator choice looks at the whole builder, so if the caller
                            // passes a builder that already has text, even the first new pair gets
                            // a '^' prefix.
                            if (ItemInfos.ToString() == "")
                                ItemInfos.Append(DtInfo.Id + "=" + DtInfo.Amount.ToString("N2", CultureInfo.InvariantCulture));
                            else
                                ItemInfos.Append("^" + DtInfo.Id + "=" + DtInfo.Amount.ToString("N2", CultureInfo.InvariantCulture));
                        }
                    }
                }

                // A blank blob, or one with no ArInvoiceInfo entries, still counts as a match and
                // leaves ItemInfos unchanged.
                check.IsMatch = true;
                return check;
            }
            catch (Exception e)
            {
                LoggingService.Instance.LogException(e, GlobalPM.Instance.ExCoreInfo, false);
                // Errors are labelled "AccountInfoJournal". IsMatch is not set on this path, and
                // the message goes to both LogString and ErrorMsg.
                check.LogString += Environment.NewLine + $"AccountInfoJournal Exception: {e.Message}";
                check.ErrorMsg = "AccountInfoJournal Exception: " + e.Message;
                return check;
            }
        }

        /// <summary>
        /// Sends one AR row as an invoice and returns the collected log text. Errors are also
        /// traced under the "SyncDailySummary" category.
        /// </summary>
        private string SyncARInvoice(viewQuickBooksCustomerArViewModel dr)
        {
            var LogString = string.Empty;
            try
            {
                var entityList = new EntityList<Entity>();

                //Check Duplicate
                var type = "Invoice";
                var pkId = dr.TransactionNumber;
                using (var serv = new QB_SyncHistoryService())
                {
                    var searchDTO = new QB_SyncHistorySearchDTO(QBCredential.CompanyCode);
                    searchDTO.Type = type;
                    searchDTO.PkId = pkId;
                    var checkDup = serv.SearchBy(GlobalPM.Instance.PersistenceManager, searchDTO, LoggingService.Instance, GlobalPM.Instance.GetQueryStrategy(), GlobalPM.Instance.LoggingLevel);
                    if (checkDup != null && checkDup.Any())
                        goto ToReturn;
                }

                retData.Clear();
                ItemInfo.Clear();

                //Check Customer
                var customer = new QB_ApiCustomerInfo(dr);
                var checkCustomer = CheckCustomer(customer, ref CustomerID);
                // Unlike the credit-memo path, the check results' own log text is carried into the
                // returned string.
                LogString += checkCustomer.LogString;

                if (!checkCustomer.IsMatch)
                {
                    var qbError = new QBErrorInfo("Customer Error: " + checkCustomer.ErrorMsg) { CompanyCode = GlobalPM.Instance.CompanyCode, PkId = dr.TransactionNumber, Operation = type, Date = DateTime.Now, StoreName = dr.StoreName, DocNumber = dr.TransactionNumber, CustomerName = dr.CustomerFullName };
                    QB_SyncRPC.AddErrorLog_RPC(GlobalPM.Instance.PersistenceManager, qbError);
                    LoggingService.Instance.LogTrace("SyncDailySummary", $"Invoice Customer Error: {checkCustomer.ErrorMsg}", GlobalPM.Instance.LoggingLevel);
                }
                else
                {
                    //Check Item
                    var checkItem = ItemsARInfo(dr, ref ItemInfo, QBCredential.ItemId);
                    LogString += checkItem.LogString;

                    if (!checkItem.IsMatch)
                    {
                        var qbError = new QBErrorInfo("Item Error: " + checkItem.ErrorMsg) { CompanyCode = GlobalPM.Instance.CompanyCode, PkId = dr.TransactionNumber, Operation = type, Date = DateTime.Now, StoreName = dr.StoreName, DocNumber = dr.TransactionNumber, CustomerName = dr.CustomerFullName };
                        QB_SyncRPC.AddErrorLog_RPC(GlobalPM.Instance.PersistenceManager, qbError);
                        LoggingService.Instance.LogTrace("SyncDailySummary", $"Invoice Item Error: {checkItem.ErrorMsg}", GlobalPM.Instance.LoggingLevel);
                    }
                    else
                    {
                        retData.Add("CustomerRefID", CustomerID);
                        retData.Add("ItemsInfo", ItemInfo.ToString());
                        if (dr.EndDate != null)
                        {
                            retData.Add("TxnDate", StringTools.ConvertDate_QBFormat(dr.EndDate.Value.ToString()));
                            // A due date is sent only when EndDate is present and the ArDue30Days
                            // setting is on. It is EndDate plus 30 days, formatted the same way as
                            // TxnDate.
                            if (Settings.Default.ArDue30Days) retData.Add("DueDate", StringTools.ConvertDate_QBFormat(dr.EndDate.Value.AddDays(30).ToString()));
                        }
                        retData.Add("DocNumber", StringTools.RemoveSpecialCharacters(dr.TransactionNumber, "REFNUMBER"));
                        retData.Add("Memo", StringTools.RemoveSpecialCharacters(dr.TransactionNumber, "Memo"));
                        // For invoices the deposit account is optional: a blank DepositId just
                        // leaves the key out instead of stopping the sync.
                        if (!string.IsNullOrWhiteSpace(QBCredential.DepositId))
                        {
                            retData.Add("DepositToAccountRef", QBCredential.DepositId);
                        }

                        // No TotalAmt key is added on this path, unlike the credit memo.
                        var Response = QBInvoice.Create_Invoice(retData, ref TxnID, ref SyncToken, QBCredentialVM);
                        if (Response == "Done" && TxnID != "")
                        {
                            var Sync = QB_SyncHistory.Create(GlobalPM.Instance.PersistenceManager, QBCredential.CompanyCode, LoggingService.Instance, GlobalPM.Instance.LoggingLevel);
                            Sync.PkId = dr.TransactionNumber;
                            Sync.TxnID = TxnID;
                            Sync.SyncToken = Convert.ToInt32(SyncToken);
                            Sync.Type = type;
                            Sync.SyncAmount = dr.ArCharges.GetValueOrDefault();
                            Sync.StoreName = dr.StoreName;
                            Sync.CustomerName = dr.CustomerFullName;
                            Sync.VendorName = string.Empty;
                            Sync.DocNumber = dr.TransactionNumber;
                            Sync.SyncDate = dr.EndDate;
                            entityList.Add(Sync);
                            UpdateLastSyncArTime(dr.EndDate);
                        }
                        else
                        {
                            // A duplicate-document-number reply may be resolved by recording the
                            // existing remote invoice. If it is, those entities are saved in place
                            // of logging a sync error.
                            var errEntity = CheckArSyncError(dr, Response);
                            if (errEntity?.Count > 0)
                            {
                                entityList.AddRange(errEntity);
                            }
                            else
                            {
                                // Runs only when the duplicate case was not resolved, so a
                                // resolved duplicate logs no error.
                                CheckArInvalidCustomerId(dr, Response);
                                var qbError = new QBErrorInfo("Sync Error: " + Response) { CompanyCode = GlobalPM.Instance.CompanyCode, PkId = dr.TransactionNumber, Operation = type, Date = DateTime.Now, StoreName = dr.StoreName, DocNumber = dr.TransactionNumber, CustomerName = dr.CustomerFullName };
                                QB_SyncRPC.AddErrorLog_RPC(GlobalPM.Instance.PersistenceManager, qbError);
                                LoggingService.Instance.LogTrace("SyncDailySummary", $"Invoice Sync Error: {Response}", GlobalPM.Instance.LoggingLevel);
                            }
                        }
                    }
                }

            // Saves either the new history row or the row rebuilt from the duplicate reply.
            ToReturn:

                if (entityList.Count > 0)
                {
                    GlobalPM.Instance.PersistenceManager.SaveChanges(entityList); //need save
                }
            }
            catch (Exception e)
            {
                LoggingService.Instance.LogException(e, GlobalPM.Instance.ExCoreInfo, false);
                LogString += Environment.NewLine + $"SyncARInvoice Exception: {e.Message}";

                // Unlike SyncARCM, an exception here also writes a QB error-log entry, using the
                // literal operation "Invoice".
                var qbError = new QBErrorInfo("Exception: " + e.Message) { CompanyCode = GlobalPM.Instance.CompanyCode, PkId = dr.TransactionNumber, Operation = "Invoice", Date = DateTime.Now, StoreName = dr.StoreName, DocNumber = dr.TransactionNumber, CustomerName = dr.CustomerFullName };
                QB_SyncRPC.AddErrorLog_RPC(GlobalPM.Instance.PersistenceManager, qbError);
            }
            return LogString;
        }

        /// <summary>
        /// Reads a duplicate-document-number reply and, when it points to a remote invoice whose
        /// DocNumber matches, builds a history row for that invoice. Any other reply gives an empty
        /// list.
        /// </summary>
        private EntityList<Entity> CheckArSyncError(viewQuickBooksCustomerArViewModel dr, string Response)
        {
            var entityList = new EntityList<Entity>();
            if (Response.Contains("Duplicate Document Number Error"))
            {
                var res = Response;
                // These three replacements turn the reply into "doc,type,id". For example,
                // "...DocNumber=A100 is assigned to TxnType=Invoice with TxnId=55" becomes
                // "A100,Invoice,55".
                res = res.Replace("Duplicate Document Number Error : You must specify a different number. This number has already been used. DocNumber=", "");
                res = res.Replace(" is assigned to TxnType=", ",");
                res = res.Replace(" with TxnId=", ",");

                // The Length guards below turn missing parts into empty strings instead of
                // throwing.
                var errStrs = res.Split(',');
                var docNumber = errStrs.Length > 0 ? errStrs[0] : string.Empty;
                var txnType = errStrs.Length > 1 ? errStrs[1] : string.Empty;
                var txnId = errStrs.Length > 2 ? errStrs[2] : string.Empty;

                // Both the document number and the remote id are required. Otherwise the empty
                // list makes the caller log the error.
                if (!string.IsNullOrWhiteSpace(docNumber) && !string.IsNullOrWhiteSpace(txnId))
                {
                    var invoices = QBInvoice.QueryInvoice(txnId, QBCredentialVM);
                    if (invoices?.Count > 0)
                    {
                        var invoice = invoices.FirstOrDefault();
                        // The remote invoice is used only when its DocNumber equals the parsed
                        // number exactly, using case-sensitive string Equals.
                        if (invoice != null && invoice.DocNumber.Equals(docNumber))
                        {
                            var Sync = QB_SyncHistory.Create(GlobalPM.Instance.PersistenceManager, QBCredential.CompanyCode, LoggingService.Instance, GlobalPM.Instance.LoggingLevel);
                            // PkId, Type and DocNumber come from the parsed reply text, not from
                            // the AR row. Only StoreName is taken from dr.
                            Sync.PkId = docNumber;
                            Sync.TxnID = invoice.Id;
                            Sync.SyncToken = Convert.ToInt32(invoice.SyncToken);
                            Sync.Type = txnType;
                            // A total or date that fails to parse leaves 0 or DateTime.MinValue,
                            // and those values are stored and passed to UpdateLastSyncArTime.
                            decimal.TryParse(invoice.TotalAmt, out decimal totalAmt);
                            Sync.SyncAmount = totalAmt;
                            Sync.StoreName = dr.StoreName;
                            Sync.CustomerName = invoice.CustomerRef;
                            Sync.VendorName = string.Empty;
                            Sync.DocNumber = docNumber;
                            DateTime.TryParse(invoice.TxnDate, out DateTime txnDate);
                            Sync.SyncDate = txnDate;
                            entityList.Add(Sync);
                            UpdateLastSyncArTime(txnDate);
                        }
                    }
                }
            }
            // An empty list tells SyncARInvoice that the reply was not resolved.
            return entityList;
        }
    }
}
