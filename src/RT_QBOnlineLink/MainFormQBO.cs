/*
 * Main window of the link. On load it connects persistence, signs in through fixed lookups, checks
 * for updates and loads the QuickBooks Online config. Its buttons open the config, mapping and AR
 * forms. A timer starts a BackgroundWorker that runs the sync steps in a fixed order, and a
 * failing step is logged and reported while the later steps still run. Worker progress and
 * GlobalQB's SendMessage event both write to the log box through MainMessagePump. Settings.Default
 * holds the run flag, the intervals and the enabled hours.
 */
using System;
using System.ComponentModel;
using System.Linq;
using System.Windows.Forms;
using DevExpress.XtraEditors;
using EntityServices.Services;
using IdeaBlade.Persistence;
using IdeaBlade.Persistence.Rdb;
using RT2_5.Models;
using RT_QBOnlineLink.Config;
using RT_QBOnlineLink.HistoryForms;
using RT_QBOnlineLink.Properties;

namespace RT_QBOnlineLink
{
    public partial class MainFormQBO : XtraForm
    {
        public MainFormQBO()
        {
            InitializeComponent();
            // The handler is subscribed in the constructor so that messages GlobalQB sends during
            // Load already reach the log.
            GlobalQB.Instance.SendMessage += MainMessagePump;
        }

        private void MainFormQBO_Load(object sender, EventArgs e)
        {
            GlobalPM pm = GlobalPM.Instance;
            try
            {
                pm.PersistenceManager = new PersistenceManager();
                pm.PersistenceManager.Connect();
                pm.SetPersistenceOrder(LoggingService.Instance);
                SignIn(pm);
                pm.Icon = Icon;
                pm.CheckForUpdates(true, pm.CompanyName, pm.WorkstationName, pm.Username, LoggingService.Instance, pm.LoggingLevel);
                // A throw from any step skips every later one. A failed Connect, for example, also
                // skips SignIn, the update check and the config load.
                GlobalQB.Instance.LoadQBOConfig();
            }
            catch (Exception ex)
            {
                LoggingService.Instance.LogException(ex, pm.ExCoreInfo);
                MainMessagePump(MessagePumpSwitchEnum.None, "Sign in failed: " + ex.Message);
            }

            lblCompany.Text = pm.IsLoggedIn ? $"{pm.CompanyName} - {pm.Username} - {pm.WorkstationName}" : "Not signed in";
            // Sync can be switched on only when signed in. If this sets Checked to true,
            // CheckedChanged fires, which saves the setting, arms the timer and runs one tick at
            // once.
            chkRunQbSync.Checked = pm.IsLoggedIn && Settings.Default.RunQbSync;
            chkRunQbSync.Enabled = pm.IsLoggedIn;
            ApplyMemoryLogging();
        }

        /// <summary>
        /// No password is checked. Sign-in loads the first CompanyInfo, the employee with the user
        /// name rtadmin, the first InvGroup, and a Workstation filtered on pm.InvGroupId.
        /// </summary>
        private static void SignIn(GlobalPM pm)
        {
            PersistenceManager persistenceManager = pm.PersistenceManager;
            pm.CompanyInfo = persistenceManager.GetEntities<CompanyInfo>(QueryStrategy.Normal).FirstOrDefault();

            RdbQuery employeeQuery = new RdbQuery(typeof(Employee));
            employeeQuery.AddClause(EmployeeDataRow.UserNameEntityColumn, EntityQueryOp.EQ, "rtadmin");
            pm.Employee = persistenceManager.GetEntities<Employee>(employeeQuery, QueryStrategy.Normal).FirstOrDefault();

            pm.InvGroup = persistenceManager.GetEntities<InvGroup>(QueryStrategy.Normal).FirstOrDefault();
            RdbQuery workstationQuery = new RdbQuery(typeof(Workstation));
            workstationQuery.AddClause(WorkstationDataRow.InvGroupIdEntityColumn, EntityQueryOp.EQ, pm.InvGroupId);
            pm.Workstation = persistenceManager.GetEntities<Workstation>(workstationQuery, QueryStrategy.Normal).FirstOrDefault();

            // A missing row leaves IsLoggedIn false without throwing, so Load shows "Not signed
            // in" and keeps sync disabled.
            pm.IsLoggedIn = pm.CompanyInfo != null && pm.Employee != null && pm.InvGroup != null && pm.Workstation != null;
        }

        /// <summary>
        /// Off the UI thread this method re-posts itself through BeginInvoke and returns, so txtLog
        /// is only written on the UI thread, including for calls that come from GlobalQB's event.
        /// </summary>
        private void MainMessagePump(MessagePumpSwitchEnum switchEnum, string message)
        {
            if (InvokeRequired)
            {
                BeginInvoke(new MainMessagePumpEvent(MainMessagePump), switchEnum, message);
                return;
            }

            txtLog.AppendText($"{DateTime.Now:G} {message}{Environment.NewLine}");
        }

        private void btnConfig_Click(object sender, EventArgs e)
        {
            using (var form = new QBOnlineConfigForm())
            {
                form.ShowDialog(this);
            }

            // Re-applies the memory-logging settings once the dialog closes, so the timer follows
            // their current values.
            ApplyMemoryLogging();
        }

