/*
 * Brings customer records from QuickBooks into the local QB_CustomerMaster table. It also keeps a
 * per-realm in-memory list of raw QuickBooks customers and formats AR charge lines. GetCustomer
 * loads every stored customer in pages and removes rows that share a QuickBookId through
 * QBCustomer_DuplicateCleanup. It then asks QuickBooks for customers changed since the newest
 * cached LastUpdatedTime, creates rows for unseen ids, refreshes the alternate phone on known
 * ones, and saves them in one batch. LoadQBCustomersFull reads the same table, repairs escaped
 * ampersands in name fields and returns view models. Most methods catch and log exceptions and
 * report them through their return value instead of throwing.
 */
using RT2_5.Models;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text;

using QBCls.Models;
using QBCls;
using IdeaBlade.Persistence.Rdb;
using System.Windows.Forms;
using IdeaBlade.Persistence;
using EntityServices.Services;
using EntityServices.ViewModels;

namespace RT_QBOnlineLink
{
    public sealed partial class GlobalQB
    {
        //--------------------------  Sync Methods  ------------------------////
        #region Sync Methods
        #region GetCustomer()

        public string GetCustomer()
        {
            // Collects newline-prefixed status lines; it stays empty when nothing was saved and no
            // exception occurred.
            string result = string.Empty;

            try
            {
                // Holds both newly created rows and existing rows touched below, so one
                // SaveChanges call commits them together at the end.
                EntityList<IdeaBlade.Persistence.Entity> QBCustomersToSave = new EntityList<IdeaBlade.Persistence.Entity>();
                // Only MetaData.LastUpdatedTime is filled in, as the change filter handed to
                // QBCustomer.GetCustomers.
                QBCls.Models.Customer metaCustomer = new QBCls.Models.Customer(){MetaData = new ModificationMetaData()};

                List<QB_CustomerMasterViewModel> existingCustomers = new List<QB_CustomerMasterViewModel>();
                EntityList<QB_CustomerMaster> existingCustomerList;
                using (var service = new QB_CustomerMasterService())
                {
                    //remove all customers in local cache....
                    var cacheQuery = new RdbQuery(typeof(QB_CustomerMaster));
                    // The CacheOnly query collects entities already held by the persistence
                    // manager, so they can be evicted before the full reload that follows.
                    var cachedCustomers = service.ToEntityList(GlobalPM.Instance.PersistenceManager, LoggingService.Instance, cacheQuery, QueryStrategy.CacheOnly, GlobalPM.Instance.LoggingLevel);
                    GlobalPM.Instance.PersistenceManager.RemoveEntities(cachedCustomers);

                    var fullQuery = new RdbQuery(typeof(QB_CustomerMaster));

                    // The table is read in pages of 10000 rows rather than by one unbounded query.
                    var pagedQuery = new PagedRdbQuery(fullQuery)
                    {
                        PageSize = 10000,
                        PagesShouldOverlap = true,
                    };

                    existingCustomerList = new EntityList<QB_CustomerMaster>();
                    existingCustomerList.AddRange(service.ToEntityListPaged(GlobalPM.Instance.PersistenceManager, LoggingService.Instance, pagedQuery, GlobalPM.Instance.GetQueryStrategy(), GlobalPM.Instance.LoggingLevel));
                    // Duplicates must be removed before the view models are built, so the Find by
                    // QuickBookId below meets at most one stored row per id; the cleanup also
                    // removes them from existingCustomerList in place.
                    QBCustomer_DuplicateCleanup(ref existingCustomerList);
                    foreach (QB_CustomerMaster customer in existingCustomerList)
                    {
                        existingCustomers.Add(new QB_CustomerMasterViewModel(customer));
                    }
                }

                // New QBCustomers from QB
                var oldQbCustomers = new List<QBCls.Models.Customer>();
                // When the realm has no entry, TryGetValue sets oldQbCustomers to null, replacing
                // the empty list made above, so the null-conditional operators that follow are
                // required.
                _qbCustomerDictionary.TryGetValue(QBCredential.RealmId, out oldQbCustomers);
                // Takes the newest change time among cached customers, e.g. cached updates at
                // 10:00 and 11:30 give 11:30; with no cache entry the filter stays null.
                metaCustomer.MetaData.LastUpdatedTime = oldQbCustomers?.Max(m => m.MetaData?.LastUpdatedTime);
                List<QBCls.Models.Customer> newQbCustomers = QBCustomer.GetCustomers(metaCustomer, QBCredentialVM);
                // Works on a copy so the list stored in the dictionary is not altered while the
                // merge runs.
                _rawQbCustomers = oldQbCustomers?.ToList() ?? new List<QBCls.Models.Customer>();
                foreach (var item in newQbCustomers)
                {
                    // Replacing any cached record with the same Id keeps one raw record per
                    // QuickBooks id, holding the version just received.
                    QBCls.Models.Customer cachedCustomer = _rawQbCustomers.FirstOrDefault(f => f.Id.Equals(item.Id));
                    if (cachedCustomer != null)
                        _rawQbCustomers.Remove(cachedCustomer);
                    _rawQbCustomers.Add(item);

                    int quickbookId;
                    // A non-numeric Id leaves quickbookId at 0, so it is then matched against a
                    // stored row whose QuickBookId is 0.
                    int.TryParse(item.Id, out quickbookId);
                    var duplicateCustomer = existingCustomers.Find(x => x.QuickBookId == quickbookId);
                    if (duplicateCustomer == null)
                    {
                        // A new row is created under the credential's company code, and every
                        // QuickBooks field is copied; missing phone, email or billing-address
                        // objects become empty strings.
                        QB_CustomerMaster newCustomer = QB_CustomerMaster.Create(GlobalPM.Instance.PersistenceManager, QBCredential.CompanyCode, quickbookId, LoggingService.Instance, GlobalPM.Instance.LoggingLevel);
                        newCustomer.Title = item.Title;
                        newCustomer.GivenName = item.GivenName;
                        newCustomer.FamilyName = item.FamilyName;
                        newCustomer.Suffix = item.Suffix;
                        newCustomer.CompanyName = item.CompanyName;
                        newCustomer.DisplayName = item.DisplayName;
                        newCustomer.Mobile = item.Mobile != null ? item.Mobile.FreeFormNumber : string.Empty;
                        newCustomer.PrimaryPhone = item.PrimaryPhone != null ? item.PrimaryPhone.FreeFormNumber : string.Empty;
                        newCustomer.PrimaryEmailAddr = item.PrimaryEmailAddr != null ? item.PrimaryEmailAddr.Address : string.Empty;
                        newCustomer.Line1 = item.BillAddr != null ? item.BillAddr.Line1 : string.Empty;
                        newCustomer.Line2 = item.BillAddr != null ? item.BillAddr.Line2 : string.Empty;
                        newCustomer.City = item.BillAddr != null ? item.BillAddr.City : string.Empty;
                        newCustomer.Country = item.BillAddr != null ? item.BillAddr.Country : string.Empty;
                        newCustomer.PostalCode = item.BillAddr != null ? item.BillAddr.PostalCode : string.Empty;
                        newCustomer.Balance = item.Balance;
                        newCustomer.Active = item.Active;
                        // The alternate phone number is kept in the Other column.
                        newCustomer.Other = item.AlternatePhone?.FreeFormNumber ?? string.Empty;
                        QBCustomersToSave.Add(newCustomer);
                    }
                    else
                    {
                        // The entity is looked up again because the view models are not saved; for
                        // a known customer only Other is refreshed, and every other stored field
                        // is left unchanged.
                        var existingCustomer = existingCustomerList.FirstOrDefault(f => f.QuickBookId.Equals(quickbookId));
                        if (existingCustomer != null && !existingCustomer.IsNullEntity)
                        {
                            existingCustomer.Other = item.AlternatePhone?.FreeFormNumber ?? string.Empty;

                            // The Contains guard queues an entity once even if QuickBooks returned
                            // the same id twice.
                            if (!QBCustomersToSave.Contains(existingCustomer))
                            {
                                QBCustomersToSave.Add(existingCustomer);
                            }
                        }
                    }
                }
                //update customers in cache
                if (_qbCustomerDictionary.ContainsKey(QBCredential.RealmId))
                {
                    // Stores a fresh copy so later edits to _rawQbCustomers do not change the
                    // cached list.
                    _qbCustomerDictionary[QBCredential.RealmId] = _rawQbCustomers.ToList();
                }
                else
                {
                    _qbCustomerDictionary.Add(QBCredential.RealmId, _rawQbCustomers.ToList());
                }

                // The save is skipped when QuickBooks returned no customers.
                if (QBCustomersToSave.Count > 0)
                {
                    GlobalPM.Instance.PersistenceManager.SaveChanges(QBCustomersToSave);
                    result += Environment.NewLine + "QB New Customers Saved";
                }



            }
            catch (Exception ex)
            {
                // If the failure happens before the dictionary update, the cached raw list for
                // this realm keeps its earlier contents.
                LoggingService.Instance.LogException(ex, GlobalPM.Instance.ExCoreInfo);
                result += Environment.NewLine + "GetCustomer Exception: " + ex.Message;
            }
            return result;
        }
        #endregion
        #endregion

