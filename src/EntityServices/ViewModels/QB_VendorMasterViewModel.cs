/*
 * Keeps only the QuickBooks id of a vendor row, copied once at construction, so later changes to
 * the row are not seen.
 */
using RT2_5.Models;

namespace EntityServices.ViewModels
{
    public class QB_VendorMasterViewModel : BaseViewModel
    {
        public QB_VendorMasterViewModel(QB_VendorMaster entity)
        {
            QuickBookId = entity.QuickBookId;
        }

        public int? QuickBookId { get; set; }
    }
}
