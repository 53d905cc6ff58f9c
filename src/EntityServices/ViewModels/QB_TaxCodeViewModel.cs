/*
 * Copies the QuickBooks id of a tax code row at construction only; unlike the other master rows,
 * this id is held as a string.
 */
using RT2_5.Models;

namespace EntityServices.ViewModels
{
    public class QB_TaxCodeViewModel : BaseViewModel
    {
        public QB_TaxCodeViewModel(QB_TaxCode entity)
        {
            QuickBookId = entity.QuickBookId;
        }

        public string QuickBookId { get; set; }
    }
}
