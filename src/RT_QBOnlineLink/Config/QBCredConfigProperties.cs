/*
 * Wraps a QBCredential for editing in a property grid. The constructor copies the connection ids,
 * tokens, sync switches and last-sync timestamps from the credential, and takes the memory-logging
 * values from application settings. Each public property has a backing field and a setter that
 * stores the value and raises a change notification by name through the base class. Attributes
 * group the properties under Configuration and Logging, set their labels, hide one of them and
 * pick a converter or editor. The redirect URL is fixed at construction and is read-only. Nothing
 * in this class writes values back to the credential or to the settings.
 */
using System;
using System.Linq;
using EntityServices.Models;
using System.ComponentModel;
using EntityServices.Filtering;
using System.Configuration;
using DevExpress.XtraEditors.Repository;
using RT2_5.Models;
using System.ComponentModel.DataAnnotations;


namespace RT_QBOnlineLink.Config
{
    public class QBCredConfigProperties : BaseFilterProperties
    {
        /// <summary>
        /// Each public property has one backing field. Every field except _qbRedirectUrl is
        /// assigned only through its setter, so every change raises a notification.
        /// </summary>
        private string _qbRedirectUrl;
        /// <summary>
        /// The selected browser entry starts as the first item from AuthBrowserService, or null
        /// when that list is empty.
        /// </summary>
        private FilterTypeBase _authBrowser;
        private string _realmId;
        private string _clientId;
        private string _clientSecretId;
        private string _qbAccessToken;
        private string _qbRefreshToken;
        private bool _syncPayments;
        private bool _syncFinanceCharges;
        private bool _billSyncInvoiceNumAsRefNum;
        /// <summary>
        /// Each last-sync time is nullable. A null is copied straight from the credential when it
        /// has no time recorded, and nothing here replaces it with a default.
        /// </summary>
        private DateTime? _lastSyncArTime;
        private DateTime? _lastSyncBillTime;
        private DateTime? _lastSyncInvoiceTime;
        private DateTime? _lastPaymentTime;
        private DateTime? _lastBillPaymentTime;
        private bool _syncFromAppDailySum;
        private bool _syncFromAppArPush;        // From app - AR
        private bool _syncFromAppReceive; // From app - Receiving/Bills
        private bool _syncFromAppUnpaidInvoice;
        private bool _syncFromAppArPull;
        /// <summary>
        /// These three logging fields are filled from application settings, not from the credential
        /// passed to the constructor.
        /// </summary>
        private bool _logMemoryEnabled;
        private int _logMemoryIntervalMinutes;
        private int _logMemoryMaxDays;


        // Constructor
        public QBCredConfigProperties(QBCredential qbCredential)
        {
            // This value is assigned to the field directly because QbRedirectUrl has no setter. It
            // is the same for every instance, and no notification is raised for it.
            _qbRedirectUrl = "https://qb.example/QBOnlineAuth/Authorization.aspx";
            // FirstOrDefault yields null if the shared browser list is empty, so anything that
            // reads AuthBrowser must allow a null selection.
            AuthBrowser = AuthBrowserService.GetTypeList().FirstOrDefault();

            // The remaining assignments go through the property setters, so each one fires a
            // change notification during construction. qbCredential must not be null, or this
            // first member access throws a NullReferenceException.
            RealmId = qbCredential.RealmId;
            ClientId = qbCredential.ClientId;
            // The credential names this value ClientSecretKey, while the grid shows it as Client
            // Secret Id.
            ClientSecretId = qbCredential.ClientSecretKey;
            // The tokens are copied as string values. A later change to the credential's tokens
            // does not reach this object, so it needs a new instance or a setter call.
            QbAccessToken = qbCredential.AccessToken;
            QbRefreshToken = qbCredential.RefreshToken;
            SyncPayments = qbCredential.SyncPayments;
            SyncFinanceCharges = qbCredential.SyncFinanceCharges;
            BillSyncInvoiceNumAsRefNum = qbCredential.BillSyncInvoiceNumAsRefNum;
            // The timestamps map one-to-one by name. This includes the invoice time, which the
            // grid labels as the daily summary time.
            LastSyncArTime = qbCredential.LastSyncArTime;
            LastSyncBillTime = qbCredential.LastSyncBillTime;
            LastSyncInvoiceTime = qbCredential.LastSyncInvoiceTime;
            LastPaymentTime = qbCredential.LastPaymentTime;
            LastBillPaymentTime = qbCredential.LastBillPaymentTime;
            SyncFromAppArPull = qbCredential.SyncFromAppArPull;
            SyncFromAppArPush = qbCredential.SyncFromAppArPush;
            SyncFromAppDailySum = qbCredential.SyncFromAppDailySum;
            SyncFromAppReceive = qbCredential.SyncFromAppReceive;
            SyncFromAppUnpaidInvoice = qbCredential.SyncFromAppUnpaidInvoice;
            // The memory-logging values come from Properties.Settings.Default. Editing them here
            // changes only this object, since no setter writes back to the settings.
            LogMemoryEnabled = Properties.Settings.Default.LogMemoryEnabled;
            LogMemoryIntervalMinutes = Properties.Settings.Default.LogMemoryIntervalMinutes;
            LogMemoryMaxDays = Properties.Settings.Default.LogMemoryMaxDays;

        }

