/*
 * View model carrying only the QuickBooks transaction id of a sync-history entity, copied when it
 * is constructed.
 */
using RT2_5.Models;

namespace EntityServices.ViewModels
{
    public class QB_SyncHistoryViewModel : BaseViewModel
    {
        public QB_SyncHistoryViewModel(QB_SyncHistory entity)
        {
            TxnID = entity.TxnID;
        }

        public string TxnID { get; set; }
    }
}
