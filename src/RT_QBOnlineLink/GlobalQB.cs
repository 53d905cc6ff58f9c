/*
 * Keeps the QuickBooks Online credential used by the sync and copies reference data from
 * QuickBooks into local tables. LoadQBOConfig must run first: it fills QBCredential from the
 * database or creates one, then wraps it in QBCredentialVM, which the account, item and tax-code
 * pulls pass to the QBCls helpers while reading CompanyCode from QBCredential.
 * RunQuickBooksApiRefresh trades the stored refresh token for a new access token, writes changed
 * tokens back onto that same entity and saves it. GetAccounts, GetItems and GetTaxes fetch from
 * QuickBooks only when the matching local table has no rows for the company, and they return
 * status text instead of throwing.
 */
using Newtonsoft.Json;
using QBCls.Models;
using EntityServices.Services;
using EntityServices.ViewModels;
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using System.Net;
using IdeaBlade.Persistence;
using IdeaBlade.Persistence.Rdb;
using System.Collections.Specialized;
using EntityServices.DTO;
using RT2_5.Models;
using System.Xml;
using System.Linq;
using System.Security.Cryptography;
using RT2_5.Models.Extensions;
using System.Windows.Forms;
using QBCls;
using RT_QBOnlineLink.ViewModels;
using Customer = QBCls.Models.Customer;

namespace RT_QBOnlineLink
{
    public sealed partial class GlobalQB
    {
		#region Vars
			/// <summary>
			/// Starts with an empty handler so raising the event never needs a null check.
			/// </summary>
			public event MainMessagePumpEvent SendMessage = delegate { };
			private List<RtCustomerMappingViewModel> _rtCustomers = new List<RtCustomerMappingViewModel>();
			private EntityList<QB_CustomerMaster> _qbCustomers = new EntityList<QB_CustomerMaster>();
			private List<Customer> _rawQbCustomers = new List<Customer>();
			private Dictionary<string, List<Customer>> _qbCustomerDictionary = new Dictionary<string, List<Customer>>();
		#endregion
	
		/// <summary>
		/// Set by LoadQBOConfig and updated in place by RunQuickBooksApiRefresh; the pulls read
		/// CompanyCode from it, so a null credential makes them throw and return the exception
		/// text.
		/// </summary>
		public QBCredential QBCredential;
		public QBCredentialViewModel QBCredentialVM;
        NameValueCollection retData = new NameValueCollection();
        StringBuilder ItemInfo = new StringBuilder();
        private Dictionary<string, XmlNode> _journals;
        string TxnID = "";
        string SyncToken = "";
        string CustomerID = "";
        private List<Vendor> _qbVendors;

		/// <summary>
		/// Only prepares empty collections; no credential exists until LoadQBOConfig runs.
		/// </summary>
		public GlobalQB()
        {
            retData = new NameValueCollection();
            ItemInfo = new StringBuilder();
            _journals = new Dictionary<string, XmlNode>();
            _qbVendors = new List<Vendor>();
        }

        public void LoadQBOConfig()
        {
            using (QBCredentialService service = new QBCredentialService())
            {
                // The search is built with 0L, and only the first credential returned is kept; any
                // further rows are ignored.
                QbCredentialSearchDTO search = new QbCredentialSearchDTO(0L);
                EntityList<QBCredential> credentials = service.SearchBy(GlobalPM.Instance.PersistenceManager, search, EntityServices.Services.LoggingService.Instance, GlobalPM.Instance.GetQueryStrategy(), GlobalPM.Instance.LoggingLevel);
                if (credentials != null && credentials.Count > 0)
                {
                    QBCredential = credentials.FirstOrDefault();
                }
            }

            // When no credential was found, a new entity is created for GlobalPM's company code,
            // with all five sync and payment timestamps set to now; it is not saved here.
            if (QBCredential == null || QBCredential.IsNullEntity)
            {
                QBCredential = QBCredential.Create(GlobalPM.Instance.PersistenceManager, GlobalPM.Instance.CompanyCode, EntityServices.Services.LoggingService.Instance, GlobalPM.Instance.LoggingLevel);

                QBCredential.LastSyncArTime = DateTime.Now;
                QBCredential.LastSyncBillTime = DateTime.Now;
                QBCredential.LastSyncInvoiceTime = DateTime.Now;
                QBCredential.LastPaymentTime= DateTime.Now;
                QBCredential.LastBillPaymentTime = DateTime.Now;
            }            

            // Rebuilt after the credential is chosen so the view model wraps this credential and
            // not an earlier one.
            LoadQBOConfigVM();
        }
        /// <summary>
        /// Call only after QBCredential is set; the pull methods hand this view model to QBCls, not
        /// the entity.
        /// </summary>
        public void LoadQBOConfigVM()
        {
            QBCredentialVM = new QBCredentialViewModel(QBCredential);
        }