        #region ItemsARCMInfo()
        /// <summary>
        /// Credit-memo variant that always writes a non-negative amount: ArCharges of -1234.5 gives
        /// the segment qbItemId + "==1=1234.50=NON".
        /// </summary>
        private QbCheckResult ItemsARCMInfo(viewQuickBooksCustomerArViewModel dr, ref System.Text.StringBuilder ItemInfos, string qbItemId)
        {
            var result = new QbCheckResult();
            try
            {
                decimal Amount = 0;
                string taxCode = "NON";

                // A null or zero charge leaves Amount at 0, which is written as "0.00".
                if (dr.ArCharges != null && dr.ArCharges != 0)
                {
                    Amount = Math.Abs((decimal)dr.ArCharges);
                }

                // Invariant N2 inserts grouping commas, which are stripped, e.g. 1234.567 becomes
                // "1,234.57" and then "1234.57"; the tax code is always NON.
                ItemInfos.Append(qbItemId + "==1=" + Amount.ToString("N2", CultureInfo.InvariantCulture).Replace(",", "").Replace("-", "") + "=" + taxCode);
                result.IsMatch = true;
            }
            catch (Exception ex)
            {
                LoggingService.Instance.LogException(ex, GlobalPM.Instance.ExCoreInfo);
                result.LogString += Environment.NewLine + "ItemsARInfo Exception: " + ex.Message;
                result.ErrorMsg = "ItemsARInfo Exception: " + ex.Message;
            }
            return result;

        }

