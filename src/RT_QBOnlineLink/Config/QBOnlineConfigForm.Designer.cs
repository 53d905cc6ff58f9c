namespace RT_QBOnlineLink.Config;

partial class QBOnlineConfigForm {
  private System.ComponentModel.IContainer components = null;
  private DevExpress.Utils.Layout.StackPanel stackPanel1;
  private RT_CoreUi.Controls.SimpleButton_Danger btnClose;
  private DevExpress.XtraVerticalGrid.PropertyGridControl propQbCredConfig;
  private RT_CoreUi.Controls.SimpleButton_Success btnSave;
  private RT_CoreUi.Controls.SimpleButton_Primary btnAuthenticateQb;

  protected override void Dispose(bool disposing) {
    if (disposing && (components != null)) {
      components.Dispose();
    }
    base.Dispose(disposing);
  }

  private void InitializeComponent() {
    this.components = new System.ComponentModel.Container();
    System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(QBOnlineConfigForm));
    this.stackPanel1 = new DevExpress.Utils.Layout.StackPanel();
    this.btnSave = new RT_CoreUi.Controls.SimpleButton_Success(this.components);
    this.btnAuthenticateQb = new RT_CoreUi.Controls.SimpleButton_Primary(this.components);
    this.btnClose = new RT_CoreUi.Controls.SimpleButton_Danger(this.components);
    this.propQbCredConfig = new DevExpress.XtraVerticalGrid.PropertyGridControl();
    ((System.ComponentModel.ISupportInitialize)(this.stackPanel1)).BeginInit();
    this.stackPanel1.SuspendLayout();
    ((System.ComponentModel.ISupportInitialize)(this.propQbCredConfig)).BeginInit();
    this.SuspendLayout();
    // 
    // stackPanel1
    // 
    this.stackPanel1.Controls.Add(this.btnSave);
    this.stackPanel1.Controls.Add(this.btnAuthenticateQb);
    this.stackPanel1.Controls.Add(this.btnClose);
    this.stackPanel1.Dock = System.Windows.Forms.DockStyle.Right;
    this.stackPanel1.LayoutDirection = DevExpress.Utils.Layout.StackPanelLayoutDirection.TopDown;
    this.stackPanel1.Location = new System.Drawing.Point(576, 0);
    this.stackPanel1.Margin = new System.Windows.Forms.Padding(3, 4, 3, 4);
    this.stackPanel1.Name = "stackPanel1";
    this.stackPanel1.Size = new System.Drawing.Size(175, 645);
    this.stackPanel1.TabIndex = 0;
    // 
    // btnSave
    // 
    this.btnSave.Appearance.BackColor = DevExpress.LookAndFeel.DXSkinColors.FillColors.Success;
    this.btnSave.Appearance.Options.UseBackColor = true;
    this.btnSave.Location = new System.Drawing.Point(6, 4);
    this.btnSave.Margin = new System.Windows.Forms.Padding(3, 4, 3, 4);
    this.btnSave.Name = "btnSave";
    this.btnSave.Size = new System.Drawing.Size(163, 35);
    this.btnSave.TabIndex = 1;
    this.btnSave.Text = "Save";
    this.btnSave.Click += new System.EventHandler(this.btnSave_Click);
    // 
    // btnAuthenticateQb
    // 
    this.btnAuthenticateQb.Appearance.BackColor = DevExpress.LookAndFeel.DXSkinColors.FillColors.Primary;
    this.btnAuthenticateQb.Appearance.Options.UseBackColor = true;
    this.btnAuthenticateQb.Location = new System.Drawing.Point(6, 47);
    this.btnAuthenticateQb.Margin = new System.Windows.Forms.Padding(3, 4, 3, 4);
    this.btnAuthenticateQb.Name = "btnAuthenticateQb";
    this.btnAuthenticateQb.Size = new System.Drawing.Size(163, 35);
    this.btnAuthenticateQb.TabIndex = 2;
    this.btnAuthenticateQb.Text = "Authenticate QB";
    this.btnAuthenticateQb.Click += new System.EventHandler(this.btnAuthenticateQb_Click);
    // 
    // btnClose
    // 
    this.btnClose.Appearance.BackColor = DevExpress.LookAndFeel.DXSkinColors.FillColors.Danger;
    this.btnClose.Appearance.Options.UseBackColor = true;
    this.btnClose.Location = new System.Drawing.Point(6, 90);
    this.btnClose.Margin = new System.Windows.Forms.Padding(3, 4, 3, 4);
    this.btnClose.Name = "btnClose";
    this.btnClose.Size = new System.Drawing.Size(163, 35);
    this.btnClose.TabIndex = 0;
    this.btnClose.Text = "Close";
    this.btnClose.Click += new System.EventHandler(this.btnClose_Click);
    // 
    // propQbCredConfig
    // 
    this.propQbCredConfig.Cursor = System.Windows.Forms.Cursors.Default;
    this.propQbCredConfig.Dock = System.Windows.Forms.DockStyle.Fill;
    this.propQbCredConfig.Location = new System.Drawing.Point(0, 0);
    this.propQbCredConfig.Margin = new System.Windows.Forms.Padding(3, 4, 3, 4);
    this.propQbCredConfig.Name = "propQbCredConfig";
    this.propQbCredConfig.OptionsBehavior.PropertySort = DevExpress.XtraVerticalGrid.PropertySort.NoSort;
    this.propQbCredConfig.OptionsView.AllowReadOnlyRowAppearance = DevExpress.Utils.DefaultBoolean.True;
    this.propQbCredConfig.OptionsView.MinRowAutoHeight = 13;
    this.propQbCredConfig.Size = new System.Drawing.Size(576, 645);
    this.propQbCredConfig.TabIndex = 1;
    // 
    // QBOnlineConfigForm
    // 
    this.AutoScaleDimensions = new System.Drawing.SizeF(7F, 17F);
    this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
    this.ClientSize = new System.Drawing.Size(751, 645);
    this.Controls.Add(this.propQbCredConfig);
    this.Controls.Add(this.stackPanel1);
    this.IconOptions.Icon = ((System.Drawing.Icon)(resources.GetObject("QBOnlineConfigForm.IconOptions.Icon")));
    this.Margin = new System.Windows.Forms.Padding(3, 4, 3, 4);
    this.Name = "QBOnlineConfigForm";
    this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
    this.Text = "QB Online Config";
    ((System.ComponentModel.ISupportInitialize)(this.stackPanel1)).EndInit();
    this.stackPanel1.ResumeLayout(false);
    ((System.ComponentModel.ISupportInitialize)(this.propQbCredConfig)).EndInit();
    this.ResumeLayout(false);
  }
}
