/*
 * Lets the user choose which QB accounts, items and tax codes the stored QB credential uses,
 * through a property grid. The constructor reads local master records for vendors, tax codes,
 * items and accounts into lookup lists. Each list starts with a blank entry and goes to a static
 * Map*Service. It then wraps GlobalQB.Instance.QBCredential in a QBCredMappingProperties object
 * that the grid edits. Save copies each mapped value back onto that credential, persists it
 * through GlobalPM and reloads the QB configuration. The Get buttons fetch fresh data through
 * GlobalQB and rebuild the matching list.
 */
#region Using Directives
using System;
using System.Windows.Forms;
using DevExpress.XtraEditors;
using EntityServices.Services;
using IdeaBlade.Persistence;
using RT2_5.Models;
using System.Collections.Generic;
using EntityServices.DTO;

#endregion

namespace RT_QBOnlineLink.Config
{
    /// <summary>
    /// Modal editor for the credential's mappings; the lump-sum and breakdown tender modes are kept
    /// exclusive while the user edits.
    /// </summary>
    public class QBOnlineMappingForm : XtraForm
    {
        #region Private Fields

        /// <summary>
        /// Object shown in the grid; btnSave_Click reads every mapping from it.
        /// </summary>
        private QBCredMappingProperties _properties;
        /// <summary>
        /// One shared instance, with empty Id and Name, placed first in the vendor, tax code and
        /// item lists so a mapping can be left unset.
        /// </summary>
        private QbFilterType _blankItem;
        /// <summary>
        /// Default entry placed first in the account list for the same purpose.
        /// </summary>
        private MapAccountItem _blankAccount;

        /// <summary>
        /// Also the data source of bsAccounts, so the account lookup popup shows this list;
        /// LoadAccounts replaces it with a new list.
        /// </summary>
        private List<MapAccountItem> _accounts;
        private DevExpress.Utils.Layout.StackPanel stackPanel1;
        private RT_CoreUi.Controls.SimpleButton_Success btnSave;
        private RT_CoreUi.Controls.SimpleButton_Danger btnClose;
        private DevExpress.XtraVerticalGrid.PropertyDescriptionControl propertyDescriptionControl1;
        private DevExpress.XtraVerticalGrid.PropertyGridControl propQbMappingConfig;
        /// <summary>
        /// Lookup editor that shows Name and stores Id, so grid rows using it hold account Id
        /// strings.
        /// </summary>
        private DevExpress.XtraEditors.Repository.RepositoryItemLookUpEdit repoAccounts;
        private BindingSource bsAccounts;
        private RT_CoreUi.Controls.SimpleButton_Primary btnGetAccounts;
        private RT_CoreUi.Controls.SimpleButton_Primary btnGetItems;
        private RT_CoreUi.Controls.SimpleButton_Primary btnGetTaxCodes;
        private System.ComponentModel.IContainer components = null;

        #endregion

        /// <summary>
        /// The four lists are loaded before _properties is created and bound, so they are in place
        /// before the grid builds its rows.
        /// </summary>
        public QBOnlineMappingForm()
        {
            InitializeComponent();
            // Replaces the icon that InitializeComponent set from resources.
            this.IconOptions.Icon = GlobalPM.Instance.Icon;

            _blankItem = new QbFilterType()
            {
                Id = string.Empty,
                Name = string.Empty
            };
            _blankAccount = new MapAccountItem();

            LoadAccounts();
            LoadItems();
            LoadTaxCodes();

            // done last
            LoadVendors();
            _properties = new QBCredMappingProperties(GlobalQB.Instance.QBCredential);
            propQbMappingConfig.SelectedObject = _properties;
            // Makes the account lookup the editor for every string-typed property row; it is
            // registered before RetrieveFields rebuilds the rows.
            propQbMappingConfig.DefaultEditors.Add(typeof(string), repoAccounts);
            propQbMappingConfig.RetrieveFields();

        }

        #region load methods