        #endregion


        #region ItemsARInfo()
        /// <summary>
        /// Unlike ItemsARCMInfo, this keeps the sign of the charge and appends one segment in the
        /// form id==1=amount=NON to the caller's builder.
        /// </summary>
        private QbCheckResult ItemsARInfo(viewQuickBooksCustomerArViewModel dr,ref System.Text.StringBuilder ItemInfos, string qbItemId)
        {
            var result = new QbCheckResult();
            try
            {
                decimal Amount = 0;
                string taxCode = "NON";
                string roundedAmountStr;

                //round to 2decimal and get rid of any extra decimal places
                if (dr.ArCharges != null && dr.ArCharges != 0)
                {
                    Amount = (decimal)dr.ArCharges;
                }

                // The sign is stripped with the commas and re-added below, e.g. -1234.5 gives
                // "-1,234.50", then "1234.50", then "-1234.50".
                roundedAmountStr = Amount.ToString("N2", CultureInfo.InvariantCulture)
                                         .Replace(",", "")
                                         .Replace("-", "");

                //format correct negative sign
                if (Amount < 0)
                {
                    roundedAmountStr = "-" + roundedAmountStr;
                }

                ItemInfos.Append(qbItemId + "==1=" + roundedAmountStr + "=" + taxCode);

                // IsMatch tells the caller that the segment was appended; on an exception it stays
                // unset and ErrorMsg carries the message.
                result.IsMatch = true;
            }
                catch (Exception ex)
                {
                    LoggingService.Instance.LogException(ex, GlobalPM.Instance.ExCoreInfo);
                    result.LogString += Environment.NewLine + "ItemsARInfo Exception: " + ex.Message;
                    result.ErrorMsg = "ItemsARInfo Exception: " + ex.Message;
                }

            return result;
        }

