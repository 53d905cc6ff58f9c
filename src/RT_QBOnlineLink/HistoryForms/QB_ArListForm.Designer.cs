namespace RT_QBOnlineLink.HistoryForms
{
    partial class QB_ArListForm
    {
        private System.ComponentModel.IContainer components = null;

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Windows Form Designer generated code

        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            this.stackPanel1 = new DevExpress.Utils.Layout.StackPanel();
            this.groupControl1 = new DevExpress.XtraEditors.GroupControl();
            this.dateEnd = new DevExpress.XtraEditors.DateEdit();
            this.labelControl2 = new DevExpress.XtraEditors.LabelControl();
            this.dateStart = new DevExpress.XtraEditors.DateEdit();
            this.labelControl1 = new DevExpress.XtraEditors.LabelControl();
            this.btnApplyFilters = new RT_CoreUi.Controls.SimpleButton_Primary(this.components);
            this.btnPushSelected = new RT_CoreUi.Controls.SimpleButton_Primary(this.components);
            this.btnPushVisible = new RT_CoreUi.Controls.SimpleButton_Primary(this.components);
            this.btnClose = new RT_CoreUi.Controls.SimpleButton_Danger(this.components);
            this.progressPanel1 = new DevExpress.XtraWaitForm.ProgressPanel();
            this.bsArData = new System.Windows.Forms.BindingSource(this.components);
            this.gcArData = new DevExpress.XtraGrid.GridControl();
            this.gvArData = new DevExpress.XtraGrid.Views.Grid.GridView();
            this.colEndDate = new DevExpress.XtraGrid.Columns.GridColumn();
            this.colTransactionNumber = new DevExpress.XtraGrid.Columns.GridColumn();
            this.colArCharges = new DevExpress.XtraGrid.Columns.GridColumn();
            this.colArPayments = new DevExpress.XtraGrid.Columns.GridColumn();
            this.colCustomerFullName = new DevExpress.XtraGrid.Columns.GridColumn();
            this.colCustomerCompany = new DevExpress.XtraGrid.Columns.GridColumn();
            this.colCustomerAddress1 = new DevExpress.XtraGrid.Columns.GridColumn();
            this.colCustomerAddress2 = new DevExpress.XtraGrid.Columns.GridColumn();
            this.colCustomerCity = new DevExpress.XtraGrid.Columns.GridColumn();
            this.colCustomerState = new DevExpress.XtraGrid.Columns.GridColumn();
            this.colCustomerZip = new DevExpress.XtraGrid.Columns.GridColumn();
            this.colIsSynced = new DevExpress.XtraGrid.Columns.GridColumn();
            this.bgwSyncItems = new System.ComponentModel.BackgroundWorker();
            ((System.ComponentModel.ISupportInitialize)(this.stackPanel1)).BeginInit();
            this.stackPanel1.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.groupControl1)).BeginInit();
            this.groupControl1.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.dateEnd.Properties.CalendarTimeProperties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.dateEnd.Properties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.dateStart.Properties.CalendarTimeProperties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.dateStart.Properties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.bsArData)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.gcArData)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.gvArData)).BeginInit();
            this.SuspendLayout();
            // 
            // stackPanel1
            // 
            this.stackPanel1.Controls.Add(this.groupControl1);
            this.stackPanel1.Controls.Add(this.btnApplyFilters);
            this.stackPanel1.Controls.Add(this.btnPushSelected);
            this.stackPanel1.Controls.Add(this.btnPushVisible);
            this.stackPanel1.Controls.Add(this.btnClose);
            this.stackPanel1.Controls.Add(this.progressPanel1);
            this.stackPanel1.Dock = System.Windows.Forms.DockStyle.Right;
            this.stackPanel1.LayoutDirection = DevExpress.Utils.Layout.StackPanelLayoutDirection.TopDown;
            this.stackPanel1.Location = new System.Drawing.Point(980, 0);
            this.stackPanel1.Margin = new System.Windows.Forms.Padding(3, 4, 3, 4);
            this.stackPanel1.Name = "stackPanel1";
            this.stackPanel1.Size = new System.Drawing.Size(175, 693);
            this.stackPanel1.TabIndex = 0;
            // 
            // groupControl1
            // 
            this.groupControl1.Controls.Add(this.dateEnd);
            this.groupControl1.Controls.Add(this.labelControl2);
            this.groupControl1.Controls.Add(this.dateStart);
            this.groupControl1.Controls.Add(this.labelControl1);
            this.groupControl1.Location = new System.Drawing.Point(6, 4);
            this.groupControl1.Margin = new System.Windows.Forms.Padding(3, 4, 3, 4);
            this.groupControl1.Name = "groupControl1";
            this.groupControl1.Size = new System.Drawing.Size(163, 158);
            this.groupControl1.TabIndex = 0;
            this.groupControl1.Text = "Date Range";
            // 
            // dateEnd
            // 
            this.dateEnd.EditValue = null;
            this.dateEnd.Location = new System.Drawing.Point(6, 118);
            this.dateEnd.Margin = new System.Windows.Forms.Padding(3, 4, 3, 4);
            this.dateEnd.Name = "dateEnd";
            this.dateEnd.Properties.Buttons.AddRange(new DevExpress.XtraEditors.Controls.EditorButton[] {
            new DevExpress.XtraEditors.Controls.EditorButton(DevExpress.XtraEditors.Controls.ButtonPredefines.Combo)});
            this.dateEnd.Properties.CalendarTimeProperties.Buttons.AddRange(new DevExpress.XtraEditors.Controls.EditorButton[] {
            new DevExpress.XtraEditors.Controls.EditorButton(DevExpress.XtraEditors.Controls.ButtonPredefines.Combo)});
            this.dateEnd.Size = new System.Drawing.Size(117, 24);
            this.dateEnd.TabIndex = 4;
            // 
            // labelControl2
            // 
            this.labelControl2.Location = new System.Drawing.Point(6, 93);
            this.labelControl2.Margin = new System.Windows.Forms.Padding(3, 4, 3, 4);
            this.labelControl2.Name = "labelControl2";
            this.labelControl2.Size = new System.Drawing.Size(53, 17);
            this.labelControl2.TabIndex = 3;
            this.labelControl2.Text = "End Date";
            // 
            // dateStart
            // 
            this.dateStart.EditValue = null;
            this.dateStart.Location = new System.Drawing.Point(6, 59);
            this.dateStart.Margin = new System.Windows.Forms.Padding(3, 4, 3, 4);
            this.dateStart.Name = "dateStart";
            this.dateStart.Properties.Buttons.AddRange(new DevExpress.XtraEditors.Controls.EditorButton[] {
            new DevExpress.XtraEditors.Controls.EditorButton(DevExpress.XtraEditors.Controls.ButtonPredefines.Combo)});
            this.dateStart.Properties.CalendarTimeProperties.Buttons.AddRange(new DevExpress.XtraEditors.Controls.EditorButton[] {
            new DevExpress.XtraEditors.Controls.EditorButton(DevExpress.XtraEditors.Controls.ButtonPredefines.Combo)});
            this.dateStart.Size = new System.Drawing.Size(117, 24);
            this.dateStart.TabIndex = 2;
            // 
            // labelControl1
            // 
            this.labelControl1.Location = new System.Drawing.Point(6, 34);
            this.labelControl1.Margin = new System.Windows.Forms.Padding(3, 4, 3, 4);
            this.labelControl1.Name = "labelControl1";
            this.labelControl1.Size = new System.Drawing.Size(58, 17);
            this.labelControl1.TabIndex = 1;
            this.labelControl1.Text = "Start Date";
            // 
            // btnApplyFilters
            // 
            this.btnApplyFilters.Appearance.BackColor = DevExpress.LookAndFeel.DXSkinColors.FillColors.Primary;
            this.btnApplyFilters.Appearance.Options.UseBackColor = true;
            this.btnApplyFilters.Location = new System.Drawing.Point(6, 170);
            this.btnApplyFilters.Margin = new System.Windows.Forms.Padding(3, 4, 3, 4);
            this.btnApplyFilters.Name = "btnApplyFilters";
            this.btnApplyFilters.Size = new System.Drawing.Size(163, 30);
            this.btnApplyFilters.TabIndex = 1;
            this.btnApplyFilters.Text = "Apply Filters";
            this.btnApplyFilters.Click += new System.EventHandler(this.btnApplyFilters_Click);
            // 
            // btnPushSelected
            // 
            this.btnPushSelected.Appearance.BackColor = DevExpress.LookAndFeel.DXSkinColors.FillColors.Primary;
            this.btnPushSelected.Appearance.Options.UseBackColor = true;
            this.btnPushSelected.Location = new System.Drawing.Point(6, 208);
            this.btnPushSelected.Margin = new System.Windows.Forms.Padding(3, 4, 3, 4);
            this.btnPushSelected.Name = "btnPushSelected";
            this.btnPushSelected.Size = new System.Drawing.Size(163, 30);
            this.btnPushSelected.TabIndex = 2;
            this.btnPushSelected.Text = "Push Selected";
            this.btnPushSelected.Click += new System.EventHandler(this.btnPushSelected_Click);
            // 
            // btnPushVisible
            // 
            this.btnPushVisible.Appearance.BackColor = DevExpress.LookAndFeel.DXSkinColors.FillColors.Primary;
            this.btnPushVisible.Appearance.Options.UseBackColor = true;
            this.btnPushVisible.Location = new System.Drawing.Point(6, 246);
            this.btnPushVisible.Margin = new System.Windows.Forms.Padding(3, 4, 3, 4);
            this.btnPushVisible.Name = "btnPushVisible";
            this.btnPushVisible.Size = new System.Drawing.Size(163, 30);
            this.btnPushVisible.TabIndex = 4;
            this.btnPushVisible.Text = "Push Visible";
            this.btnPushVisible.Click += new System.EventHandler(this.btnPushVisible_Click);
            // 
            // btnClose
            // 
            this.btnClose.Appearance.BackColor = DevExpress.LookAndFeel.DXSkinColors.FillColors.Danger;
            this.btnClose.Appearance.Options.UseBackColor = true;
            this.btnClose.Location = new System.Drawing.Point(6, 284);
            this.btnClose.Margin = new System.Windows.Forms.Padding(3, 4, 3, 4);
            this.btnClose.Name = "btnClose";
            this.btnClose.Size = new System.Drawing.Size(163, 30);
            this.btnClose.TabIndex = 3;
            this.btnClose.Text = "Close";
            this.btnClose.Click += new System.EventHandler(this.btnClose_Click);
            // 
            // progressPanel1
            // 
            this.progressPanel1.Appearance.BackColor = System.Drawing.Color.Transparent;
            this.progressPanel1.Appearance.Options.UseBackColor = true;
            this.progressPanel1.AppearanceDescription.Options.UseTextOptions = true;
            this.progressPanel1.AppearanceDescription.TextOptions.WordWrap = DevExpress.Utils.WordWrap.NoWrap;
            this.progressPanel1.Caption = "Syncing";
            this.progressPanel1.Description = "Loading ...";
            this.progressPanel1.Location = new System.Drawing.Point(6, 322);
            this.progressPanel1.Margin = new System.Windows.Forms.Padding(3, 4, 3, 4);
            this.progressPanel1.Name = "progressPanel1";
            this.progressPanel1.Size = new System.Drawing.Size(163, 86);
            this.progressPanel1.TabIndex = 5;
            this.progressPanel1.Text = "progressPanel1";
            this.progressPanel1.Visible = false;
            // 
            // bsArData
            // 
            this.bsArData.DataSource = typeof(EntityServices.ViewModels.viewQuickBooksCustomerArViewModel);
            // 
            // gcArData
            // 
            this.gcArData.DataSource = this.bsArData;
            this.gcArData.Dock = System.Windows.Forms.DockStyle.Fill;
            this.gcArData.EmbeddedNavigator.Margin = new System.Windows.Forms.Padding(3, 4, 3, 4);
            this.gcArData.Location = new System.Drawing.Point(0, 0);
            this.gcArData.MainView = this.gvArData;
            this.gcArData.Margin = new System.Windows.Forms.Padding(3, 4, 3, 4);
            this.gcArData.Name = "gcArData";
            this.gcArData.Size = new System.Drawing.Size(980, 693);
            this.gcArData.TabIndex = 1;
            this.gcArData.ViewCollection.AddRange(new DevExpress.XtraGrid.Views.Base.BaseView[] {
            this.gvArData});
            // 
            // gvArData
            // 
            this.gvArData.Columns.AddRange(new DevExpress.XtraGrid.Columns.GridColumn[] {
            this.colEndDate,
            this.colTransactionNumber,
            this.colArCharges,
            this.colArPayments,
            this.colCustomerFullName,
            this.colCustomerCompany,
            this.colCustomerAddress1,
            this.colCustomerAddress2,
            this.colCustomerCity,
            this.colCustomerState,
            this.colCustomerZip,
            this.colIsSynced});
            this.gvArData.DetailHeight = 458;
            this.gvArData.GridControl = this.gcArData;
            this.gvArData.Name = "gvArData";
            this.gvArData.SortInfo.AddRange(new DevExpress.XtraGrid.Columns.GridColumnSortInfo[] {
            new DevExpress.XtraGrid.Columns.GridColumnSortInfo(this.colEndDate, DevExpress.Data.ColumnSortOrder.Ascending)});
            // 
            // colEndDate
            // 
            this.colEndDate.FieldName = "EndDate";
            this.colEndDate.MinWidth = 23;
            this.colEndDate.Name = "colEndDate";
            this.colEndDate.OptionsColumn.AllowEdit = false;
            this.colEndDate.Visible = true;
            this.colEndDate.VisibleIndex = 1;
            this.colEndDate.Width = 87;
            // 
            // colTransactionNumber
            // 
            this.colTransactionNumber.FieldName = "TransactionNumber";
            this.colTransactionNumber.MinWidth = 23;
            this.colTransactionNumber.Name = "colTransactionNumber";
            this.colTransactionNumber.OptionsColumn.AllowEdit = false;
            this.colTransactionNumber.Visible = true;
            this.colTransactionNumber.VisibleIndex = 2;
            this.colTransactionNumber.Width = 87;
            // 
            // colArCharges
            // 
            this.colArCharges.FieldName = "ArCharges";
            this.colArCharges.MinWidth = 23;
            this.colArCharges.Name = "colArCharges";
            this.colArCharges.OptionsColumn.AllowEdit = false;
            this.colArCharges.Visible = true;
            this.colArCharges.VisibleIndex = 3;
            this.colArCharges.Width = 87;
            // 
            // colArPayments
            // 
            this.colArPayments.FieldName = "ArPayments";
            this.colArPayments.MinWidth = 23;
            this.colArPayments.Name = "colArPayments";
            this.colArPayments.OptionsColumn.AllowEdit = false;
            this.colArPayments.Visible = true;
            this.colArPayments.VisibleIndex = 4;
            this.colArPayments.Width = 87;
            // 
            // colCustomerFullName
            // 
            this.colCustomerFullName.FieldName = "CustomerFullName";
            this.colCustomerFullName.MinWidth = 23;
            this.colCustomerFullName.Name = "colCustomerFullName";
            this.colCustomerFullName.OptionsColumn.AllowEdit = false;
            this.colCustomerFullName.Visible = true;
            this.colCustomerFullName.VisibleIndex = 5;
            this.colCustomerFullName.Width = 87;
            // 
            // colCustomerCompany
            // 
            this.colCustomerCompany.FieldName = "CustomerCompany";
            this.colCustomerCompany.MinWidth = 23;
            this.colCustomerCompany.Name = "colCustomerCompany";
            this.colCustomerCompany.OptionsColumn.AllowEdit = false;
            this.colCustomerCompany.Visible = true;
            this.colCustomerCompany.VisibleIndex = 6;
            this.colCustomerCompany.Width = 87;
            // 
            // colCustomerAddress1
            // 
            this.colCustomerAddress1.FieldName = "CustomerAddress1";
            this.colCustomerAddress1.MinWidth = 23;
            this.colCustomerAddress1.Name = "colCustomerAddress1";
            this.colCustomerAddress1.OptionsColumn.AllowEdit = false;
            this.colCustomerAddress1.Visible = true;
            this.colCustomerAddress1.VisibleIndex = 7;
            this.colCustomerAddress1.Width = 87;
            // 
            // colCustomerAddress2
            // 
            this.colCustomerAddress2.FieldName = "CustomerAddress2";
            this.colCustomerAddress2.MinWidth = 23;
            this.colCustomerAddress2.Name = "colCustomerAddress2";
            this.colCustomerAddress2.OptionsColumn.AllowEdit = false;
            this.colCustomerAddress2.Visible = true;
            this.colCustomerAddress2.VisibleIndex = 8;
            this.colCustomerAddress2.Width = 87;
            // 
            // colCustomerCity
            // 
            this.colCustomerCity.FieldName = "CustomerCity";
            this.colCustomerCity.MinWidth = 23;
            this.colCustomerCity.Name = "colCustomerCity";
            this.colCustomerCity.OptionsColumn.AllowEdit = false;
            this.colCustomerCity.Visible = true;
            this.colCustomerCity.VisibleIndex = 9;
            this.colCustomerCity.Width = 87;
            // 
            // colCustomerState
            // 
            this.colCustomerState.FieldName = "CustomerState";
            this.colCustomerState.MinWidth = 23;
            this.colCustomerState.Name = "colCustomerState";
            this.colCustomerState.OptionsColumn.AllowEdit = false;
            this.colCustomerState.Visible = true;
            this.colCustomerState.VisibleIndex = 10;
            this.colCustomerState.Width = 87;
            // 
            // colCustomerZip
            // 
            this.colCustomerZip.FieldName = "CustomerZip";
            this.colCustomerZip.MinWidth = 23;
            this.colCustomerZip.Name = "colCustomerZip";
            this.colCustomerZip.OptionsColumn.AllowEdit = false;
            this.colCustomerZip.Visible = true;
            this.colCustomerZip.VisibleIndex = 11;
            this.colCustomerZip.Width = 87;
            // 
            // colIsSynced
            // 
            this.colIsSynced.FieldName = "IsSynced";
            this.colIsSynced.MinWidth = 23;
            this.colIsSynced.Name = "colIsSynced";
            this.colIsSynced.OptionsColumn.AllowEdit = false;
            this.colIsSynced.Visible = true;
            this.colIsSynced.VisibleIndex = 0;
            this.colIsSynced.Width = 87;
            // 
            // bgwSyncItems
            // 
            this.bgwSyncItems.WorkerReportsProgress = true;
            this.bgwSyncItems.DoWork += new System.ComponentModel.DoWorkEventHandler(this.bgwSyncItems_DoWork);
            this.bgwSyncItems.ProgressChanged += new System.ComponentModel.ProgressChangedEventHandler(this.bgwSyncItems_ProgressChanged);
            this.bgwSyncItems.RunWorkerCompleted += new System.ComponentModel.RunWorkerCompletedEventHandler(this.bgwSyncItems_RunWorkerCompleted);
            // 
            // QB_ArListForm
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(7F, 17F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(1155, 693);
            this.Controls.Add(this.gcArData);
            this.Controls.Add(this.stackPanel1);
            this.Margin = new System.Windows.Forms.Padding(3, 4, 3, 4);
            this.Name = "QB_ArListForm";
            this.ShowInTaskbar = false;
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
            this.Text = "AR Activity";
            ((System.ComponentModel.ISupportInitialize)(this.stackPanel1)).EndInit();
            this.stackPanel1.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.groupControl1)).EndInit();
            this.groupControl1.ResumeLayout(false);
            this.groupControl1.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.dateEnd.Properties.CalendarTimeProperties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.dateEnd.Properties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.dateStart.Properties.CalendarTimeProperties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.dateStart.Properties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.bsArData)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.gcArData)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.gvArData)).EndInit();
            this.ResumeLayout(false);

        }

        #endregion

        private DevExpress.Utils.Layout.StackPanel stackPanel1;
        private DevExpress.XtraEditors.GroupControl groupControl1;
        private DevExpress.XtraEditors.DateEdit dateEnd;
        private DevExpress.XtraEditors.LabelControl labelControl2;
        private DevExpress.XtraEditors.DateEdit dateStart;
        private DevExpress.XtraEditors.LabelControl labelControl1;
        private RT_CoreUi.Controls.SimpleButton_Primary btnApplyFilters;
        private System.Windows.Forms.BindingSource bsArData;
        private DevExpress.XtraGrid.GridControl gcArData;
        private DevExpress.XtraGrid.Views.Grid.GridView gvArData;
        private DevExpress.XtraGrid.Columns.GridColumn colEndDate;
        private DevExpress.XtraGrid.Columns.GridColumn colTransactionNumber;
        private DevExpress.XtraGrid.Columns.GridColumn colArCharges;
        private DevExpress.XtraGrid.Columns.GridColumn colArPayments;
        private DevExpress.XtraGrid.Columns.GridColumn colCustomerFullName;
        private DevExpress.XtraGrid.Columns.GridColumn colCustomerCompany;
        private DevExpress.XtraGrid.Columns.GridColumn colCustomerAddress1;
        private DevExpress.XtraGrid.Columns.GridColumn colCustomerAddress2;
        private DevExpress.XtraGrid.Columns.GridColumn colCustomerCity;
        private DevExpress.XtraGrid.Columns.GridColumn colCustomerState;
        private DevExpress.XtraGrid.Columns.GridColumn colCustomerZip;
        private RT_CoreUi.Controls.SimpleButton_Primary btnPushSelected;
        private RT_CoreUi.Controls.SimpleButton_Danger btnClose;
        private DevExpress.XtraGrid.Columns.GridColumn colIsSynced;
        private RT_CoreUi.Controls.SimpleButton_Primary btnPushVisible;
        private DevExpress.XtraWaitForm.ProgressPanel progressPanel1;
        private System.ComponentModel.BackgroundWorker bgwSyncItems;
    }
}