        /// <summary>
        /// An empty search DTO is passed with DataSourceThenCache. A null or empty result leaves a
        /// list holding only the blank entry. A record whose QuickBookId is null gets an empty Id,
        /// which matches the blank entry's Id.
        /// </summary>
        private void LoadVendors()
        {
            using (var svc = new QB_VendorMasterService())
            {

                var returnList = new List<QbFilterType>();
                returnList.Add(_blankItem);

                var dt = new QB_VendorMasterSearchDTO();
                var items = svc.SearchBy(GlobalPM.Instance.PersistenceManager, dt,
                    LoggingService.Instance, QueryStrategy.DataSourceThenCache, GlobalPM.Instance.LoggingLevel);
                if (items?.Count > 0)
                {
                    foreach (var item in items)
                    {
                        returnList.Add(new QbFilterType()
                        {
                            Id = item.QuickBookId?.ToString() ?? string.Empty,
                            Name = item.DisplayName
                        });
                    }
                }

                // The list is published statically; the grid does not read it directly.
                MapVendorService.SetTypeList(returnList);
            }
        }
        /// <summary>
        /// Same pattern as LoadVendors, using each tax code's Name as the display text.
        /// </summary>
        private void LoadTaxCodes()
        {
            using (var svc = new QB_TaxCodeService())
            {

                var returnList = new List<QbFilterType>();
                returnList.Add(_blankItem);

                var dt = new QB_TaxCodeSearchDTO();
                var items = svc.SearchBy(GlobalPM.Instance.PersistenceManager, dt,
                    LoggingService.Instance, QueryStrategy.DataSourceThenCache, GlobalPM.Instance.LoggingLevel);
                if (items?.Count > 0)
                {
                    foreach (var item in items)
                    {
                        returnList.Add(new QbFilterType()
                        {
                            Id = item.QuickBookId?.ToString() ?? string.Empty,
                            Name = item.Name
                        });
                    }
                }

                MapTaxCodeService.SetTypeList(returnList);
            }
        }
        /// <summary>
        /// Same pattern as LoadVendors for item masters.
        /// </summary>
        private void LoadItems()
        {
            using (var svc = new QB_ItemMasterService())
            {

                var returnList = new List<QbFilterType>();
                returnList.Add(_blankItem);

                var dt = new QB_ItemMasterSearchDTO();
                var items = svc.SearchBy(GlobalPM.Instance.PersistenceManager, dt,
                    LoggingService.Instance, QueryStrategy.DataSourceThenCache, GlobalPM.Instance.LoggingLevel);
                if (items?.Count > 0)
                {
                    foreach (var item in items)
                    {
                        returnList.Add(new QbFilterType()
                        {
                            Id = item.QuickBookId?.ToString() ?? string.Empty,
                            Name = item.Name
                        });
                    }
                }

                MapItemService.SetTypeList(returnList);
            }
        }
        /// <summary>
        /// Builds MapAccountItem entries that also carry AccountType and AccountSubType, which fill
        /// the lookup's extra columns.
        /// </summary>
        private void LoadAccounts()
        {
            using (var svc = new QB_AccountMasterService())
            {
                _accounts = new List<MapAccountItem>();
                _accounts.Add(_blankAccount);

                var dt = new QB_AccountMasterSearchDTO();
                var items = svc.SearchBy(GlobalPM.Instance.PersistenceManager, dt,
                    LoggingService.Instance, QueryStrategy.DataSourceThenCache, GlobalPM.Instance.LoggingLevel);
                if (items?.Count > 0)
                {
                    foreach (var item in items)
                    {
                        _accounts.Add(new MapAccountItem()
                        {
                            Id = item.QuickBookId?.ToString() ?? string.Empty,
                            Name = item.Name,
                            AccountType = item.AccountType,
                            AccountSubType = item.AccountSubType
                        });
                    }
                }

                MapAccountService.SetTypeList(_accounts);
                // Rebinding here is what lets a refresh from btnGetAccounts_Click show new
                // accounts in an open lookup.
                bsAccounts.DataSource = _accounts;
            }
        }

        #endregion

        /// <summary>
        /// When the form is shown with ShowDialog, setting DialogResult closes it without calling
        /// SaveChanges.
        /// </summary>
        private void btnClose_Click(object sender, EventArgs e)
        {
            DialogResult = DialogResult.Cancel;
        }