        /// <summary>
        /// Runs the OAuth2 refresh-token grant against QboTokenUrl. Each outcome is appended to
        /// retStatus, which is written once as a QbSync trace at the end; no exception reaches the
        /// caller.
        /// </summary>
        public void RunQuickBooksApiRefresh()
        {
            string retStatus = "Performing Refresh of QuickBooks Access Token";
            bool refreshError = false;
            try
            {
                string accessToken = "";
                // Client id and secret are joined with a colon and Base64-encoded for HTTP Basic
                // auth; for example, id "abc" and secret "xyz" give "abc:xyz", which is sent as
                // "Basic YWJjOnh5eg==".
                string clientCredentials = string.Format("{0}:{1}", QBCredential.ClientId, QBCredential.ClientSecretKey);
                string base64 = Convert.ToBase64String(Encoding.ASCII.GetBytes(clientCredentials));
                string authorization = string.Format("{0} {1}", "Basic", base64);

                // The form body carries the grant type and the stored refresh token; ContentLength
                // is set from its ASCII bytes before the request stream is written.
                string content = string.Format("grant_type=refresh_token&refresh_token={0}", QBCredential.RefreshToken);
                var request = (HttpWebRequest)WebRequest.Create(Properties.Settings.Default.QboTokenUrl);
                request.Method = "POST";
                request.ContentType = "application/x-www-form-urlencoded";
                request.Accept = "application/json";
                request.Headers[HttpRequestHeader.Authorization] = authorization;
                byte[] contentBytes = Encoding.ASCII.GetBytes(content);
                request.ContentLength = contentBytes.Length;
                using (Stream stream = request.GetRequestStream())
                {
                    stream.Write(contentBytes, 0, contentBytes.Length);
                }
                try
                {
                    // GetResponse throws WebException for an error status, so failed replies are
                    // handled in the catch below, not here.
                    var httpResponse = (HttpWebResponse)request.GetResponse();
                    using (var streamReader = new StreamReader(httpResponse.GetResponseStream()))
                    {
                        var result = streamReader.ReadToEnd();
                        // The JSON reply is read as a string-to-string dictionary; an "error" key
                        // with a non-null value marks the refresh as failed, and that blocks the
                        // save below.
                        var response = JsonConvert.DeserializeObject<Dictionary<string, string>>(result);
                        if (response.ContainsKey("error"))
                        {
                            if (response["error"] != null)
                            {
                                retStatus = retStatus + Environment.NewLine + "Refresh Error: " + response["error"];
                                refreshError = true;
                            }
                        }
                        else
                        {
                            // Tokens are taken only when refresh_token is present; access_token is
                            // read only inside this branch, so a reply that carries only
                            // access_token changes nothing.
                            if (response.ContainsKey("refresh_token"))
                            {
                                var refreshToken = response["refresh_token"];
                                // RefreshTokenLastChange moves only when the returned refresh
                                // token differs from the stored one.
                                if (!QBCredential.RefreshToken.Equals(refreshToken))
                                {
                                    QBCredential.RefreshTokenLastChange = DateTime.Now;
                                    QBCredential.RefreshToken = refreshToken;
                                }
                                if (response.ContainsKey("access_token"))
                                {
                                    accessToken = response["access_token"];
                                    // AccesTokenLastChange moves only on a new value, but
                                    // AccessToken is assigned either way.
                                    if (!QBCredential.AccessToken.Equals(accessToken))
                                    {
                                        QBCredential.AccesTokenLastChange = DateTime.Now;
                                    }
                                    QBCredential.AccessToken = accessToken;
                                    retStatus = retStatus + Environment.NewLine + "QuickBooks Access Token generated successfully";
                                }
                            }
                        }
                    }
                }

                catch (WebException ex)
                {
                    // A protocol error means the server answered with an HTTP error status; its
                    // WWW-Authenticate header, if present, is logged as an exception and its body
                    // is appended to the status. Any other failure adds only the exception
                    // message. Neither path sets refreshError.
                    if (ex.Status == WebExceptionStatus.ProtocolError)
                    {
                        HttpWebResponse errorResponse = ex.Response as HttpWebResponse;
                        if (errorResponse != null)
                        {
                            var message = errorResponse.GetResponseHeader("WWW-Authenticate");
                            if (message != null && message != "")
                            {
                                var authenticateError = new Exception(message);
                                LoggingService.Instance.LogException(authenticateError, GlobalPM.Instance.ExCoreInfo, false);
                            }
                            using (StreamReader reader = new StreamReader(errorResponse.GetResponseStream()))
                            {
                                var errorBody = reader.ReadToEnd();
                                if (errorBody != null && errorBody != "")
                                {
                                    retStatus = retStatus + Environment.NewLine + errorBody;
                                }

                            }
                        }
                    }
                    else
                    {
                        retStatus = retStatus + Environment.NewLine + "Refresh Error: " + ex.Message;
                    }
                }
                // The save runs only when the entity is in Modified state, so a credential still
                // in Added state is not saved here, and a refresh that changed no field writes
                // nothing.
                if (!refreshError && QBCredential != null && !QBCredential.IsNullEntity && QBCredential.RowState == System.Data.DataRowState.Modified)
                {
                    try
                    {
                        // SaveChanges takes a list, so the single credential is wrapped in one.
                        var entities = new EntityList<Entity>();
                        entities.Add(QBCredential);
                        GlobalPM.Instance.PersistenceManager.SaveChanges(entities);
                    }
                    catch (Exception ex)
                    {
                        // A failed save leaves the new tokens on the in-memory credential and only
                        // reports the failure in the trace.
                        retStatus = retStatus + Environment.NewLine + "Save Exception: " + ex.Message;
                    }
                }
                
            }
            catch (Exception ex)
            {
                retStatus = retStatus + Environment.NewLine + "RunQuickBooksApiRefresh 2 Exception: " + ex.Message;
            }

            // The trace is written whether the refresh succeeded or failed; it is the only record
            // of the outcome.
            LoggingService.Instance.LogTrace("QbSync", retStatus, GlobalPM.Instance.LoggingLevel);
        }