        /// <summary>
        /// This property is read-only in the grid because it has no setter. It always returns the
        /// URL fixed in the constructor.
        /// </summary>
        [DisplayName("QB Redirect URL")]
        [Category("Configuration")]
        [Description("")]
        public string QbRedirectUrl
        {
            get { return _qbRedirectUrl; }
        }

        /// <summary>
        /// The value is displayed through AuthBrowserConverter. The setter accepts any
        /// FilterTypeBase, including null, without checking it against the browser list.
        /// </summary>
        [DisplayName("Auth Browser")]
        [Category("Configuration")]
        [Description("")]
        [TypeConverter(typeof(AuthBrowserConverter))]
        public FilterTypeBase AuthBrowser
        {
            get
            {
                return _authBrowser;
            }

            set 
            { 
              _authBrowser = value;
                NotifyPropertyChanged("AuthBrowser");
            }
            
        }


        /// <summary>
        /// Like every setter here, this one stores the value unconditionally and notifies even when
        /// the value is unchanged. The literal name passed must be kept in step with the property
        /// name if the property is renamed.
        /// </summary>
        [DisplayName("QB Company Realm Id")]
        [Category("Configuration")]
        [Description("")]
        public string RealmId
        {
            get
            {
                return _realmId;
            }

            set
            {
                _realmId = value;
                NotifyPropertyChanged("RealmId");
            }
        }

        [DisplayName("Client Id")]
        [Category("Configuration")]
        [Description("")]
        public string ClientId
        {
            get
            {
                return _clientId;
            }
            set 
            { 
                _clientId = value;
                NotifyPropertyChanged("ClientId");
            }
        }

        [DisplayName("Client Secret Id")]
        [Category("Configuration")]
        [Description("")]
        public string ClientSecretId
        {
            get
            {
                return _clientSecretId;
            }

            set 
            { 
              _clientSecretId = value;
                NotifyPropertyChanged("ClientSecretId");
            }
        }

        /// <summary>
        /// The Editor attribute requests DevExpress's RepositoryItemMemoEdit, so the long token can
        /// be viewed and edited across several lines.
        /// </summary>
        [DisplayName("QB Access Token")]
        [Category("Configuration")]
        [Description("")]
        [Editor(typeof(RepositoryItemMemoEdit), typeof(RepositoryItemMemoEdit))]
        public string QbAccessToken
        {
            get
            {
                return _qbAccessToken;
            }
            set 
            { 
                _qbAccessToken = value;
                NotifyPropertyChanged("QbAccessToken");
            }
        }


