/*
 * Finds the RT customer that a QuickBooks customer most likely corresponds to by running a fixed
 * cascade of lookups over the in-memory _rtCustomers list, from strictest to loosest. Each step
 * runs only while nothing has matched yet and only when the QuickBooks fields it needs are
 * non-blank. The first customer found wins, and its CustomerCode is returned. An exception is
 * logged and gives null, the same as no match.
 */
using EntityServices.Utilities;
using RT2_5.Models.Utilities;
using RT_QBOnlineLink.ViewModels;
using System;
using System.Linq;
using EntityServices.Services;

namespace RT_QBOnlineLink {
    public sealed partial class GlobalQB {
        /// <summary>
        /// Creates the single shared GlobalQB on first access; a Lazy&lt;T&gt; built from a factory
        /// alone runs that factory at most once, even across threads.
        /// </summary>
        private static readonly Lazy<GlobalQB> lazy = new Lazy<GlobalQB>(() => new GlobalQB());

        #region RT Customer methods

        /// <summary>
        /// Returns the matched RT CustomerCode, or null when every step fails or an exception
        /// occurs. It reads _rtCustomers, so that list must already be loaded.
        /// </summary>
        private long? AutoMatchRtCustomer(QBCustomerMappingViewModel qbCustomer)
        {
            try
            {
                RtCustomerMappingViewModel rtCustomer = null;

                var qbOther = qbCustomer.Other;
                var qbCompanyName = qbCustomer.CompanyName;
                var qbDisplayName = qbCustomer.DisplayName;
                // The same AlphaNumOnly-then-strip-spaces normalization is applied to each RT
                // phone below, so both sides can be compared with an exact Equals.
                var qbPrimaryPhone = StringTools.AlphaNumOnly(qbCustomer.PrimaryPhone).Replace(" ", "");
                var qbPrimaryEmail = qbCustomer.PrimaryEmailAddr;
                var qbPostalCode = qbCustomer.PostalCode;

                if (!string.IsNullOrWhiteSpace(qbOther))
                {
                    // The QuickBooks Other field is compared directly with the RT CustomerId, and
                    // this id match takes priority over every field-based step.
                    rtCustomer = _rtCustomers.FirstOrDefault(f => f.CustomerId.IsEqual(qbOther));
                }

                // The strictest field match needs company, phone, email and postal code to agree
                // at once.
                if (rtCustomer == null && !string.IsNullOrWhiteSpace(qbCompanyName) && !string.IsNullOrWhiteSpace(qbPrimaryPhone) &&
                    !string.IsNullOrWhiteSpace(qbPrimaryEmail) && !string.IsNullOrWhiteSpace(qbPostalCode))
                {
                    rtCustomer = _rtCustomers.FirstOrDefault(f =>
                        f.CustomerCompany.IsEqual(qbCompanyName) && StringTools.AlphaNumOnly(f.Phone).Replace(" ", "").Equals(qbPrimaryPhone) &&
                        f.Email.IsEqual(qbPrimaryEmail) && f.PrimaryZip.IsEqual(qbPostalCode));
                }

                if (rtCustomer == null && !string.IsNullOrWhiteSpace(qbCompanyName) && !string.IsNullOrWhiteSpace(qbPrimaryEmail) &&
                    !string.IsNullOrWhiteSpace(qbPostalCode))
                {
                    rtCustomer = _rtCustomers.FirstOrDefault(f =>
                        f.CustomerCompany.IsEqual(qbCompanyName) && f.Email.IsEqual(qbPrimaryEmail) && f.PrimaryZip.IsEqual(qbPostalCode));
                }

                if (rtCustomer == null && !string.IsNullOrWhiteSpace(qbCompanyName) && !string.IsNullOrWhiteSpace(qbPrimaryEmail))
                {
                    rtCustomer = _rtCustomers.FirstOrDefault(f => f.CustomerCompany.IsEqual(qbCompanyName) && f.Email.IsEqual(qbPrimaryEmail));
                }

                // Email alone is tried before any phone or name step, so an email hit outranks a
                // name-plus-phone match further down.
                if (rtCustomer == null && !string.IsNullOrWhiteSpace(qbPrimaryEmail))
                {
                    rtCustomer = _rtCustomers.FirstOrDefault(f => f.Email.IsEqual(qbPrimaryEmail));
                }

                if (rtCustomer == null && !string.IsNullOrWhiteSpace(qbCompanyName) && !string.IsNullOrWhiteSpace(qbPrimaryPhone) &&
                    !string.IsNullOrWhiteSpace(qbPostalCode))
                {
                    rtCustomer = _rtCustomers.FirstOrDefault(f =>
                        f.CustomerCompany.IsEqual(qbCompanyName) && StringTools.AlphaNumOnly(f.Phone).Replace(" ", "").Equals(qbPrimaryPhone) &&
                        f.PrimaryZip.IsEqual(qbPostalCode));
                }

                if (rtCustomer == null && !string.IsNullOrWhiteSpace(qbDisplayName) && !string.IsNullOrWhiteSpace(qbPrimaryPhone) &&
                    !string.IsNullOrWhiteSpace(qbPostalCode))
                {
                    // Names match when the lowercased, trimmed display name contains both the
                    // first and last name and at least one of them is non-blank. For example,
                    // display "john smith plumbing" with First "John" and Last "" matches, because
                    // Contains("") is true.
                    rtCustomer = _rtCustomers.FirstOrDefault(f =>
                        (!string.IsNullOrWhiteSpace(f.FirstName.Trim().ToLower()) || !string.IsNullOrWhiteSpace(f.LastName.Trim().ToLower())) &&
                        (qbDisplayName.Trim().ToLower().Contains(f.FirstName.Trim().ToLower()) && qbDisplayName.Trim().ToLower().Contains(f.LastName.Trim().ToLower()) &&
                        StringTools.AlphaNumOnly(f.Phone).Replace(" ", "").Equals(qbPrimaryPhone)) && f.PrimaryZip.IsEqual(qbPostalCode));

                    // If couldn't match the first and last name with phone and postal code, try without postal code
                    if (rtCustomer == null)
                        rtCustomer = _rtCustomers.FirstOrDefault(f =>
                            (!string.IsNullOrWhiteSpace(f.FirstName.Trim().ToLower()) || !string.IsNullOrWhiteSpace(f.LastName.Trim().ToLower())) &&
                            (qbDisplayName.Trim().ToLower().Contains(f.FirstName.Trim().ToLower()) && qbDisplayName.Trim().ToLower().Contains(f.LastName.Trim().ToLower()) &&
                            StringTools.AlphaNumOnly(f.Phone).Replace(" ", "").Equals(qbPrimaryPhone)));
                }

                // Phone alone is tried here, after the name steps have had their chance.
                if (rtCustomer == null && !string.IsNullOrWhiteSpace(qbPrimaryPhone))
                {
                    rtCustomer = _rtCustomers.FirstOrDefault(f => StringTools.AlphaNumOnly(f.Phone).Replace(" ", "").Equals(qbPrimaryPhone));
                }

                if (rtCustomer == null && !string.IsNullOrWhiteSpace(qbDisplayName))
                {
                    // This step compares the QuickBooks display name with the display name stored
                    // on the RT side, not with RT's first and last names.
                    rtCustomer = _rtCustomers.FirstOrDefault(f => f.CustomerQbDisplayName.IsEqual(qbDisplayName));
                }

                if (rtCustomer == null && !string.IsNullOrWhiteSpace(qbCompanyName))
                {
                    // Company name alone is the loosest and last fallback.
                    rtCustomer = _rtCustomers.FirstOrDefault(f => f.CustomerCompany.IsEqual(qbCompanyName));
                }

                if (rtCustomer != null)
                    return rtCustomer.CustomerCode;
            }
            catch (Exception ex)
            {
                // Execution falls through to return null, so callers see a failure the same way as
                // no match.
                LoggingService.Instance.LogException(ex, GlobalPM.Instance.ExCoreInfo);
            }

            return null;
        }

        #endregion RT Customer methods
    }
}
