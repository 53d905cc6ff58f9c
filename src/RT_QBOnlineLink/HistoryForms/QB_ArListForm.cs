using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Diagnostics;
using System.Linq;
using System.Text;
using System.Windows.Forms;
using DevExpress.XtraEditors;
using EntityServices.DTO;
using EntityServices.Services;
using EntityServices.Utilities;
using EntityServices.ViewModels;
using IdeaBlade.Persistence;
using IdeaBlade.Persistence.Rdb;
using RT2_5.Models;

namespace RT_QBOnlineLink.HistoryForms
{
    public partial class QB_ArListForm : XtraForm
    {
        /// <summary>
        /// This list is the grid's data source. Data-source row indices from gvArData index
        /// straight into it, so it must stay the list bound to bsArData.
        /// </summary>
        private List<viewQuickBooksCustomerArViewModel> _arData = new List<viewQuickBooksCustomerArViewModel>();
        private bool _updateAlreadySynced = false;
        private List<viewQuickBooksCustomerArViewModel> _records = null;
        private bool _showMessages = false;
        private string _loggingLevel = "TRACE";
        private string _result = null;

        private int _count_alreadySynced = 0;
        private int _count_SyncError = 0;
        private int _count_success = 0;

        private int _resyncCount = 0;

        private Stopwatch _resyncStart;

        public QB_ArListForm()
        {
            InitializeComponent();
            IconOptions.Icon = GlobalPM.Instance.Icon;

            // By default the range covers the last seven days up to and including today.
            dateStart.DateTime = DateTime.Today.AddDays(-7);
            dateEnd.DateTime = DateTime.Today;
        }

        private void btnApplyFilters_Click(object sender, EventArgs e)
        {
            if (bgwSyncItems.IsBusy) return; // the background sync still uses the list

            GlobalPM pm = GlobalPM.Instance;

            _arData.Clear();

            var result = "Apply Filters Logging";

            var dateStartTime = dateStart.DateTime;
            // The end date is pushed to the last millisecond of its day so the whole selected day
            // is included: an End Date at midnight becomes 23:59:59.999 that same day.
            var dateEndTime = dateEnd.DateTime.AddDays(1).AddMilliseconds(-1);

            using (var svcAR = new viewQuickBooksCustomerArService())
            {
                // Check for connection to QB
                GlobalPM.Instance.CheckIsConnected();

                viewQuickBooksCustomerArSearchDTO search = new viewQuickBooksCustomerArSearchDTO(GlobalPM.Instance.CompanyCode)
                {
                    DateRangeStart = dateStartTime,
                    DateRangeEnd = dateEndTime
                };

                var retAr = svcAR.SearchBy(pm.PersistenceManager, search, LoggingService.Instance, QueryStrategy.Normal, _loggingLevel);
                result += $"{Environment.NewLine} QB AR On Sales Count: {retAr.Count}";
                foreach (var entity in retAr)
                {
                    _arData.Add(new viewQuickBooksCustomerArViewModel(entity));
                }
                // The grid holds only the view-model copies, so the queried entities are removed
                // from the persistence manager once copied.
                pm.PersistenceManager.RemoveEntities(retAr);
            }

            using (var svcArSalesOrder = new viewQuickBooksCustomerArSalesOrderService())
            {
                // Check for connection to QB
                GlobalPM.Instance.CheckIsConnected();

                viewQuickBooksCustomerArSearchDTO search = new viewQuickBooksCustomerArSearchDTO(GlobalPM.Instance.CompanyCode)
                {
                    DateRangeStart = dateStartTime,
                    DateRangeEnd = dateEndTime
                };

                var retAr = svcArSalesOrder.SearchBy(pm.PersistenceManager, search, LoggingService.Instance, QueryStrategy.Normal, _loggingLevel);
                result += $"{Environment.NewLine} QB AR On Sales Order Count: {retAr.Count}";
                foreach (var entity in retAr)
                {
                    _arData.Add(new viewQuickBooksCustomerArViewModel(entity));
                }
                pm.PersistenceManager.RemoveEntities(retAr);
            }

            GetSyncStatus();

            bsArData.DataSource = _arData;
            gvArData.RefreshData();
        }