        /// <summary>
        /// Unlike QbAccessToken, this property has no memo editor, so it uses the grid's default
        /// string editor.
        /// </summary>
        [DisplayName("QB Refresh Token")]
        [Category("Configuration")]
        [Description("")]
        public string QbRefreshToken
        {
            get
            {
                return _qbRefreshToken;
            }

            set 
            { 
               _qbRefreshToken = value;
                NotifyPropertyChanged("QbRefreshToken");
            }
        }

        /// <summary>
        /// This flag is copied from the credential's SyncPayments. SyncFromAppArPull below has a
        /// similar label but is a separate flag with its own field.
        /// </summary>
        [DisplayName("Pull AR Payments from QuickBooks")]
        [Category("Configuration")]
        [Description("")]
        public bool SyncPayments
        {
            get
            {
                return _syncPayments;
            }

            set 
            { 
              _syncPayments = value;
                NotifyPropertyChanged("SyncPayments");
            }
        }

        [DisplayName("Pull Finance Charges From QuickBooks")]
        [Category("Configuration")]
        [Description("")]
        public bool SyncFinanceCharges
        {
            get
            {
                return _syncFinanceCharges;
            }

            set 
            {
                _syncFinanceCharges =  value;
                NotifyPropertyChanged("SyncFinanceCharges");
            }
        }

        /// <summary>
        /// This is stored as a plain flag. The grid labels it as using the invoice number as the
        /// reference number.
        /// </summary>
        [DisplayName("Sync Invoice Num as Reference Number")]
        [Category("Configuration")]
        [Description("")]
        public bool BillSyncInvoiceNumAsRefNum
        {
            get
            {
                return _billSyncInvoiceNumAsRefNum;
            }

            set 
            { 
               _billSyncInvoiceNumAsRefNum = value;
                NotifyPropertyChanged("BillSyncInvoiceNumAsRefNum");
            }
        }

        /// <summary>
        /// Like the other last-sync times, this setter stores null or any DateTime exactly as
        /// given.
        /// </summary>
        [DisplayName("Last Sync AR Time")]
        [Category("Configuration")]
        [Description("")]
        public DateTime? LastSyncArTime
        {
            get
            {
                return _lastSyncArTime;
            }

            set 
            { 
                _lastSyncArTime = value;
                NotifyPropertyChanged("LastSyncArTime");
            }
        }

        [DisplayName("Last Sync Bill Time")]
        [Category("Configuration")]
        [Description("")]
        public DateTime? LastSyncBillTime
        {
            get
            {
                return _lastSyncBillTime;
            }

            set 
            { 
               _lastSyncBillTime = value;
                NotifyPropertyChanged("LastSyncBillTime");
            }
        }

        /// <summary>
        /// The label says daily summary, while the property and the credential member are named for
        /// invoices. Both refer to this one field.
        /// </summary>
        [DisplayName("Last Sync Daily Summary Time")]
        [Category("Configuration")]
        [Description("")]
        public DateTime? LastSyncInvoiceTime
        {
            get
            {
                return _lastSyncInvoiceTime;
            }
            set 
            { 
                _lastSyncInvoiceTime = value;
                NotifyPropertyChanged("LastSyncInvoiceTime");
            }
        }

        [DisplayName("Last Sync Pull AR Payments Time")]
        [Category("Configuration")]
        [Description("")]
        public DateTime? LastPaymentTime
        {
            get
            {
                return _lastPaymentTime;
            }

            set 
            { 
                _lastPaymentTime = value;
                NotifyPropertyChanged("LastPaymentTime");
            }
        }

        /// <summary>
        /// Browsable(false) hides this property from the property grid. The constructor still loads
        /// it from the credential, and it stays readable in code.
        /// </summary>
        [Browsable(false)]
        [DisplayName("Last Sync Pull Bill Payments Time")]
        [Category("Configuration")]
        [Description("")]
        public DateTime? LastBillPaymentTime
        {
            get
            {
                return _lastBillPaymentTime;
            }
            set 
            { 
                _lastBillPaymentTime = value;
                NotifyPropertyChanged("LastBillPaymentTime");
            }
        }

