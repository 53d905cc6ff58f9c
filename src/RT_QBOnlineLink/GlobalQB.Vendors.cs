/*
 * Pulls the vendor list from QuickBooks and mirrors it into local QB_VendorMaster records for the
 * current company code, inserting unknown vendors and overwriting fields on known ones. Local
 * records are loaded first, each returned vendor is matched by its numeric QuickBooks Id, and
 * every new or matched record is saved in one batch. A status string reports the outcome instead
 * of throwing. The item bill helpers build a delimited text line for one received item and move
 * the bill sync timestamp forward.
 */
using EntityServices.DTO;
using EntityServices.Services;
using EntityServices.ViewModels;
using IdeaBlade.Persistence;
using QBCls;
using QBCls.Models;
using RT2_5.Models;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text;

namespace RT_QBOnlineLink
{
    public sealed partial class GlobalQB
    {
        #region Vendors

        /// <summary>
        /// Returns an empty string when nothing was saved and no error occurred; otherwise it
        /// returns newline-prefixed status or exception text.
        /// </summary>
        public string GetVendors()
        {
            var sRtn = string.Empty;
            try
            {
                var entitiesToSave = new EntityList<Entity>();
                var item = new Vendor { MetaData = new ModificationMetaData() };
                var qb_vendors = new EntityList<QB_VendorMaster>();
                var qb_vendorViewModels = new List<QB_VendorMasterViewModel>();

                // The view models serve only as a lookup by QuickBookId; field updates go to the
                // entities in qb_vendors.
                using (var svc = new QB_VendorMasterService())
                {
                    var searchDto = new QB_VendorMasterSearchDTO(QBCredential.CompanyCode);
                    qb_vendors = svc.SearchBy(GlobalPM.Instance.PersistenceManager, searchDto, 
                        LoggingService.Instance, GlobalPM.Instance.GetQueryStrategy(), GlobalPM.Instance.LoggingLevel);
                    foreach (var qbVendor in qb_vendors)
                    {
                        qb_vendorViewModels.Add(new QB_VendorMasterViewModel(qbVendor));
                    }
                }

                var qbRtnList = QBVendor.GetVendors(item, QBCredentialVM);
                foreach (var rtnItem in qbRtnList)
                {
                    // _qbVendors persists beyond this call, so each vendor is added only when
                    // Contains does not already report it.
                    if (!_qbVendors.Contains(rtnItem))
                    {
                        _qbVendors.Add(rtnItem);
                    }

                    // If Id does not parse as an integer, quickbookId stays 0 and the vendor is
                    // matched or created under Id 0.
                    int.TryParse(rtnItem.Id, out var quickbookId);

                    var qbViewModel = qb_vendorViewModels.Find(x => x.QuickBookId == quickbookId);
                    if (qbViewModel == null)
                    {
                        var qbModel = QB_VendorMaster.Create(GlobalPM.Instance.PersistenceManager, QBCredential.CompanyCode, quickbookId,
                                    LoggingService.Instance, GlobalPM.Instance.LoggingLevel);
                        qbModel.Title = rtnItem.Title;
                        qbModel.GivenName = rtnItem.GivenName;
                        qbModel.FamilyName = rtnItem.FamilyName;
                        qbModel.Suffix = rtnItem.Suffix;
                        qbModel.CompanyName = rtnItem.CompanyName;
                        qbModel.DisplayName = rtnItem.DisplayName;
                        // Missing phone, email or address objects on the QuickBooks vendor become
                        // empty strings rather than nulls.
                        qbModel.Mobile = rtnItem.Mobile != null ? rtnItem.Mobile.FreeFormNumber : string.Empty;
                        qbModel.PrimaryPhone = rtnItem.PrimaryPhone != null ? rtnItem.PrimaryPhone.FreeFormNumber : string.Empty;
                        qbModel.PrimaryEmailAddr = rtnItem.PrimaryEmailAddr != null ? rtnItem.PrimaryEmailAddr.Address : string.Empty;
                        qbModel.Line1 = rtnItem.BillAddr != null ? rtnItem.BillAddr.Line1 : string.Empty;
                        qbModel.Line2 = rtnItem.BillAddr != null ? rtnItem.BillAddr.Line2 : string.Empty;
                        qbModel.City = rtnItem.BillAddr != null ? rtnItem.BillAddr.City : string.Empty;
                        qbModel.Country = rtnItem.BillAddr != null ? rtnItem.BillAddr.Country : string.Empty;
                        qbModel.PostalCode = rtnItem.BillAddr != null ? rtnItem.BillAddr.PostalCode : string.Empty;
                        qbModel.Active = rtnItem.Active;

                        entitiesToSave.Add(qbModel);
                        qb_vendors.Add(qbModel);
                    }
                    else
                    {
                        var qb_vendor = qb_vendors.FirstOrDefault(f => f.QuickBookId == quickbookId);

                        // A view model matched but no usable entity was found, so this vendor is
                        // skipped and nothing of it is saved.
                        if (qb_vendor == null || qb_vendor.IsNullEntity) continue;

                        qb_vendor.Title = rtnItem.Title;
                        qb_vendor.GivenName = rtnItem.GivenName;
                        qb_vendor.FamilyName = rtnItem.FamilyName;
                        qb_vendor.Suffix = rtnItem.Suffix;
                        qb_vendor.CompanyName = rtnItem.CompanyName;
                        qb_vendor.DisplayName = rtnItem.DisplayName;
                        qb_vendor.Mobile = rtnItem.Mobile != null ? rtnItem.Mobile.FreeFormNumber : string.Empty;
                        qb_vendor.PrimaryPhone = rtnItem.PrimaryPhone != null ? rtnItem.PrimaryPhone.FreeFormNumber : string.Empty;
                        qb_vendor.PrimaryEmailAddr = rtnItem.PrimaryEmailAddr != null ? rtnItem.PrimaryEmailAddr.Address : string.Empty;
                        qb_vendor.Line1 = rtnItem.BillAddr != null ? rtnItem.BillAddr.Line1 : string.Empty;
                        qb_vendor.Line2 = rtnItem.BillAddr != null ? rtnItem.BillAddr.Line2 : string.Empty;
                        qb_vendor.City = rtnItem.BillAddr != null ? rtnItem.BillAddr.City : string.Empty;
                        qb_vendor.Country = rtnItem.BillAddr != null ? rtnItem.BillAddr.Country : string.Empty;
                        qb_vendor.PostalCode = rtnItem.BillAddr != null ? rtnItem.BillAddr.PostalCode : string.Empty;
                        qb_vendor.Active = rtnItem.Active;

                        // Matched vendors are saved even when no field actually changed.
                        entitiesToSave.Add(qb_vendor);
                    }
                }

                if (entitiesToSave.Count > 0)
                {
                    // All inserts and updates go in one SaveChanges call; if anything before this
                    // throws, none of the batch is saved.
                    GlobalPM.Instance.PersistenceManager.SaveChanges(entitiesToSave);
                    sRtn = sRtn + Environment.NewLine + "QB New Vendors Saved.";
                }
            }
            catch (Exception ex)
            {
                // Errors are logged and appended to the returned text, so callers must inspect the
                // string to detect failure.
                LoggingService.Instance.LogException(ex, GlobalPM.Instance.ExCoreInfo);
                sRtn = sRtn + Environment.NewLine + "GetVendors Exception: " + ex.Message;
            }

            return sRtn;
        }

