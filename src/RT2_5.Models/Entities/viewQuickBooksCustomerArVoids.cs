namespace RT2_5.Models
{
    // Voided AR payments of RT sales, to void in QuickBooks.
    public class viewQuickBooksCustomerArVoids : viewQuickBooksCustomerArBase
    {
    }
}