        #endregion

        #region Meta Data Update Methods
        /// <summary>
        /// Returns one view model per stored customer after duplicate cleanup and after saving any
        /// names whose ampersands were repaired.
        /// </summary>
        public List<QB_CustomerMasterViewModel> LoadQBCustomersFull()
        {
            List<QB_CustomerMasterViewModel> existingCustomers = new List<QB_CustomerMasterViewModel>();
            try
            {
                EntityList<IdeaBlade.Persistence.Entity> QBCustomersToSave = new EntityList<IdeaBlade.Persistence.Entity>();
                using (var service = new QB_CustomerMasterService())
                {
                    var fullQuery = new RdbQuery(typeof(QB_CustomerMaster));

                    var pagedQuery = new PagedRdbQuery(fullQuery)
                    {
                        PageSize = 10000,
                        PagesShouldOverlap = true,
                    };

                    EntityList<QB_CustomerMaster> existingCustomerList = new EntityList<QB_CustomerMaster>();
                    existingCustomerList.AddRange(service.ToEntityListPaged(GlobalPM.Instance.PersistenceManager, LoggingService.Instance, pagedQuery, GlobalPM.Instance.GetQueryStrategy(), GlobalPM.Instance.LoggingLevel));

                    // Logs the raw count before duplicates are removed, so it can be compared with
                    // the final count logged at the end.
                    LoggingService.Instance.LogTrace("SyncDailySummary",
                                            string.Format("Load Existing Customers, Raw Entity Count: {0}", existingCustomerList?.Count ?? -1), GlobalPM.Instance.LoggingLevel);

                    // The cleanup removes the extra rows from existingCustomerList, so the loop
                    // below sees one row per QuickBookId.
                    QBCustomer_DuplicateCleanup(ref existingCustomerList);

                    if (existingCustomerList?.Count > 0)
                    {
                        foreach (QB_CustomerMaster customer in existingCustomerList)
                        {
                            // Turns "&amp;" into "&" and then drops any leftover "amp;", so "A
                            // &amp;amp; B" becomes "A &amp; B" and then "A & B"; a null name
                            // becomes an empty string.
                            customer.GivenName = customer.GivenName?.Replace("&amp;", "&").Replace("amp;", "") ?? string.Empty;
                            customer.FamilyName = customer.FamilyName?.Replace("&amp;", "&").Replace("amp;", "") ?? string.Empty;
                            customer.CompanyName = customer.CompanyName?.Replace("&amp;", "&").Replace("amp;", "") ?? string.Empty;
                            customer.DisplayName = customer.DisplayName?.Replace("&amp;", "&").Replace("amp;", "") ?? string.Empty;

                            // Only rows whose RowState is Modified after the replacements are
                            // queued for saving, and each row is queued once.
                            if(customer.RowState == System.Data.DataRowState.Modified && !QBCustomersToSave.Contains(customer))
                            {
                                QBCustomersToSave.Add(customer);
                            }

                            // Matches the view model Id against the entity's CustomerId; if one is
                            // already present, its fields are refreshed rather than a second entry
                            // being added.
                            var qbCustomerUpdate = existingCustomers.FirstOrDefault(f => f.Id.Equals(customer.CustomerId));
                            if (qbCustomerUpdate == null)
                            {
                                existingCustomers.Add(new QB_CustomerMasterViewModel(customer));
                            }
                            else
                            {
                                qbCustomerUpdate.UpdateFields(customer);
                            }
                        }
                    }
                }
                // Saves only the rows changed by the ampersand repair.
                if(QBCustomersToSave.Count > 0)
                {
                    LoggingService.Instance.LogTrace("SyncDailySummary",
                        string.Format("Fixing '&' for {0} QB Customers"
                                        , QBCustomersToSave.Count), GlobalPM.Instance.LoggingLevel);
                    GlobalPM.Instance.PersistenceManager.SaveChanges(QBCustomersToSave);
                }
            }
            catch (Exception ex)
            {
                // The exception is logged and not rethrown, so the caller receives whatever view
                // models were built before the failure, possibly none.
                LoggingService.Instance.LogException(ex, GlobalPM.Instance.ExCoreInfo);
            }

            LoggingService.Instance.LogTrace("SyncDailySummary",
                        string.Format("Load Existing Customers, Count: {0}", existingCustomers.Count), GlobalPM.Instance.LoggingLevel);

            return existingCustomers;
        }