        private void btnMapping_Click(object sender, EventArgs e)
        {
            using (var form = new QBOnlineMappingForm())
            {
                form.ShowDialog(this);
            }
        }

        private void btnArList_Click(object sender, EventArgs e)
        {
            using (var form = new QB_ArListForm())
            {
                form.ShowDialog(this);
            }
        }

        private void chkRunQbSync_CheckedChanged(object sender, EventArgs e)
        {
            Settings.Default.RunQbSync = chkRunQbSync.Checked;
            Settings.Default.Save();

            // Converts minutes to milliseconds with a floor of one minute: 15 gives 900000, and 0
            // or a negative value gives 60000.
            tmrQbSync.Interval = Math.Max(1, Settings.Default.SyncIntervalMinutes) * 60000;
            tmrQbSync.Enabled = chkRunQbSync.Checked;
            if (chkRunQbSync.Checked)
            {
                tmrQbSync_Tick(sender, e);
            }
        }

        private void tmrQbSync_Tick(object sender, EventArgs e)
        {
            // Hours are whole hours, with both ends included: a start of 8 and an end of 17 allow
            // 8:00 to 17:59. A start after the end, such as 22 to 6, matches no hour at all.
            var hour = DateTime.Now.Hour;
            var inEnabledHours = !Settings.Default.UseEnabledHours ||
                                 (hour >= Settings.Default.EnabledHoursStart && hour <= Settings.Default.EnabledHoursEnd);
            // A tick that comes while a cycle is still running is skipped, so cycles never
            // overlap; RunWorkerAsync would throw if it were called while the worker is busy.
            if (inEnabledHours && !bgwQbSync.IsBusy)
            {
                bgwQbSync.RunWorkerAsync();
            }
        }

        private void bgwQbSync_DoWork(object sender, DoWorkEventArgs e)
        {
            // Runs on the worker thread. Each step starts only after the previous one has returned
            // or failed, and the local cache is cleared last.
            GlobalQB qb = GlobalQB.Instance;
            RunSyncStep("Refreshing QuickBooks access token", qb.RunQuickBooksApiRefresh);
            RunSyncStep("Daily sales summary", qb.StartDailySummarySync);
            RunSyncStep("AR activity push", qb.StartArPush);
            RunSyncStep("Receiving (bills)", qb.SyncBillStart);
            RunSyncStep("Unpaid invoices", qb.GetUnpaidInvoices);
            RunSyncStep("Payments", qb.GetPayments);
            RunSyncStep("Clearing local cache", GlobalPM.Instance.ClearLocalCache);
        }

        /// <summary>
        /// Reports the step's name before running it. An exception is logged, reported and
        /// swallowed, so later steps still run and RunWorkerCompleted sees no error.
        /// </summary>
        private void RunSyncStep(string name, Action step)
        {
            bgwQbSync.ReportProgress(0, name + "...");
            try
            {
                step();
            }
            catch (Exception ex)
            {
                LoggingService.Instance.LogException(ex, GlobalPM.Instance.ExCoreInfo);
                bgwQbSync.ReportProgress(0, name + " failed: " + ex.Message);
            }
        }

        private void bgwQbSync_ProgressChanged(object sender, ProgressChangedEventArgs e)
        {
            MainMessagePump(MessagePumpSwitchEnum.bgwQbSync, e.UserState?.ToString());
        }

        private void bgwQbSync_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            MainMessagePump(MessagePumpSwitchEnum.bgwQbSync, "QB Sync cycle complete.");
        }

        private void ApplyMemoryLogging()
        {
            // Uses the same one-minute floor as the sync timer. The timer ticks only while
            // LogMemoryEnabled is set.
            tmrLogMemory.Interval = Math.Max(1, Settings.Default.LogMemoryIntervalMinutes) * 60000;
            tmrLogMemory.Enabled = Settings.Default.LogMemoryEnabled;
        }

