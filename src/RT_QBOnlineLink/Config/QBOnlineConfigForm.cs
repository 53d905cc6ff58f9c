/*
 * Lets the user view and edit the shared QB credential and sync settings in a property grid, then
 * save them or open a browser to authenticate. The constructor wraps
 * GlobalQB.Instance.QBCredential in a QBCredConfigProperties buffer, binds it to the grid and
 * hides admin-only rows. Save copies the logging values to local application settings, copies the
 * rest back onto the shared credential, and commits through GlobalPM.Instance.SaveChanges. On
 * success it reloads the QB config and closes with OK. Grid edits reach the credential only
 * through Save.
 */
using DevExpress.XtraEditors;
using EntityServices.Filtering;
using EntityServices.Services;
using IdeaBlade.Persistence;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Windows.Forms;
using DevExpress.Utils.Layout;
using RT2_5.Models;
using RT_QBOnlineLink.Enums;

namespace RT_QBOnlineLink.Config;

public partial class QBOnlineConfigForm : XtraForm {
  /// <summary>
  /// Edit buffer built from the shared credential; the grid writes here, and only btnSave_Click
  /// copies values back.
  /// </summary>
  private QBCredConfigProperties _qBCredConfigProperties;

  public QBOnlineConfigForm() {
    InitializeComponent();
    this.IconOptions.Icon = GlobalPM.Instance.Icon;

    // Browser choices for the grid's browser picker; Edge has a case in btnAuthenticateQb_Click
    // but is not in this list.
    var authBrowserTypeList =
        new List<FilterTypeBase> { new FilterTypeBase(AuthBrowserEnum.None)
                                 , new FilterTypeBase(AuthBrowserEnum.Chrome)
                                 , new FilterTypeBase(AuthBrowserEnum.Mozilla)
                                 };

    AuthBrowserService.SetTypeList(authBrowserTypeList);

    // Must exist before SelectedObject is set, since RetrieveFields builds the grid rows from this
    // object.
    _qBCredConfigProperties = new QBCredConfigProperties(GlobalQB.Instance.QBCredential);

    propQbCredConfig.SelectedObject = _qBCredConfigProperties;
    // this will update/add a field/property and load settings to the property grid
    propQbCredConfig.RetrieveFields();
    // A null employee or user name gives false, so admin rows stay hidden; the compare is
    // case-sensitive.
    var isAdminUser = GlobalPM.Instance.Employee?.UserName?.Equals("rtadmin") == true;

    // These lookups need the rows that RetrieveFields created, and the field names must match the
    // buffer's property names.
    propQbCredConfig.GetRowByFieldName("SyncFromAppArPull").Visible = isAdminUser;
    propQbCredConfig.GetRowByFieldName("SyncFromAppArPush").Visible = isAdminUser;
    propQbCredConfig.GetRowByFieldName("SyncFromAppDailySum").Visible = isAdminUser;
    propQbCredConfig.GetRowByFieldName("SyncFromAppReceive").Visible = isAdminUser;
    propQbCredConfig.GetRowByFieldName("SyncFromAppUnpaidInvoice").Visible = isAdminUser;

    // The category row is found by row name, not by field name like the rows around it.
    propQbCredConfig.Rows["categoryLogging"].Visible = isAdminUser;
    propQbCredConfig.GetRowByFieldName("LogMemoryEnabled").Visible = isAdminUser;
    propQbCredConfig.GetRowByFieldName("LogMemoryIntervalMinutes").Visible = isAdminUser;
    propQbCredConfig.GetRowByFieldName("LogMemoryMaxDays").Visible = isAdminUser;
  }

  private void btnClose_Click(object sender, EventArgs e) {
    // Setting DialogResult closes a modal form; nothing is written, so the shared credential is
    // left unchanged.
    this.DialogResult = DialogResult.Cancel;
  }