        #endregion

        /// <summary>
        /// Groups rows by QuickBookId, keeps the first row of each group in list order and deletes
        /// the rest, e.g. ids 5, 5, 5, 7 lose two rows with id 5; the caller's list is shrunk in
        /// place.
        /// </summary>
        private void QBCustomer_DuplicateCleanup(ref EntityList<QB_CustomerMaster> customers)
        {
            try
            {
                int deleteCnt = 0;
                var duplicates = customers.GroupBy(g => g.QuickBookId).Where(w => w.Count() > 1);
                List<QB_CustomerMaster> duplicatesToDelete = new List<QB_CustomerMaster>();
                foreach(var grp in duplicates)
                {
                    var subList = grp.ToList();
                    subList.RemoveAt(0);
                    duplicatesToDelete.AddRange(subList);
                }
                // Each duplicate is taken out of the list before Delete is called, so the caller
                // never iterates over a deleted entity.
                while (duplicatesToDelete.Count > 0)
                {
                    //for access remove then call to delete...do not add 
                    QB_CustomerMaster duplicate = duplicatesToDelete[0];
                    duplicatesToDelete.RemoveAt(0);
                    customers.Remove(duplicate);
                    duplicate.Delete();
                    deleteCnt++;
                }
                if(deleteCnt > 0)
                {
                    // A single SaveChanges commits all the deletions after they have been marked;
                    // it is skipped when nothing was removed.
                    GlobalPM.Instance.PersistenceManager.SaveChanges();
                }
            }
            catch (Exception ex)
            {
                // On failure the error is only logged, and the list may already have been partly
                // trimmed.
                LoggingService.Instance.LogException(ex, GlobalPM.Instance.ExCoreInfo);
            }
        }

        /// <summary>
        /// Only moves LastSyncArTime forward: a null argument is ignored, a stored null counts as
        /// DateTime.MinValue, and an earlier time than the stored one leaves it unchanged.
        /// </summary>
        private void UpdateLastSyncArTime(DateTime? newTime)
        {
            if (!newTime.HasValue)
                return;

            if ((QBCredential.LastSyncArTime ?? DateTime.MinValue) < newTime)
            {
                QBCredential.LastSyncArTime = newTime;
            }
        }

        /// <summary>
        /// Fills in a missing RtCustomerCode only when the view model has none and the API info
        /// carries a positive code; the entity is reloaded by Id, updated and saved through
        /// SaveEntitesSafely, while the view model passed in is not changed.
        /// </summary>
        private void UpdateQbCustomerCode(QB_CustomerMasterViewModel customer
                                                , RT_QBOnlineLink.HelperClass.QB_ApiCustomerInfo customerInfo)
        {
            try
            {
                if (customer.RtCustomerCode == null && customerInfo.RtCustomerCode > 0)
                {
                    using (var service = new QB_CustomerMasterService())
                    {
                        QB_CustomerMaster custEntity = service.GetById(GlobalPM.Instance.PersistenceManager
                                                                                , customer.Id
                                                                                , LoggingService.Instance
                                                                                , GlobalPM.Instance.GetQueryStrategy()
                                                                                , GlobalPM.Instance.LoggingLevel);
                        if (custEntity !=null && !custEntity.IsNullEntity)
                        {
                            custEntity.RtCustomerCode = customerInfo.RtCustomerCode;
                            EntityList<IdeaBlade.Persistence.Entity> customerList = new EntityList<IdeaBlade.Persistence.Entity>();
                            customerList.Add(custEntity);

                            GlobalPM.Instance.SaveEntitesSafely(customerList, LoggingService.Instance, GlobalPM.Instance.LoggingLevel);
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                LoggingService.Instance.LogException(ex, GlobalPM.Instance.ExCoreInfo);
            }
        }
    }
}
