/*
 * Finds the QB customer id for an order's customer and links it to the RT customer, creating the
 * QB customer when no match is found. CheckCustomer first calls FindCustomerLocal, which loads the
 * stored QB customer records and tries match rules from strict to loose, returning the first hit's
 * QuickBookId. If that finds nothing, CheckCustomer searches the raw QB customer list held in
 * _rawQbCustomers by display name and name combinations. If that also fails, it fills the shared
 * retData field and asks QBCustomer.Create_Customer to create the customer.
 * CheckArInvalidCustomerId reads a QB "Invalid Reference Id" error, pulls out the numeric customer
 * id and deletes the local QB_CustomerMaster rows with that id.
 */
using EntityServices.Services;
using EntityServices.Utilities;
using EntityServices.ViewModels;
using IdeaBlade.Persistence;
using IdeaBlade.Persistence.Rdb;
using Newtonsoft.Json;
using QBCls;
using QBCls.Models;
using RT2_5.Models;
using RT2_5.Models.Utilities;
using System;
using System.Collections.Generic;
using System.Deployment.Application;
using System.Linq;
using System.Security.Cryptography;
using System.Windows.Forms;

namespace RT_QBOnlineLink
{
    public sealed partial class GlobalQB
    {
        #region Find Match for Order
        /// <summary>
        /// Returns a QbCheckResult whose IsMatch is true when a customer was found or created, with
        /// the QB id written to CusID. On failure it sets ErrorMsg, and exceptions are caught
        /// rather than thrown. CusID is assigned on every match path, and Create_Customer also
        /// receives it by ref.
        /// </summary>
        private QbCheckResult CheckCustomer(HelperClass.QB_ApiCustomerInfo customerInfo, ref string CusID)
        {
            var result = new QbCheckResult();
            var Log = string.Empty;
            try
            {
                // Local stored records are tried first. A non-empty id ends the search here with
                // no AddCustomerToRt call, because FindCustomerLocal runs UpdateQbCustomerCode
                // itself for every match rule except the RtCustomerCode one.
                string customerId = FindCustomerLocal(customerInfo);
        
                if (!string.IsNullOrWhiteSpace(customerId))
                {
                    CusID = customerId;
                    result.IsMatch = true;
                }
                else
                {
                    // The cleaned display name is used for every raw-list comparison that uses the
                    // display name. It is also sent as DisplayName when a new customer is created.
                    var customerDisplayName = StringTools.RemoveSpecialCharacters(customerInfo.CustomerDisplayName, "Customer");
                    // When _rawQbCustomers is null, no raw-list rule and no creation runs. The
                    // result then comes back with IsMatch false and no ErrorMsg.
                    if (_rawQbCustomers != null)
                    {
                        // Each rule takes the first customer in list order, so if there are
                        // duplicates, the earliest entry in the list wins. This first rule needs
                        // both the display name and the company name to match.
                        var Customer = _rawQbCustomers.FirstOrDefault(f => f.DisplayName.IsEqual(customerDisplayName) && f.CompanyName.IsEqual(customerInfo.CustomerCompany));
                        if (Customer != null)
                        {
                            CusID = Customer.Id;
                            // The QB id found is linked back to the RT customer record. The return
                            // value is ignored here, while the creation path logs it.
                            AddCustomerToRt(customerInfo, CusID);
                            // IsMatch is set only after AddCustomerToRt returns, so an exception
                            // there leaves IsMatch false even though CusID already holds the id.
                            result.IsMatch = true;
                        }
                        else
                        {
                            // The next rule needs the display name plus the given and family names
                            // to match.
                            Customer = _rawQbCustomers.FirstOrDefault(f => f.DisplayName.IsEqual(customerDisplayName) && f.GivenName.IsEqual(customerInfo.CustomerFirstName) && f.FamilyName.IsEqual(customerInfo.CustomerLastName));
                            if (Customer != null)
                            {
                                CusID = Customer.Id;
                                AddCustomerToRt(customerInfo, CusID);
                                result.IsMatch = true;
                            }
                            else
                            {
                                // This rule matches on the cleaned display name alone.
                                Customer = _rawQbCustomers.FirstOrDefault(f => f.DisplayName.IsEqual(customerDisplayName));
                                if (Customer != null)
                                {
                                    CusID = Customer.Id;
                                    AddCustomerToRt(customerInfo, CusID);
                                    result.IsMatch = true;
                                }
                                else
                                {

                                    Customer = _rawQbCustomers.FirstOrDefault(f => f.DisplayName.IsEqual(customerDisplayName) && f.CompanyName.IsEqual(customerInfo.CustomerCompany) && f.GivenName.IsEqual(customerInfo.CustomerFirstName) && f.FamilyName.IsEqual(customerInfo.CustomerLastName));
                                    if (Customer != null)
                                    {
                                        CusID = Customer.Id;
                                        AddCustomerToRt(customerInfo, CusID);
                                        result.IsMatch = true;
                                    }
                                    else
                                    {
                                        // This compares the display name with the uncleaned "First
                                        // Last" form. For example, first name "Ann" and last name
                                        // "Lee" give "Ann Lee".
                                        Customer = _rawQbCustomers.FirstOrDefault(f => f.DisplayName.IsEqual(customerInfo.CustomerFirstName + " " + customerInfo.CustomerLastName));
                                        if (Customer != null)
                                        {
                                            CusID = Customer.Id;
                                            AddCustomerToRt(customerInfo, CusID);
                                            result.IsMatch = true;
                                        }
                                        else
                                        {
                                            // This compares the display name with the "Last,
                                            // First" form. For example, "Ann" and "Lee" give "Lee,
                                            // Ann".
                                            Customer = _rawQbCustomers.FirstOrDefault(f => f.DisplayName.IsEqual(customerInfo.CustomerLastName + ", " + customerInfo.CustomerFirstName));
                                            if (Customer != null)
                                            {
                                                CusID = Customer.Id;
                                                AddCustomerToRt(customerInfo, CusID);
                                                result.IsMatch = true;
                                            }
                                            else
                                            {
                                                string response = string.Empty;
                                                // retData is a shared field, so it is cleared first
                                                // to stop entries from an earlier create from
                                                // carrying over into this request.
                                                retData.Clear();
                                                retData.Add("DisplayName", customerDisplayName);
                                                // Null fields become empty strings before cleaning.
                                                // The first name comes from SyncFirstName, while the
                                                // last name comes from CustomerLastName.
                                                retData.Add("FirstName", StringTools.RemoveSpecialCharacters(customerInfo.SyncFirstName ?? string.Empty, "FirstName"));
                                                retData.Add("LastName", StringTools.RemoveSpecialCharacters(customerInfo.CustomerLastName ?? string.Empty, "LastName"));
                                                retData.Add("Email", StringTools.RemoveSpecialCharacters(customerInfo.CustomerEmail ?? string.Empty, "Email"));
                                                retData.Add("Phone", StringTools.RemoveSpecialCharacters(customerInfo.CustomerPhone ?? string.Empty, "Phone"));
                                                retData.Add("CompanyName", StringTools.RemoveSpecialCharacters(customerInfo.CustomerCompany ?? string.Empty, ""));
                                                // Billing address keys are added only when Address1
                                                // is not blank. Otherwise the customer is created
                                                // with no address fields at all.
                                                if (!string.IsNullOrWhiteSpace(customerInfo.CustomerAddress1) )
                                                {
                                                    // BillAddr and BLine1 both receive the cleaned
                                                    // Address1 value.
                                                    retData.Add("BillAddr", StringTools.RemoveSpecialCharacters(customerInfo.CustomerAddress1 ?? string.Empty, "Address"));
                                                    retData.Add("BLine1", StringTools.RemoveSpecialCharacters(customerInfo.CustomerAddress1 ?? string.Empty, "Address"));
                                                    retData.Add("BLine2", StringTools.RemoveSpecialCharacters(customerInfo.CustomerAddress2 ?? string.Empty, "Address"));
                                                    retData.Add("BCity", StringTools.RemoveSpecialCharacters(customerInfo.CustomerCity ?? string.Empty, "City"));
                                                    retData.Add("BState", StringTools.RemoveSpecialCharacters(customerInfo.CustomerState ?? string.Empty, "State"));
                                                    retData.Add("BPostalCode", StringTools.RemoveSpecialCharacters(customerInfo.CustomerZip ?? string.Empty, "Zip"));
                                                    // The billing country is always "USA", whatever the
                                                    // customer data says.
                                                    retData.Add("BCountry", StringTools.RemoveSpecialCharacters("USA", "Country"));
                                                }
                                                // Create_Customer returns a status string and may
                                                // set CusID through the ref parameter.
                                                response = QBCustomer.Create_Customer(retData, ref CusID, QBCredentialVM);
                                                // Creation counts as a success only when the reply
                                                // is exactly "Find Customer" and CusID is non-empty.
                                                // Any other reply is treated as a failure.
                                                if (response == "Find Customer" && CusID != "")
                                                {
                                                    Log = "Customer create successfully in QB;Customer:" + StringTools.RemoveSpecialCharacters(customerInfo.CustomerDisplayName, "");
                                                    LoggingService.Instance.LogTrace("SyncDailySummary", Log, GlobalPM.Instance.LoggingLevel);
                                                    var saveResult = AddCustomerToRt(customerInfo, CusID);
                                                    // When the save result is null, the log records
                                                    // false.
                                                    LoggingService.Instance.LogTrace("SyncDailySummary", $"Save Customer To RT Result: {saveResult?.Ok ?? false}", GlobalPM.Instance.LoggingLevel);
                                                    result.IsMatch = true;
                                                }
                                                else
                                                {
                                                    // The QB reply is put into the error message so the
                                                    // failure reason can be seen.
                                                    result.ErrorMsg = "Customer not found in QuickBooks and could not be created. QB Response: " + response;
                                                }
                                            }
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                LoggingService.Instance.LogException(ex, GlobalPM.Instance.ExCoreInfo);
                // LogString is appended to, not replaced, and ErrorMsg records the exception
                // message.
                result.LogString += Environment.NewLine + "CheckCustomer Exception: " + ex.Message;
                result.ErrorMsg = "Exception finding customer. Message: " + ex.Message;
            }
            return result;
        }
        #endregion
        /// <summary>
        /// Returns true only when at least one local row with the id from the error was deleted and
        /// saved. Response must not be null, since Contains is called on it directly.
        /// </summary>
        private bool CheckArInvalidCustomerId(viewQuickBooksCustomerArViewModel dr, string Response)
        {
            var isFixed = false;
            if (Response.Contains("Invalid Reference Id : Names element id"))
            {
                // The known error wording is stripped away so that only the id is left. For
                // example, "Sync Error: Invalid Reference Id : Names element id 123 not found"
                // trims down to "123".
                var newStr = Response.Replace("Sync Error:", "");
                newStr = newStr.Replace("Invalid Reference Id : Names element id", "");
                newStr = newStr.Replace("not found", "");
                newStr = newStr.Trim();
                int qbCustomerId;
                // If what is left is not a whole number, nothing is deleted and false is returned.
                if (int.TryParse(newStr, out qbCustomerId))
                {
                    using (var qbCustomerMasterService = new QB_CustomerMasterService())
                    {
                        var qry = new RdbQuery(typeof(QB_CustomerMaster));
                        qry.AddClause(QB_CustomerMasterDataRow.QuickBookIdEntityColumn, EntityQueryOp.EQ, qbCustomerId);
                        // The query selects every QB_CustomerMaster row whose QuickBookId equals
                        // the parsed id.
                        var results = GlobalPM.Instance.PersistenceManager.GetEntities<QB_CustomerMaster>(qry, GlobalPM.Instance.GetQueryStrategy());
                        if (results != null)
                        {
                            var deleted = 0;
                            // Each matching row is taken from the head of the list, marked deleted
                            // and counted, until the list is empty.
                            while (results.Count > 0)
                            {
                                var qb = results[0];
                                results.RemoveAt(0);
                                qb.Delete();
                                deleted++;
                            }
                            if (deleted > 0)
                            {
                                // Changes are saved once, after all the deletions, and only when
                                // at least one row was deleted.
                                GlobalPM.Instance.PersistenceManager.SaveChanges();
                                isFixed = true;
                            }
                        }
                    }
                }
            }
            return isFixed;
        }

        #region Private Methods

        /// <summary>
        /// Returns the QuickBookId of the first stored QB customer matched by a chain of rules,
        /// going from an exact code match to looser field matches. It returns an empty string when
        /// nothing matches, when the matched id is null, or when an exception occurs. The full
        /// customer list is reloaded on every call.
        /// </summary>
        public string FindCustomerLocal(HelperClass.QB_ApiCustomerInfo customerInfo)
        {
            var result = string.Empty;
            string Log = "Filter Customer:";
            try
            {
                List<QB_CustomerMasterViewModel> qbCustomers = LoadQBCustomersFull();
                QB_CustomerMasterViewModel qbCustomer = null;

                var rtCustomerCode = customerInfo.RtCustomerCode;
                var customerId = customerInfo.CustomerId ?? string.Empty;
                // Each name field is normalized: "&amp;" becomes "&", any leftover "amp;" is
                // removed, and the text is trimmed and lowercased. For example, " Smith &amp; Co "
                // becomes "smith & co".
                var firstName = (customerInfo.CustomerFirstName ?? string.Empty).Replace("&amp;", "&").Replace("amp;", "").Trim().ToLower();
                var lastName = (customerInfo.CustomerLastName ?? string.Empty).Replace("&amp;", "&").Replace("amp;", "").Trim().ToLower();
                var company = (customerInfo.CustomerCompany ?? string.Empty).Replace("&amp;", "&").Replace("amp;", "").Trim().ToLower();
                // Only letters and digits are kept in the phone number and spaces are removed.
                // Stored phone numbers are normalized the same way before the exact comparison.
                var phone = StringTools.AlphaNumOnly(customerInfo.CustomerPhone ?? string.Empty).Replace(" ", "");
                // Email and zip are used as given, with only null turned into an empty string.
                var email = customerInfo.CustomerEmail ?? string.Empty;
                var zip = customerInfo.CustomerZip ?? string.Empty;
                var displayName = (customerInfo.CustomerDisplayName ?? string.Empty).Replace("&amp;", "&").Replace("amp;", "").Trim().ToLower();

                Log += $"{Environment.NewLine}Filter Customer Fields:" +
                    $"{Environment.NewLine}RtCustomerCode: {rtCustomerCode}" +
                    $"{Environment.NewLine}CustomerId: {customerId}" +
                    $"{Environment.NewLine}FirstName: {firstName}" +
                    $"{Environment.NewLine}LastName: {lastName}" +
                    $"{Environment.NewLine}Conmpany: {company}" +
                    $"{Environment.NewLine}Phone: {phone}" +
                    $"{Environment.NewLine}Email: {email}" +
                    $"{Environment.NewLine}ZipCode: {zip}" +
                    $"{Environment.NewLine}DisplayName: {displayName}{Environment.NewLine}";
                // A positive RtCustomerCode is matched exactly, and a hit returns at once without
                // calling UpdateQbCustomerCode.
                if (rtCustomerCode > 0)
                {
                    qbCustomer = qbCustomers.FirstOrDefault(f => f.RtCustomerCode == rtCustomerCode);
                    if (qbCustomer != null)
                    {
                        Log += $"{Environment.NewLine}Found QuickBookId via RtCustomerCode: {qbCustomer.QuickBookId}";
                        result = qbCustomer.QuickBookId?.ToString() ?? string.Empty;
                        return result;
                    }
                    Log += $"{Environment.NewLine}Could Not Match via RtCustomerCode";
                }
                if (!string.IsNullOrWhiteSpace(customerId))
                {
                    // The incoming customer id is compared with each stored record's Other field.
                    qbCustomer = qbCustomers.FirstOrDefault(f => f.Other.IsEqual(customerId));
                    if (qbCustomer != null)
                    {
                        Log += $"{Environment.NewLine}Found QuickBookId via CustomerId: {qbCustomer.QuickBookId}";
                        // On this match and every later one, UpdateQbCustomerCode is called with
                        // the record and the incoming info before the id is returned.
                        UpdateQbCustomerCode(qbCustomer, customerInfo);
                        result = qbCustomer.QuickBookId?.ToString() ?? string.Empty;
                        return result;
                    }
                    Log += $"{Environment.NewLine}Could Not Match via CustomerId";
                }
                // This is the strictest field rule and needs company, phone, email and zip to be
                // non-blank. Each later block drops one or more of these requirements.
                if (!string.IsNullOrWhiteSpace(company) && !string.IsNullOrWhiteSpace(phone) && !string.IsNullOrWhiteSpace(email) && !string.IsNullOrWhiteSpace(zip))
                {
                    qbCustomer = qbCustomers.FirstOrDefault(f => (f.CompanyName.IsEqual(company))
                                                                      && (StringTools.AlphaNumOnly(f.PrimaryPhone).Replace(" ","").Equals(phone))
                                                                      && (f.PrimaryEmailAddr.IsEqual(email))
                                                                     && f.PostalCode.IsEqual(zip));
                    if (qbCustomer != null)
                    {
                        Log += $"{Environment.NewLine}Found QuickBookId via Company, Phone, Email, Zip: {qbCustomer.QuickBookId}";
                        UpdateQbCustomerCode(qbCustomer, customerInfo);
                        result = qbCustomer.QuickBookId?.ToString() ?? string.Empty;
                        return result;
                    }
                    Log += $"{Environment.NewLine}Could Not Match via Company, Phone, Email, Zip";
                }
                // This rule is the same as the one before it, without the phone number.
                if (!string.IsNullOrWhiteSpace(company) && !string.IsNullOrWhiteSpace(email) && !string.IsNullOrWhiteSpace(zip))
                {
                    qbCustomer = qbCustomers.FirstOrDefault(f => (f.CompanyName.IsEqual(company))
                                                                          && (f.PrimaryEmailAddr.IsEqual(email))
                                                                     && (f.PostalCode.IsEqual(zip)));
                    if (qbCustomer != null)
                    {
                        Log += $"{Environment.NewLine}Found QuickBookId via Company, Email, Zip: {qbCustomer.QuickBookId}";
                        UpdateQbCustomerCode(qbCustomer, customerInfo);
                        result = qbCustomer.QuickBookId?.ToString() ?? string.Empty;
                        return result;
                    }
                    Log += $"{Environment.NewLine}Could Not Match via Company, Email, Zip";
                }
                // This rule needs the company and email only.
                if (!string.IsNullOrWhiteSpace(company) && !string.IsNullOrWhiteSpace(email))
                {
                    qbCustomer = qbCustomers.FirstOrDefault(f => (f.CompanyName.IsEqual(company))
                                                                          && (f.PrimaryEmailAddr.IsEqual(email)));
                    if (qbCustomer != null)
                    {
                        Log += $"{Environment.NewLine}Found QuickBookId via Company and Email: {qbCustomer.QuickBookId}";
                        UpdateQbCustomerCode(qbCustomer, customerInfo);
                        result = qbCustomer.QuickBookId?.ToString() ?? string.Empty;
                        return result;
                    }
                    Log += $"{Environment.NewLine}Could Not Match via Company and Email";
                }
                // This rule matches on email alone.
                if (!string.IsNullOrWhiteSpace(email))
                {
                    qbCustomer = qbCustomers.FirstOrDefault(f => (f.PrimaryEmailAddr.IsEqual(email)));
                    if (qbCustomer != null)
                    {
                        Log += $"{Environment.NewLine}Found QuickBookId via Email: {qbCustomer.QuickBookId}";
                        UpdateQbCustomerCode(qbCustomer, customerInfo);
                        result = qbCustomer.QuickBookId?.ToString() ?? string.Empty;
                        return result;
                    }
                    Log += $"{Environment.NewLine}Could Not Match via Email";
                }
                if (!string.IsNullOrWhiteSpace(company) && !string.IsNullOrWhiteSpace(phone))
                {
                    // Here the company only has to appear inside the lowercased display name. Zip
                    // is not checked for blank, and because Contains("") is true, an empty zip
                    // lets any postal code match.
                    qbCustomer = qbCustomers.FirstOrDefault(f => f.DisplayName.Trim().ToLower().Contains(company)
                                                                      && (StringTools.AlphaNumOnly(f.PrimaryPhone).Replace(" ", "").Equals(phone))
                                                                     && ((f.PostalCode ?? string.Empty).Trim().ToLower().Contains(zip)));
                    if (qbCustomer != null)
                    {
                        Log += $"{Environment.NewLine}Found QuickBookId via Company, Phone, and Postal Code: {qbCustomer.QuickBookId}";
                        UpdateQbCustomerCode(qbCustomer, customerInfo);
                        result = qbCustomer.QuickBookId?.ToString() ?? string.Empty;
                        return result;
                    }
                    Log += $"{Environment.NewLine}Could Not Match via Company, Phone, and Postal Code";
                }
                // Only one of first or last name has to be non-blank. An empty part matches every
                // display name, so last name "lee" alone matches a display name of "Ann Lee".
                if ((!string.IsNullOrWhiteSpace(firstName) || !string.IsNullOrWhiteSpace(lastName)) && !string.IsNullOrWhiteSpace(phone))
                {
                    qbCustomer = qbCustomers.FirstOrDefault(f => (f.DisplayName.Trim().ToLower().Contains(firstName) && f.DisplayName.Trim().ToLower().Contains(lastName))
                                                                      && (StringTools.AlphaNumOnly(f.PrimaryPhone).Replace(" ", "").Equals(phone))
                                                                     && ((f.PostalCode ?? string.Empty).Trim().ToLower().Contains(zip)));
                    if (qbCustomer != null)
                    {
                        Log += $"{Environment.NewLine}Found QuickBookId via Name, Phone, and Postal Code: {qbCustomer.QuickBookId}";
                        UpdateQbCustomerCode(qbCustomer, customerInfo);
                        result = qbCustomer.QuickBookId?.ToString() ?? string.Empty;
                        return result;
                    }
                    Log += $"{Environment.NewLine}Could Not Match via Name, Phone, and Postal Code";
                    // The same name and phone rule is tried again, this time without the postal
                    // code.
                    qbCustomer = qbCustomers.FirstOrDefault(f => (f.DisplayName.Trim().ToLower().Contains(firstName) && f.DisplayName.Trim().ToLower().Contains(lastName))
                                                                      && (StringTools.AlphaNumOnly(f.PrimaryPhone).Replace(" ", "").Equals(phone)));
                    if (qbCustomer != null)
                    {
                        Log += $"{Environment.NewLine}Found QuickBookId via Name and Phone: {qbCustomer.QuickBookId}";
                        UpdateQbCustomerCode(qbCustomer, customerInfo);
                        result = qbCustomer.QuickBookId?.ToString() ?? string.Empty;
                        return result;
                    }
                }
                else
                {
                    // This message is written only when the name-and-phone block is skipped
                    // because no name or no phone was given.
                    Log += $"{Environment.NewLine}Could Not Match via Name and Phone";
                }
                if (!string.IsNullOrWhiteSpace(phone))
                {
                    // Stored records with a blank phone are skipped, so an empty stored phone
                    // cannot match.
                    qbCustomer = qbCustomers.FirstOrDefault(f => (!string.IsNullOrWhiteSpace(f.PrimaryPhone) && StringTools.AlphaNumOnly(f.PrimaryPhone).Replace(" ", "").Equals(phone)));
                    if (qbCustomer != null)
                    {
                        Log += $"{Environment.NewLine}Found QuickBookId via Phone: {qbCustomer.QuickBookId}";
                        UpdateQbCustomerCode(qbCustomer, customerInfo);
                        result = qbCustomer.QuickBookId?.ToString() ?? string.Empty;
                        return result;
                    }
                    Log += $"{Environment.NewLine}Could Not Match via Phone";
                }
                if (!string.IsNullOrWhiteSpace(displayName))
                {
                    // The display name compared here is the normalized one, with the "&amp;" fix
                    // and lowercasing applied.
                    qbCustomer = qbCustomers.FirstOrDefault(f => (f.DisplayName.IsEqual(displayName)));
                    if (qbCustomer != null)
                    {
                        Log += $"{Environment.NewLine}Found QuickBookId via DisplayName: {qbCustomer.QuickBookId}";
                        UpdateQbCustomerCode(qbCustomer, customerInfo);
                        result = qbCustomer.QuickBookId?.ToString() ?? string.Empty;
                        return result;
                    }
                    Log += $"{Environment.NewLine}Could Not Match via DisplayName";
                }
                if (!string.IsNullOrWhiteSpace(company))
                {
                    // This last rule matches on the company name alone, and no match after it
                    // leaves the result empty.
                    qbCustomer = qbCustomers.FirstOrDefault(f => f.CompanyName.IsEqual(company));
                    if (qbCustomer != null)
                    {
                        Log += $"{Environment.NewLine}Found QuickBookId via CompanyName: {qbCustomer.QuickBookId}";
                        UpdateQbCustomerCode(qbCustomer, customerInfo);
                        result = qbCustomer.QuickBookId?.ToString() ?? string.Empty;
                        return result;
                    }
                    Log += $"{Environment.NewLine}Could Not Match via CompanyName";
                }
            }
            catch (Exception ex)
            {
                // Exceptions are logged and then swallowed. Because result is assigned only just
                // before each return, an exception leaves it empty.
                LoggingService.Instance.LogException(ex, GlobalPM.Instance.ExCoreInfo);
            }

            return result;
        }
        }
        #endregion
}
