/*
 * Holds the total of one tender type. The constructor sets only the type and amount; the credit
 * and debit account ids and names stay null until a caller fills them, and no setter raises a
 * change notification.
 */
namespace EntityServices.ViewModels
{
    public class TenderTotalsViewModel : BaseViewModel
    {
        public TenderTotalsViewModel(string tenderType, decimal amount)
        {
            TenderType = tenderType;
            Amount = amount;
        }

        public string TenderType { get; set; }

        public decimal Amount { get; set; }

        public string CreditAccountId { get; set; }

        public string CreditAccountName { get; set; }

        public string DebitAccountId { get; set; }

        public string DebitAccountName { get; set; }
    }
}