        /// <summary>
        /// The five SyncFromApp flags are independent booleans copied from the credential. Nothing
        /// here enforces any combination between them.
        /// </summary>
        [DisplayName("Sync From App -  Daily Summary")]
        [Category("Configuration")]
        [Description("Push the daily summary to QuickBooks each morning.")]
        public bool SyncFromAppDailySum
        {
            get
            {
                return _syncFromAppDailySum;
            }

            set 
            { 
                _syncFromAppDailySum = value;
                NotifyPropertyChanged("SyncFromAppDailySum");
            }
        }

        [DisplayName("Sync From App - AR Push")]
        [Category("Configuration")]
        [Description("Push AR activity (Charge, Payment, CreditMemo) to QuickBooks Online.")]
        public bool SyncFromAppArPush
        {
            get
            {
                return _syncFromAppArPush;
            }
            set 
            { 
                _syncFromAppArPush = value;
                NotifyPropertyChanged("SyncFromAppArPush");
            }
        }

        [DisplayName("Sync From App - Receiving/Bills")]
        [Category("Configuration")]
        [Description("Push receiving/bills to QuickBooks online.")]
        public bool SyncFromAppReceive
        {
            get
            {
                return _syncFromAppReceive;
            }
            set 
            { 
                _syncFromAppReceive = value;
                NotifyPropertyChanged("SyncFromAppReceive");
            }
        }

        [DisplayName("Sync From App - Pull Unpaid Invoices")]
        [Category("Configuration")]
        [Description("Pull unpaid invoices from QuickBooks Online to assign payments to them in RealTime.")]
        public bool SyncFromAppUnpaidInvoice
        {
            get
            {
                return _syncFromAppUnpaidInvoice;
            }
            set 
            { 
                _syncFromAppUnpaidInvoice = value;
                NotifyPropertyChanged("SyncFromAppUnpaidInvoice");
            }
        }

        [DisplayName("Sync From App - Pull AR Payments")]
        [Category("Configuration")]
        [Description("Pull AR Payments from QuickBooks Online to keep customers AR Balances up to date.")]
        public bool SyncFromAppArPull
        {
            get
            {
                return _syncFromAppArPull;
            }
            set 
            { 
                _syncFromAppArPull = value;
                NotifyPropertyChanged("SyncFromAppArPull");
            }
        }


        [DisplayName("Log Memory Usage Enabled")]
        [Category("Logging")]
        [Description("When enabled will write program memory usage to a log file in configured intervals.")]
        public bool LogMemoryEnabled
        {
            get
            {
                return _logMemoryEnabled;
            }
            set
            {
                _logMemoryEnabled = value;
                NotifyPropertyChanged("LogMemoryEnabled");
            }
        }


        /// <summary>
        /// Range(1, 120) is a DataAnnotations attribute. The setter itself stores any int, so 0 or
        /// a negative value is kept unless something validates the attribute.
        /// </summary>
        [DisplayName("Log Memory Interval Minutes")]
        [Category("Logging")]
        [Range(1, 120)]
        [Description("The interval to record memory usage.")]
        public int LogMemoryIntervalMinutes
        {
            get
            {
                return _logMemoryIntervalMinutes;
            }
            set
            {
                _logMemoryIntervalMinutes = value;
                NotifyPropertyChanged("LogMemoryIntervalMinutes");
            }
        }


        /// <summary>
        /// When the attribute is validated, Range(1, 100) limits valid values to between 1 and 100
        /// days. The setter alone accepts any int, for example 0 or 365.
        /// </summary>
        [DisplayName("Log Memory Max Days")]
        [Category("Logging")]
        [Range(1, 100)]
        [Description("The max number of days to keep memory usage log files. Any older log files will be deleted.")]
        public int LogMemoryMaxDays
        {
            get
            {
                return _logMemoryMaxDays;
            }
            set
            {
                _logMemoryMaxDays = value;
                NotifyPropertyChanged("LogMemoryMaxDays");
            }
        }

    }
}