        /// <summary>
        /// Fills the local account table from QuickBooks for the credential's company, but only
        /// when that table has no rows yet; otherwise nothing is fetched and an empty string is
        /// returned.
        /// </summary>
        public string GetAccounts()
        {
            string rtnMsg = string.Empty;
            try
            {
                var entities = new EntityList<Entity>();
                var qba = new QBCls.Models.Account();              

                // The view models built from the stored rows serve only as the check for accounts
                // already present.
                var QB_AccountMasterViewModels = new List<QB_AccountMasterViewModel>();
                EntityList<QB_AccountMaster> dbModels = new EntityList<QB_AccountMaster>();
                using (QB_AccountMasterService service = new QB_AccountMasterService())
                {
                    QB_AccountMasterSearchDTO SearchDto = new QB_AccountMasterSearchDTO(QBCredential.CompanyCode);
                    dbModels = service.SearchBy(GlobalPM.Instance.PersistenceManager, SearchDto, LoggingService.Instance, GlobalPM.Instance.GetQueryStrategy(), GlobalPM.Instance.LoggingLevel);
                    foreach (QB_AccountMaster dm in dbModels)
                    {
                        QB_AccountMasterViewModels.Add(new QB_AccountMasterViewModel(dm));
                    }
                }


                // The QuickBooks fetch happens only when no stored account was found for the
                // company.
                if (QB_AccountMasterViewModels == null || QB_AccountMasterViewModels.Count == 0)
                {
                    var allAccounts = QBAccount.GetAccounts(qba, QBCredentialVM);
                    foreach (QBCls.Models.Account dr in allAccounts)
                    {
                        int quickbookId;
                        // A missing or non-numeric Id fails TryParse and leaves quickbookId at 0,
                        // so that account is stored with QuickBookId 0.
                        int.TryParse(dr.Id, out quickbookId);
                        var qbAccount = QB_AccountMasterViewModels.Find(delegate (QB_AccountMasterViewModel x) { return x.QuickBookId == quickbookId; });
                        QB_AccountMaster dm = null;
                        //new
                        if (qbAccount == null)
                        {
                            dm = QB_AccountMaster.Create(GlobalPM.Instance.PersistenceManager, QBCredential.CompanyCode, EntityServices.Services.LoggingService.Instance, GlobalPM.Instance.LoggingLevel);
                            dm.QuickBookId = quickbookId;
                        }
                        else
                        {//already have
                            dm = dbModels.Find(delegate (QB_AccountMaster x) { return x.QuickBookId == quickbookId; });
                        }
                        // Name, types and active flag are copied, and only entities in Added or
                        // Modified state are queued, so rows that did not change are not written
                        // again.
                        if (dm != null && !dm.IsNullEntity)
                        {
                            dm.Name = dr.Name;
                            dm.AccountType = dr.AccountType;
                            dm.AccountSubType = dr.AccountSubType;
                            dm.Active = dr.Active;
                            if (dm.RowState == System.Data.DataRowState.Added || dm.RowState == System.Data.DataRowState.Modified)
                                entities.AddSafe(dm);
                        }
                    }
                    // One SaveChanges call writes every queued account; the success line is added
                    // only when something was queued.
                    if (entities.Count > 0)
                    {
                        GlobalPM.Instance.PersistenceManager.SaveChanges(entities);
                        rtnMsg = rtnMsg + Environment.NewLine + "QB New Accounts Saved.";
                    }

                }
            }
            catch (Exception ex)
            {
                // The exception is logged and its message appended, so callers see a failure only
                // through the returned text; nothing queued is saved when the throw comes before
                // SaveChanges.
                LoggingService.Instance.LogException(ex, GlobalPM.Instance.ExCoreInfo, false);
                rtnMsg = rtnMsg + Environment.NewLine + "GetAccounts Exception: " + ex.Message;
            }
            return rtnMsg;
        }