        /// <summary>
        /// Writes directly onto the shared credential object, then saves. On success the form
        /// closes with OK; on any failure it shows an error and stays open.
        /// </summary>
        private void btnSave_Click(object sender, EventArgs e)
        {
            // map values
            try
            {
                var credential = GlobalQB.Instance.QBCredential;

                // Item and tax mappings are QbFilterType selections, so only their Id is stored.
                // With no selection, the value becomes an empty string.
                credential.ItemId = _properties.QbSalesItemId?.Id ?? string.Empty;
                credential.ReceivingItemId = _properties.QbReceiveItemId?.Id ?? string.Empty;
                credential.DiscountId = _properties.QbDiscountItemId?.Id ?? string.Empty;
                credential.TaxId = _properties.QbTaxId?.Id ?? string.Empty;
                // These two are copied as they are, with no empty-string fallback, so a null value
                // stays null.
                credential.DepositId = _properties.ArDepositAccount;
                credential.ARAccountId = _properties.ArAccount;
                credential.CogsAccountId = _properties.CostOfGoodsAccount ?? string.Empty;
                credential.InventoryAssetAccountId = _properties.InventoryAssetAccount ?? string.Empty;
                credential.SubTotalAccountId = _properties.SubTotalAccount ?? string.Empty;
                credential.TaxCollectedAccountId = _properties.TaxCollectedAccount ?? string.Empty;
                credential.MerchandiseSalesAccountId = _properties.TotalSalesDebit ?? string.Empty;
                credential.TendersAccountId = _properties.TendersAccount ?? string.Empty;
                credential.TenderCounterAccountId = _properties.TendersDebitAccount ?? string.Empty;


                credential.CashCreditAccountId = _properties.CashCreditAccount ?? string.Empty;
                credential.CashDebitAccountId = _properties.CashDebitAccount ?? string.Empty;

                credential.EpsCreditAccountId = _properties.EpsCreditAccount ?? string.Empty;
                credential.EpsDebitAccountId = _properties.EpsDebitAccount ?? string.Empty;

                credential.CheckCreditAccountId = _properties.CheckCreditAccount ?? string.Empty;
                credential.CheckDebitAccountId = _properties.CheckDebitAccount ?? string.Empty;

                credential.StoreCreditCreditAccountId = _properties.StoreCreditCreditAccount ?? string.Empty;
                credential.StoreCreditDebitAccountId = _properties.StoreCreditDebitAccount ?? string.Empty;

                credential.GiftCardCreditAccountId = _properties.GiftCardCreditAccount ?? string.Empty;
                credential.GiftCardDebitAccountId = _properties.GiftCardDebitAccount ?? string.Empty;

                credential.ArChargeCreditAccountId = _properties.ArChargeCreditAccount ?? string.Empty;
                credential.ArChargeDebitAccountId = _properties.ArChargeDebitAccount ?? string.Empty;

                credential.CustomTenderCreditAccountId = _properties.CustomTenderCreditAccount ?? string.Empty;
                credential.CustomTenderDebitAccountId = _properties.CustomTenderDebitAccount ?? string.Empty;

                // If the result is null or not Ok, control falls through to the error message
                // below.
                var result = GlobalPM.Instance.SaveChanges(3);
                if (result?.Ok ?? false)
                {
                    // Reloads the configuration so it reflects the values just saved.
                    GlobalQB.Instance.LoadQBOConfigVM();
                    DialogResult = DialogResult.OK;
                    return;
                }

                XtraMessageBox.Show("Error during save.", "Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
            catch (Exception exception)
            {
                // An exception from a property assignment or from the save is logged and shows the
                // same message as a failed save.
                LoggingService.Instance.LogException(exception, GlobalPM.Instance.ExCoreInfo);
                XtraMessageBox.Show("Error during save.", "Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
            }

        }

        /// <summary>
        /// Makes turning on one tender mode clear the other mode's settings; turning a mode off
        /// changes nothing else.
        /// </summary>
        private void propQbMappingConfig_CellValueChanged(object sender, DevExpress.XtraVerticalGrid.Events.CellValueChangedEventArgs e)
        {
            // special handling
            var val = e.Value;
            var propName = e.Row.Properties.FieldName;

            // Example: ticking TendersSendLumpSum clears all 14 per-tender credit and debit
            // accounts (cash, EPS, check, store credit, gift card, AR charge, custom tender) and
            // turns TendersSendBreakdown off.
            if (propName == nameof(QBCredMappingProperties.TendersSendLumpSum)
                && val is bool isLumpSum)
            {
                if (isLumpSum)
                {
                    _properties.CashCreditAccount = string.Empty;
                    _properties.CashDebitAccount = string.Empty;
                    _properties.EpsCreditAccount = string.Empty;
                    _properties.EpsDebitAccount = string.Empty;

                    _properties.CheckCreditAccount = string.Empty;
                    _properties.CheckDebitAccount = string.Empty;
                    _properties.StoreCreditCreditAccount = string.Empty;
                    _properties.StoreCreditDebitAccount = string.Empty;
                    _properties.GiftCardCreditAccount = string.Empty;
                    _properties.GiftCardDebitAccount = string.Empty;
                    _properties.ArChargeCreditAccount = string.Empty;
                    _properties.ArChargeDebitAccount = string.Empty;
                    _properties.CustomTenderCreditAccount = string.Empty;
                    _properties.CustomTenderDebitAccount = string.Empty;

                    _properties.TendersSendBreakdown = false;
                }

            }

            // Example: ticking TendersSendBreakdown clears the two lump-sum accounts and turns
            // TendersSendLumpSum off.
            if (propName == nameof(QBCredMappingProperties.TendersSendBreakdown)
                && val is bool sendBreakDown)
            {
                if (sendBreakDown)
                {
                    _properties.TendersAccount = string.Empty;
                    _properties.TendersDebitAccount = string.Empty;
                    _properties.TendersSendLumpSum = false;
                }
            }
        }

        /// <summary>
        /// Fetches accounts, then reloads the local list. If GetAccounts throws, LoadAccounts is
        /// skipped, the old list stays and the error is only logged, with no message shown.
        /// </summary>
        private void btnGetAccounts_Click(object sender, EventArgs e)
        {
            try
            {
                GlobalQB.Instance.GetAccounts();
                LoadAccounts();
            }
            catch (Exception exception)
            {
                LoggingService.Instance.LogException(exception, GlobalPM.Instance.ExCoreInfo);
            }
        }

        /// <summary>
        /// Same as btnGetAccounts_Click, for items.
        /// </summary>
        private void btnGetItems_Click(object sender, EventArgs e)
        {
            try
            {
                GlobalQB.Instance.GetItems();
                LoadItems();
            }
            catch (Exception exception)
            {
                LoggingService.Instance.LogException(exception, GlobalPM.Instance.ExCoreInfo);
            }
        }

        /// <summary>
        /// Same as btnGetAccounts_Click, for tax codes.
        /// </summary>
        private void btnGetTaxCodes_Click(object sender, EventArgs e)
        {
            try
            {
                GlobalQB.Instance.GetTaxes();
                LoadTaxCodes();
            }
            catch (Exception exception)
            {
                LoggingService.Instance.LogException(exception, GlobalPM.Instance.ExCoreInfo);
            }
        }

        /// <summary>
        /// Disposes the designer container, which owns the buttons and bsAccounts.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Windows Form Designer generated code

        /// <summary>
        /// Docks the button stack at the right (Save, Get Accounts, Get Items, Get Tax Codes,
        /// Close), the description panel at the bottom and the grid in the remaining space.
        /// bsAccounts starts typed to MapAccountItem until LoadAccounts gives it a list.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(QBOnlineMappingForm));
            this.stackPanel1 = new DevExpress.Utils.Layout.StackPanel();
            this.btnSave = new RT_CoreUi.Controls.SimpleButton_Success(this.components);
            this.btnClose = new RT_CoreUi.Controls.SimpleButton_Danger(this.components);
            this.propertyDescriptionControl1 = new DevExpress.XtraVerticalGrid.PropertyDescriptionControl();
            this.propQbMappingConfig = new DevExpress.XtraVerticalGrid.PropertyGridControl();
            this.repoAccounts = new DevExpress.XtraEditors.Repository.RepositoryItemLookUpEdit();
            this.bsAccounts = new System.Windows.Forms.BindingSource(this.components);
            this.btnGetAccounts = new RT_CoreUi.Controls.SimpleButton_Primary(this.components);
            this.btnGetItems = new RT_CoreUi.Controls.SimpleButton_Primary(this.components);
            this.btnGetTaxCodes = new RT_CoreUi.Controls.SimpleButton_Primary(this.components);
            ((System.ComponentModel.ISupportInitialize)(this.stackPanel1)).BeginInit();
            this.stackPanel1.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.propQbMappingConfig)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.repoAccounts)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.bsAccounts)).BeginInit();
            this.SuspendLayout();
            // 
            // stackPanel1
            // 
            this.stackPanel1.Controls.Add(this.btnSave);
            this.stackPanel1.Controls.Add(this.btnGetAccounts);
            this.stackPanel1.Controls.Add(this.btnGetItems);
            this.stackPanel1.Controls.Add(this.btnGetTaxCodes);
            this.stackPanel1.Controls.Add(this.btnClose);
            this.stackPanel1.Dock = System.Windows.Forms.DockStyle.Right;
            this.stackPanel1.LayoutDirection = DevExpress.Utils.Layout.StackPanelLayoutDirection.TopDown;
            this.stackPanel1.Location = new System.Drawing.Point(469, 0);
            this.stackPanel1.Name = "stackPanel1";
            this.stackPanel1.Size = new System.Drawing.Size(150, 687);
            this.stackPanel1.TabIndex = 1;
            // 
            // btnSave
            // 
            this.btnSave.Appearance.BackColor = DevExpress.LookAndFeel.DXSkinColors.FillColors.Success;
            this.btnSave.Appearance.Options.UseBackColor = true;
            this.btnSave.Location = new System.Drawing.Point(5, 3);
            this.btnSave.Name = "btnSave";
            this.btnSave.Size = new System.Drawing.Size(140, 27);
            this.btnSave.TabIndex = 1;
            this.btnSave.Text = "Save";
            this.btnSave.Click += new System.EventHandler(this.btnSave_Click);
            // 
            // btnClose
            // 
            this.btnClose.Appearance.BackColor = DevExpress.LookAndFeel.DXSkinColors.FillColors.Danger;
            this.btnClose.Appearance.Options.UseBackColor = true;
            this.btnClose.Location = new System.Drawing.Point(5, 135);
            this.btnClose.Name = "btnClose";
            this.btnClose.Size = new System.Drawing.Size(140, 27);
            this.btnClose.TabIndex = 0;
            this.btnClose.Text = "Close";
            this.btnClose.Click += new System.EventHandler(this.btnClose_Click);
            // 
            // propertyDescriptionControl1
            // 
            this.propertyDescriptionControl1.Dock = System.Windows.Forms.DockStyle.Bottom;
            this.propertyDescriptionControl1.Location = new System.Drawing.Point(0, 582);
            this.propertyDescriptionControl1.Margin = new System.Windows.Forms.Padding(3, 2, 3, 2);
            this.propertyDescriptionControl1.Name = "propertyDescriptionControl1";
            this.propertyDescriptionControl1.PropertyGrid = this.propQbMappingConfig;
            this.propertyDescriptionControl1.Size = new System.Drawing.Size(469, 105);
            this.propertyDescriptionControl1.TabIndex = 2;
            // 
            // propQbMappingConfig
            // 
            this.propQbMappingConfig.Cursor = System.Windows.Forms.Cursors.Default;
            this.propQbMappingConfig.Dock = System.Windows.Forms.DockStyle.Fill;
            this.propQbMappingConfig.Location = new System.Drawing.Point(0, 0);
            this.propQbMappingConfig.Margin = new System.Windows.Forms.Padding(3, 2, 3, 2);
            this.propQbMappingConfig.Name = "propQbMappingConfig";
            this.propQbMappingConfig.OptionsBehavior.PropertySort = DevExpress.XtraVerticalGrid.PropertySort.NoSort;
            this.propQbMappingConfig.OptionsView.AllowReadOnlyRowAppearance = DevExpress.Utils.DefaultBoolean.True;
            this.propQbMappingConfig.RepositoryItems.AddRange(new DevExpress.XtraEditors.Repository.RepositoryItem[] {
            this.repoAccounts});
            this.propQbMappingConfig.Size = new System.Drawing.Size(469, 582);
            this.propQbMappingConfig.TabIndex = 3;
            this.propQbMappingConfig.CellValueChanged += new DevExpress.XtraVerticalGrid.Events.CellValueChangedEventHandler(this.propQbMappingConfig_CellValueChanged);
            // 
            // repoAccounts
            // 
            this.repoAccounts.AutoHeight = false;
            this.repoAccounts.Buttons.AddRange(new DevExpress.XtraEditors.Controls.EditorButton[] {
            new DevExpress.XtraEditors.Controls.EditorButton(DevExpress.XtraEditors.Controls.ButtonPredefines.Combo)});
            this.repoAccounts.Columns.AddRange(new DevExpress.XtraEditors.Controls.LookUpColumnInfo[] {
            new DevExpress.XtraEditors.Controls.LookUpColumnInfo("Name", "Name", 44, DevExpress.Utils.FormatType.None, "", true, DevExpress.Utils.HorzAlignment.Near, DevExpress.Data.ColumnSortOrder.None, DevExpress.Utils.DefaultBoolean.Default),
            new DevExpress.XtraEditors.Controls.LookUpColumnInfo("AccountType", "Account Type", 87, DevExpress.Utils.FormatType.None, "", true, DevExpress.Utils.HorzAlignment.Near, DevExpress.Data.ColumnSortOrder.None, DevExpress.Utils.DefaultBoolean.Default),
            new DevExpress.XtraEditors.Controls.LookUpColumnInfo("AccountSubType", "Account Sub Type", 113, DevExpress.Utils.FormatType.None, "", true, DevExpress.Utils.HorzAlignment.Near, DevExpress.Data.ColumnSortOrder.None, DevExpress.Utils.DefaultBoolean.Default)});
            this.repoAccounts.DataSource = this.bsAccounts;
            this.repoAccounts.DisplayMember = "Name";
            this.repoAccounts.Name = "repoAccounts";
            this.repoAccounts.PopupFormMinSize = new System.Drawing.Size(200, 0);
            this.repoAccounts.PopupWidth = 500;
            this.repoAccounts.PopupWidthMode = DevExpress.XtraEditors.PopupWidthMode.UseEditorWidth;
            this.repoAccounts.ValueMember = "Id";
            // 
            // bsAccounts
            // 
            this.bsAccounts.DataSource = typeof(MapAccountItem);
            // 
            // btnGetAccounts
            // 
            this.btnGetAccounts.Appearance.BackColor = DevExpress.LookAndFeel.DXSkinColors.FillColors.Primary;
            this.btnGetAccounts.Appearance.Options.UseBackColor = true;
            this.btnGetAccounts.Location = new System.Drawing.Point(5, 36);
            this.btnGetAccounts.Name = "btnGetAccounts";
            this.btnGetAccounts.Size = new System.Drawing.Size(140, 27);
            this.btnGetAccounts.TabIndex = 2;
            this.btnGetAccounts.Text = "Get Accounts";
            this.btnGetAccounts.Click += new System.EventHandler(this.btnGetAccounts_Click);
            // 
            // btnGetItems
            // 
            this.btnGetItems.Appearance.BackColor = DevExpress.LookAndFeel.DXSkinColors.FillColors.Primary;
            this.btnGetItems.Appearance.Options.UseBackColor = true;
            this.btnGetItems.Location = new System.Drawing.Point(5, 69);
            this.btnGetItems.Name = "btnGetItems";
            this.btnGetItems.Size = new System.Drawing.Size(140, 27);
            this.btnGetItems.TabIndex = 3;
            this.btnGetItems.Text = "Get Items";
            this.btnGetItems.Click += new System.EventHandler(this.btnGetItems_Click);
            // 
            // btnGetTaxCodes
            // 
            this.btnGetTaxCodes.Appearance.BackColor = DevExpress.LookAndFeel.DXSkinColors.FillColors.Primary;
            this.btnGetTaxCodes.Appearance.Options.UseBackColor = true;
            this.btnGetTaxCodes.Location = new System.Drawing.Point(5, 102);
            this.btnGetTaxCodes.Name = "btnGetTaxCodes";
            this.btnGetTaxCodes.Size = new System.Drawing.Size(140, 27);
            this.btnGetTaxCodes.TabIndex = 4;
            this.btnGetTaxCodes.Text = "Get Tax Codes";
            this.btnGetTaxCodes.Click += new System.EventHandler(this.btnGetTaxCodes_Click);
            // 
            // QBOnlineMappingForm
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(619, 687);
            this.Controls.Add(this.propQbMappingConfig);
            this.Controls.Add(this.propertyDescriptionControl1);
            this.Controls.Add(this.stackPanel1);
            this.IconOptions.Icon = ((System.Drawing.Icon)(resources.GetObject("QBOnlineMappingForm.IconOptions.Icon")));
            this.Margin = new System.Windows.Forms.Padding(3, 2, 3, 2);
            this.Name = "QBOnlineMappingForm";
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
            this.Text = "QB Online Mappings";
            ((System.ComponentModel.ISupportInitialize)(this.stackPanel1)).EndInit();
            this.stackPanel1.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.propQbMappingConfig)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.repoAccounts)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.bsAccounts)).EndInit();
            this.ResumeLayout(false);

        }

        #endregion
    }
}
