/*
 * Keeps only the QuickBooks id of an item row, copied once at construction, so later changes to
 * the row are not seen.
 */
using RT2_5.Models;

namespace EntityServices.ViewModels
{
    public class QB_ItemMasterViewModel : BaseViewModel
    {
        public QB_ItemMasterViewModel(QB_ItemMaster entity)
        {
            QuickBookId = entity.QuickBookId;
        }

        public int? QuickBookId { get; set; }
    }
}