        /// <summary>
        /// Follows the same empty-table rule as GetAccounts, for items. An item with no stored
        /// match is created with its parsed QuickBooks id, name, type and active flag; matched
        /// items are left unchanged.
        /// </summary>
        public string GetItems()
        {
            string rtnMsg = string.Empty;
            try
            {
                var entities = new EntityList<Entity>();
                var qbi = new QBCls.Models.Item();

                var QB_ItemMasterViewModels = new List<QB_ItemMasterViewModel>();
                using (QB_ItemMasterService service = new QB_ItemMasterService())
                {
                    QB_ItemMasterSearchDTO SearchDto = new QB_ItemMasterSearchDTO(QBCredential.CompanyCode);
                    var dbModels = service.SearchBy(GlobalPM.Instance.PersistenceManager, SearchDto, LoggingService.Instance, GlobalPM.Instance.GetQueryStrategy(), GlobalPM.Instance.LoggingLevel);
                    foreach (QB_ItemMaster dm in dbModels)
                    {
                        QB_ItemMasterViewModels.Add(new QB_ItemMasterViewModel(dm));
                    }
                }


                if (QB_ItemMasterViewModels == null || QB_ItemMasterViewModels.Count == 0)
                {
                    var allItems = QBItem.GetItem_All(qbi, QBCredentialVM);
                    foreach (QBCls.Models.Item dr in allItems)
                    {
                        int quickbookId;
                        // As in GetAccounts, an Id that does not parse becomes 0.
                        int.TryParse(dr.Id, out quickbookId);
                        var qbItem = QB_ItemMasterViewModels.Find(delegate (QB_ItemMasterViewModel x) { return x.QuickBookId == quickbookId; });
                        if (qbItem == null)
                        {
                            // The QuickBooks id is passed into Create here, rather than being set
                            // afterwards as for accounts.
                            var dm = QB_ItemMaster.Create(GlobalPM.Instance.PersistenceManager, QBCredential.CompanyCode, quickbookId, EntityServices.Services.LoggingService.Instance, GlobalPM.Instance.LoggingLevel);
                            dm.Name = dr.Name;
                            dm.ItemType = dr.ItemType;
                            dm.Active = dr.Active;
                            entities.Add(dm);
                        }

                    }
                    if (entities.Count > 0)
                    {
                        GlobalPM.Instance.PersistenceManager.SaveChanges(entities);
                        rtnMsg = rtnMsg + Environment.NewLine + "QB New Items Saved.";
                    }
                }
            }
            catch (Exception ex)
            {
                LoggingService.Instance.LogException(ex, GlobalPM.Instance.ExCoreInfo, false);
                rtnMsg = rtnMsg + Environment.NewLine + "GetItems Exception: " + ex.Message;
            }
            return rtnMsg;
        }

