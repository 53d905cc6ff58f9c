/*
 * Keeps only the QuickBooks id of an account row, copied once at construction, so later changes to
 * the row are not seen.
 */
using RT2_5.Models;

namespace EntityServices.ViewModels
{
    public class QB_AccountMasterViewModel : BaseViewModel
    {
        public QB_AccountMasterViewModel(QB_AccountMaster entity)
        {
            QuickBookId = entity.QuickBookId;
        }

        public int? QuickBookId { get; set; }
    }
}