        private void GetSyncStatus()
        {
            #region viewQuickBooksCustomerAr
            try
            {
                // No date filter is applied, so every row of the view is read and matched against
                // the loaded records by TransactionNumber. Rows for transactions outside the
                // current list are ignored.
                var sql = "SELECT v.TransactionNumber" +
                    " ,v.StoreName" +
                    " ,v.CustomerId" +
                    " ,v.EndDate" +
                    " ,(CASE WHEN h.Id > 0 THEN 'Synced' ELSE 'Not Synced' END) IsSynced" +
                    " FROM viewQuickBooksCustomerAr AS v" +
                    " LEFT OUTER JOIN QB_SyncHistory AS h ON h.PkId = v.TransactionNumber";

                String className = "GetQbArSyncStatus_1";
                Type type = null;
                type = EntityTools.CreateType(type, className, LoggingService.Instance, GlobalPM.Instance.LoggingLevel);

                var query = new PassthruRdbQuery(type, sql);
                var results = GlobalPM.Instance.PersistenceManager.GetEntities<DynamicEntity>(query);

                if (results != null)
                {
                    if (results.Count > 0)
                    {
                        foreach (var rec in results)
                        {
                            ItemArrayUtilities iAU = new ItemArrayUtilities(rec.ItemArray);
                            var transactionNumber = iAU.GetString(0);
                            var storeName = iAU.GetString(1);
                            var customerId = iAU.GetString(2);
                            var endDate = iAU.GetDateTime(3);
                            var isSynced = iAU.GetString(4);

                            // Only the first loaded record with this TransactionNumber is updated.
                            var ar_rec = _arData.FirstOrDefault(f => f.TransactionNumber.Equals(transactionNumber));
                            if (ar_rec != null)
                            {
                                // This is an exact, case-sensitive match against the literal
                                // produced by the CASE expression above.
                                ar_rec.IsSynced = isSynced.Equals("Synced");
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                LoggingService.Instance.LogException(ex, GlobalPM.Instance.ExCoreInfo);
            }
            #endregion

            #region viewQuickBooksCustomerArSalesOrder
            // Each view has its own try block, so a failure reading one still lets the other
            // update IsSynced.
            try
            {
                var sql = "SELECT v.TransactionNumber" +
                    " ,v.StoreName" +
                    " ,v.CustomerId" +
                    " ,v.EndDate" +
                    " ,(CASE WHEN h.Id > 0 THEN 'Synced' ELSE 'Not Synced' END) IsSynced" +
                    " FROM viewQuickBooksCustomerArSalesOrder AS v" +
                    " LEFT OUTER JOIN QB_SyncHistory AS h ON h.PkId = v.TransactionNumber";

                String className = "GetQbArSyncStatus_2";
                Type type = null;
                type = EntityTools.CreateType(type, className, LoggingService.Instance, GlobalPM.Instance.LoggingLevel);

                var query = new PassthruRdbQuery(type, sql);
                var results = GlobalPM.Instance.PersistenceManager.GetEntities<DynamicEntity>(query);

                if (results != null)
                {
                    if (results.Count > 0)
                    {
                        foreach (var rec in results)
                        {
                            ItemArrayUtilities iAU = new ItemArrayUtilities(rec.ItemArray);
                            var transactionNumber = iAU.GetString(0);
                            var storeName = iAU.GetString(1);
                            var customerId = iAU.GetString(2);
                            var endDate = iAU.GetDateTime(3);
                            var isSynced = iAU.GetString(4);

                            var ar_rec = _arData.FirstOrDefault(f => f.TransactionNumber.Equals(transactionNumber));
                            if (ar_rec != null)
                            {
                                ar_rec.IsSynced = isSynced.Equals("Synced");
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                LoggingService.Instance.LogException(ex, GlobalPM.Instance.ExCoreInfo);
            }
            #endregion
        }

        private void btnPushSelected_Click(object sender, EventArgs e)
        {
            if (bgwSyncItems.IsBusy) return; // the background sync still uses the counts and flags

            try
            {
                var focusedIdx = gvArData.GetFocusedDataSourceRowIndex();
                // A return of -1 means no row is focused. The upper bound guards an index left
                // over from before the list was reloaded.
                if (focusedIdx > -1 && focusedIdx < _arData.Count)
                {
                    var record = _arData[focusedIdx];
                    if (record != null)
                    {
                        string msg = "Update if already synced?";

                        // The answer is kept in a field because SyncArRecord reads it for every
                        // record.
                        _updateAlreadySynced = XtraMessageBox.Show(msg, "Update", MessageBoxButtons.YesNo) == DialogResult.Yes;

                        _records = new List<viewQuickBooksCustomerArViewModel>() { record };
                        _showMessages = true;
                        _result = SyncArRecord(_records, _showMessages);
                    }
                }
            }
            catch(Exception ex)
            {
                LoggingService.Instance.LogException(ex, GlobalPM.Instance.ExCoreInfo);
            }
        }

        private string SyncArRecord(List<viewQuickBooksCustomerArViewModel> records, bool showMessages, bool updateVM = true)
        {
            GlobalQB qb = GlobalQB.Instance;

            try
            {
                // The counters are reset on every call, so the figures always describe a single
                // push.
                _count_alreadySynced = _count_success = _count_SyncError = 0;
                int aPCount = 0, aPVCount = 0, arInCount = 0, arCMCount = 0;
                var pushed = new List<viewQuickBooksCustomerArViewModel>();
                qb.GetCustomer();
                foreach (var record in records)
                {
                    // Records already synced are skipped and counted unless the user chose to
                    // update them.
                    if (record.IsSynced && !_updateAlreadySynced)
                    {
                        _count_alreadySynced++;
                    }
                    else
                    {
                        qb.SyncArRecord(record, ref aPCount, ref aPVCount, ref arInCount, ref arCMCount);
                        pushed.Add(record);
                    }

                    // With updateVM false this runs inside bgwSyncItems, so progress goes through
                    // ReportProgress and the grid is left alone; WinForms controls must only be
                    // touched on the UI thread.
                    if (!updateVM)
                        bgwSyncItems.ReportProgress(0, $"{_count_alreadySynced + pushed.Count} of {records.Count}");
                }

                // Success is judged by re-reading the sync history, not by the push call. For
                // example, 5 pushed with 4 now showing history rows gives Synced 4, Errors 1. A
                // record that was already synced before an update push counts as Synced whatever
                // the push did.
                GetSyncStatus();
                _count_success = pushed.Count(r => r.IsSynced);
                _count_SyncError = pushed.Count - _count_success;
                if (updateVM)
                    gvArData.RefreshData();

                string syncResult = "Sync Results: " +
                    $"{Environment.NewLine}Count Total: {records.Count}" +
                    $"{Environment.NewLine}Already Synced: {_count_alreadySynced}" +
                    $"{Environment.NewLine}Synced: {_count_success}" +
                    $"{Environment.NewLine}Errors: {_count_SyncError}";

                if (showMessages)
                    XtraMessageBox.Show(syncResult);

                return syncResult;
            }
            catch(Exception ex)
            {
                LoggingService.Instance.LogException(ex, GlobalPM.Instance.ExCoreInfo);
                // On failure the counters keep whatever partial values they had reached, and only
                // a generic result is returned.
                return "Sync Results: Error";
            }
        }

        private void btnClose_Click(object sender, EventArgs e)
        {
            DialogResult = DialogResult.Cancel;
        }

        private void btnPushVisible_Click(object sender, EventArgs e)
        {
            if (bgwSyncItems.IsBusy) return; // a push of the visible records is still running

            try
            {
                List<viewQuickBooksCustomerArViewModel> recordsToSync = new List<viewQuickBooksCustomerArViewModel>();
                for (int i = 0, n = gvArData.RowCount; i < n; i++)
                {
                    var rowHandle = gvArData.GetVisibleRowHandle(i);
                    // Group rows have negative handles; only data rows are mapped back to _arData.
                    if (rowHandle > -1)
                    {
                        var record = _arData[gvArData.GetDataSourceRowIndex(rowHandle)];
                        if (record != null)
                        {
                            recordsToSync.Add(record);
                        }
                    }
                }

                if (recordsToSync?.Count > 0)
                {
                    string msg = "Update if already synced?";

                    _updateAlreadySynced = XtraMessageBox.Show(msg, "Update", MessageBoxButtons.YesNo) == DialogResult.Yes;

                    // The sync works from a snapshot, so reloading _arData during the run does not
                    // change which records are pushed.
                    _records = recordsToSync.ToList();
                    // Messages stay off because SyncArRecord runs on the worker thread. The result
                    // is shown from RunWorkerCompleted on the UI thread instead.
                    _showMessages = false;

                    progressPanel1.Show();

                    _resyncCount = _records.Count;
                    _resyncStart = Stopwatch.StartNew();

                    bgwSyncItems.RunWorkerAsync();
                }
            }
            catch (Exception ex)
            {
                LoggingService.Instance.LogException(ex, GlobalPM.Instance.ExCoreInfo);
            }
        }

        private void bgwSyncItems_DoWork(object sender, DoWorkEventArgs e)
        {
            _result = SyncArRecord(_records.ToList(), _showMessages, false);
        }

        private void bgwSyncItems_ProgressChanged(object sender, ProgressChangedEventArgs e)
        {
            progressPanel1.Description = e.UserState.ToString();
        }

        private void bgwSyncItems_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            progressPanel1.Hide();

            _resyncStart.Stop();
            // This is the average time per record, e.g. 10 records in 2500 ms gives 250. The guard
            // avoids dividing by zero.
            var avgMS = _resyncCount > 0 ? _resyncStart.Elapsed.TotalMilliseconds / _resyncCount : 0;
            LoggingService.Instance.LogTrace(EntityServices.LogLineUtil.Timing($"AR Sync Items Count: {_resyncCount}, Avg: {avgMS},",
                    ref _resyncStart), GlobalPM.Instance.LoggingLevel);

            // Show the results
            XtraMessageBox.Show(_result);
        }
    }
}