        /// <summary>
        /// Follows the same pattern for tax codes, except that the QuickBooks Id is used unparsed,
        /// both for the match and for Create.
        /// </summary>
        public string GetTaxes()
        {
            string rtnMsg = string.Empty;
            try
            {
                var entities = new EntityList<Entity>();
                var qbi = new QBCls.Models.TaxCode();

                var QB_TaxCodeViewModels = new List<QB_TaxCodeViewModel>();
                using (QB_TaxCodeService service = new QB_TaxCodeService())
                {
                    QB_TaxCodeSearchDTO SearchDto = new QB_TaxCodeSearchDTO(QBCredential.CompanyCode);
                    var dbModels = service.SearchBy(GlobalPM.Instance.PersistenceManager, SearchDto, LoggingService.Instance, GlobalPM.Instance.GetQueryStrategy(), GlobalPM.Instance.LoggingLevel);
                    foreach (QB_TaxCode dm in dbModels)
                    {
                        QB_TaxCodeViewModels.Add(new QB_TaxCodeViewModel(dm));
                    }
                }


                if (QB_TaxCodeViewModels == null || QB_TaxCodeViewModels.Count == 0)
                {
                    var allItems = QBTaxCode.GetItem(qbi, QBCredentialVM);
                    foreach (var dr in allItems)
                    {

                        // The match compares QuickBookId with dr.Id directly, with no TryParse
                        // step.
                        var qbItem = QB_TaxCodeViewModels.Find(delegate (QB_TaxCodeViewModel x) { return x.QuickBookId == dr.Id; });
                        if (qbItem == null)
                        {
                            var dm = QB_TaxCode.Create(GlobalPM.Instance.PersistenceManager, QBCredential.CompanyCode, dr.Id, EntityServices.Services.LoggingService.Instance, GlobalPM.Instance.LoggingLevel);
                            dm.Name = dr.Name;                            
                            dm.Active = dr.Active;
                            entities.Add(dm);
                        }

                    }
                    // The message is added only when at least one new tax code was queued, so an
                    // empty string means that nothing was fetched or nothing was new.
                    if (entities.Count > 0)
                    {
                        GlobalPM.Instance.PersistenceManager.SaveChanges(entities);
                        rtnMsg = rtnMsg + Environment.NewLine + "QB New TaxCodes Saved.";
                    }
                }
            }
            catch (Exception ex)
            {
                LoggingService.Instance.LogException(ex, GlobalPM.Instance.ExCoreInfo, false);
                rtnMsg = rtnMsg + Environment.NewLine + "GetTaxes Exception: " + ex.Message;
            }
            return rtnMsg;
        }

        #region Lazy Singleton Functions
        /// <summary>
        /// Returns lazy.Value, so every caller shares one GlobalQB, together with its credential
        /// and the other state fields above.
        /// </summary>
        public static GlobalQB Instance { get { return lazy.Value; } }
        #endregion
    }
}