        private void tmrLogMemory_Tick(object sender, EventArgs e)
        {
            GlobalPM.Instance.LogMemoryUsage();
        }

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
            this.btnConfig = new RT_CoreUi.Controls.SimpleButton_Primary(this.components);
            this.btnMapping = new RT_CoreUi.Controls.SimpleButton_Primary(this.components);
            this.btnArList = new RT_CoreUi.Controls.SimpleButton_Primary(this.components);
            this.chkRunQbSync = new System.Windows.Forms.CheckBox();
            this.lblCompany = new DevExpress.XtraEditors.LabelControl();
            this.txtLog = new System.Windows.Forms.TextBox();
            this.bgwQbSync = new System.ComponentModel.BackgroundWorker();
            this.tmrQbSync = new System.Windows.Forms.Timer(this.components);
            this.tmrLogMemory = new System.Windows.Forms.Timer(this.components);
            ((System.ComponentModel.ISupportInitialize)(this.stackPanel1)).BeginInit();
            this.stackPanel1.SuspendLayout();
            this.SuspendLayout();
            // 
            // stackPanel1
            // 
            this.stackPanel1.Controls.Add(this.btnConfig);
            this.stackPanel1.Controls.Add(this.btnMapping);
            this.stackPanel1.Controls.Add(this.btnArList);
            this.stackPanel1.Controls.Add(this.chkRunQbSync);
            this.stackPanel1.Dock = System.Windows.Forms.DockStyle.Right;
            this.stackPanel1.LayoutDirection = DevExpress.Utils.Layout.StackPanelLayoutDirection.TopDown;
            this.stackPanel1.Name = "stackPanel1";
            this.stackPanel1.Size = new System.Drawing.Size(160, 450);
            this.stackPanel1.TabIndex = 0;
            // 
            // btnConfig
            // 
            this.btnConfig.Name = "btnConfig";
            this.btnConfig.Size = new System.Drawing.Size(150, 27);
            this.btnConfig.TabIndex = 0;
            this.btnConfig.Text = "QB Config";
            this.btnConfig.Click += new System.EventHandler(this.btnConfig_Click);
            // 
            // btnMapping
            // 
            this.btnMapping.Name = "btnMapping";
            this.btnMapping.Size = new System.Drawing.Size(150, 27);
            this.btnMapping.TabIndex = 1;
            this.btnMapping.Text = "QB Mappings";
            this.btnMapping.Click += new System.EventHandler(this.btnMapping_Click);
            // 
            // btnArList
            // 
            this.btnArList.Name = "btnArList";
            this.btnArList.Size = new System.Drawing.Size(150, 27);
            this.btnArList.TabIndex = 2;
            this.btnArList.Text = "AR Activity";
            this.btnArList.Click += new System.EventHandler(this.btnArList_Click);
            // 
            // chkRunQbSync
            // 
            this.chkRunQbSync.Name = "chkRunQbSync";
            this.chkRunQbSync.Size = new System.Drawing.Size(150, 24);
            this.chkRunQbSync.TabIndex = 3;
            this.chkRunQbSync.Text = "Run QB Sync";
            this.chkRunQbSync.CheckedChanged += new System.EventHandler(this.chkRunQbSync_CheckedChanged);
            // 
            // lblCompany
            // 
            this.lblCompany.Dock = System.Windows.Forms.DockStyle.Top;
            this.lblCompany.Name = "lblCompany";
            this.lblCompany.Size = new System.Drawing.Size(540, 24);
            this.lblCompany.TabIndex = 1;
            // 
            // txtLog
            // 
            this.txtLog.Dock = System.Windows.Forms.DockStyle.Fill;
            this.txtLog.Multiline = true;
            this.txtLog.Name = "txtLog";
            this.txtLog.ReadOnly = true;
            this.txtLog.ScrollBars = System.Windows.Forms.ScrollBars.Vertical;
            this.txtLog.TabIndex = 2;
            // 
            // bgwQbSync
            // 
            this.bgwQbSync.WorkerReportsProgress = true;
            this.bgwQbSync.DoWork += new System.ComponentModel.DoWorkEventHandler(this.bgwQbSync_DoWork);
            this.bgwQbSync.ProgressChanged += new System.ComponentModel.ProgressChangedEventHandler(this.bgwQbSync_ProgressChanged);
            this.bgwQbSync.RunWorkerCompleted += new System.ComponentModel.RunWorkerCompletedEventHandler(this.bgwQbSync_RunWorkerCompleted);
            // 
            // tmrQbSync
            // 
            this.tmrQbSync.Tick += new System.EventHandler(this.tmrQbSync_Tick);
            // 
            // tmrLogMemory
            // 
            this.tmrLogMemory.Tick += new System.EventHandler(this.tmrLogMemory_Tick);
            // 
            // MainFormQBO
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(700, 450);
            this.Controls.Add(this.txtLog);
            this.Controls.Add(this.lblCompany);
            this.Controls.Add(this.stackPanel1);
            this.Name = "MainFormQBO";
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
            this.Text = "RT QuickBooks Online Link";
            this.Load += new System.EventHandler(this.MainFormQBO_Load);
            ((System.ComponentModel.ISupportInitialize)(this.stackPanel1)).EndInit();
            this.stackPanel1.ResumeLayout(false);
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        #endregion

        private System.ComponentModel.IContainer components = null;
        private DevExpress.Utils.Layout.StackPanel stackPanel1;
        private RT_CoreUi.Controls.SimpleButton_Primary btnConfig;
        private RT_CoreUi.Controls.SimpleButton_Primary btnMapping;
        private RT_CoreUi.Controls.SimpleButton_Primary btnArList;
        private System.Windows.Forms.CheckBox chkRunQbSync;
        private DevExpress.XtraEditors.LabelControl lblCompany;
        private System.Windows.Forms.TextBox txtLog;
        /// <summary>
        /// InitializeComponent sets WorkerReportsProgress; without it, ReportProgress in
        /// RunSyncStep would throw.
        /// </summary>
        private System.ComponentModel.BackgroundWorker bgwQbSync;
        private System.Windows.Forms.Timer tmrQbSync;
        private System.Windows.Forms.Timer tmrLogMemory;
    }
}