  private void btnSave_Click(object sender, EventArgs e) {
    // Local settings are saved first, so they stay saved even if the database save below fails.
    try {
      // save local settings
      RT_QBOnlineLink.Properties.Settings.Default.LogMemoryEnabled = this._qBCredConfigProperties.LogMemoryEnabled;
      RT_QBOnlineLink.Properties.Settings.Default.LogMemoryIntervalMinutes = this._qBCredConfigProperties.LogMemoryIntervalMinutes;
      RT_QBOnlineLink.Properties.Settings.Default.LogMemoryMaxDays = this._qBCredConfigProperties.LogMemoryMaxDays;
      RT_QBOnlineLink.Properties.Settings.Default.Save();

      // save settings to remote DB
      QBCredential qBCred = GlobalQB.Instance.QBCredential;

      // Each assignment changes the shared entity in place and is not undone if the save fails;
      // ClientSecretId maps to ClientSecretKey.
      qBCred.RealmId = this._qBCredConfigProperties.RealmId;
      qBCred.ClientId = this._qBCredConfigProperties.ClientId;
      qBCred.ClientSecretKey = this._qBCredConfigProperties.ClientSecretId;

      qBCred.AccessToken = this._qBCredConfigProperties.QbAccessToken;
      qBCred.RefreshToken = this._qBCredConfigProperties.QbRefreshToken;
      qBCred.SyncPayments = this._qBCredConfigProperties.SyncPayments;
      qBCred.SyncFinanceCharges = this._qBCredConfigProperties.SyncFinanceCharges;
      qBCred.BillSyncInvoiceNumAsRefNum = this._qBCredConfigProperties.BillSyncInvoiceNumAsRefNum;
      qBCred.LastSyncArTime = this._qBCredConfigProperties.LastSyncArTime;
      qBCred.LastSyncBillTime = this._qBCredConfigProperties.LastSyncBillTime;
      qBCred.LastSyncInvoiceTime = this._qBCredConfigProperties.LastSyncInvoiceTime;
      qBCred.LastPaymentTime = this._qBCredConfigProperties.LastPaymentTime;
      qBCred.LastBillPaymentTime = this._qBCredConfigProperties.LastBillPaymentTime;
      qBCred.SyncFromAppArPull = this._qBCredConfigProperties.SyncFromAppArPull;
      qBCred.SyncFromAppArPush = this._qBCredConfigProperties.SyncFromAppArPush;
      qBCred.SyncFromAppDailySum = this._qBCredConfigProperties.SyncFromAppDailySum;
      qBCred.SyncFromAppReceive = this._qBCredConfigProperties.SyncFromAppReceive;
      qBCred.SyncFromAppUnpaidInvoice = this._qBCredConfigProperties.SyncFromAppUnpaidInvoice;

      // A null result counts as failure through the ?? false.
      SaveResult saveResult = GlobalPM.Instance.SaveChanges();

      if (saveResult?.Ok ?? false) {
        // Reloads the config before closing, so later readers see the values just saved.
        GlobalQB.Instance.LoadQBOConfigVM();
        this.DialogResult = DialogResult.OK;
      }
      else {
        XtraMessageBox.Show("Error during save.", "Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
      }
    }
    catch (Exception ex) {
      // The form stays open after an error, so the user can retry the save.
      LoggingService.Instance.LogException(ex, GlobalPM.Instance.ExCoreInfo, false);
      XtraMessageBox.Show("Error during save.", "Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
    }
  }

  private void btnAuthenticateQb_Click(object sender, EventArgs e) {
    string browserpath = string.Empty;
    // A null AuthBrowser leaves browserpath empty, so nothing is launched.
    var browserId = this._qBCredConfigProperties.AuthBrowser?.Id;
    
    if (browserId != null) {
      // Converts the numeric id to the enum; an id with no matching case also leaves the path
      // empty.
      var authBrowserEnum = (AuthBrowserEnum)Enum.ToObject(typeof(AuthBrowserEnum), browserId);
      switch (authBrowserEnum) {
        case AuthBrowserEnum.Chrome:
          browserpath = "chrome.exe";
          break;
        case AuthBrowserEnum.Mozilla:
          browserpath = "firefox.exe";
          break;
        case AuthBrowserEnum.Edge:
          browserpath = "msedge.exe";
          break;
        case AuthBrowserEnum.None:
          break;
      }
    }

    if(!string.IsNullOrWhiteSpace(browserpath)) {
      // For QbRedirectUrl "X" and LicenseCompanyId 42, urlpath becomes "X?id=42"; a null URL gives
      // "?id=42".
      string urlpath = $"{this._qBCredConfigProperties.QbRedirectUrl}";
      urlpath += string.Format("?id={0}", GlobalPM.Instance.LicenseCompanyId);

      ProcessStartInfo processStartInfo = new ProcessStartInfo(browserpath, urlpath);

      // The started process is not kept or awaited, so the form never reads anything back from the
      // browser.
      Process.Start(processStartInfo);
    }
  }
}