        #endregion

        #region Item Bill


        /// <summary>
        /// Appends "id==qty=cost=acctRef" to ItemInfos and sets IsMatch only if formatting
        /// succeeds; acctRef is always empty.
        /// </summary>
        private QbCheckResult ItemBillInfo(viewQuickBooksReceivingViewModel dr, 
            ref StringBuilder ItemInfos, string qbItemId)
        {
            var result = new QbCheckResult();

            try
            {
                // Cost is TotalCost plus TotalFreight minus TotalDiscountAmount, with null or zero
                // parts adding nothing: 100 + 12.5 − 2.5 gives 110.
                decimal rmCost = 0;
                string acctRef = "";
                if (dr.TotalCost != null && dr.TotalCost != 0)
                {
                    rmCost = dr.TotalCost.GetValueOrDefault();
                }

                if (dr.TotalFreight != null && dr.TotalFreight != 0)
                {
                    rmCost = rmCost + dr.TotalFreight.GetValueOrDefault();
                }

                rmCost -= dr.TotalDiscountAmount;

                // Signs and thousands separators are stripped, so a quantity of -3 becomes "3" and
                // a cost of -1234.5 formats as "-1,234.50" then becomes "1234.50".
                ItemInfos.Append(qbItemId + "==" + dr.ReceivedQty.GetValueOrDefault().ToString(CultureInfo.InvariantCulture).Replace("-", "") +
                                 "=" + rmCost.ToString("N2", CultureInfo.InvariantCulture).Replace(",", "").Replace("-", "") +
                                 "="+ acctRef);
                result.IsMatch = true;
            }
            catch (Exception ex)
            {
                LoggingService.Instance.LogException(ex, GlobalPM.Instance.ExCoreInfo);
                // On failure the error goes into both LogString and ErrorMsg, and IsMatch remains
                // at its default.
                result.LogString = result.LogString + Environment.NewLine + "ItemsBillInfo Exception: " + ex.Message;
                result.ErrorMsg = "ItemsBillInfo Exception: " + ex.Message;
            }
            return result;
        }

        /// <summary>
        /// Moves LastSyncBillTime forward only; a null newTime is ignored and an earlier or equal
        /// time leaves it unchanged.
        /// </summary>
        private void UpdateLastSyncBillTime(DateTime? newTime)
        {
            if (!newTime.HasValue) return;

            // An unset stored time counts as DateTime.MinValue, so the first non-null newTime is
            // always stored.
            var currBillTime = QBCredential.LastSyncBillTime ?? DateTime.MinValue;
            if (currBillTime < newTime)
                QBCredential.LastSyncBillTime = newTime;
        }

        #endregion
    }
}
