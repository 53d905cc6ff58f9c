namespace RT2_5.Models
{
    // AR charges and payments taken on RT sales, to post to QuickBooks.
    public class viewQuickBooksCustomerAr : viewQuickBooksCustomerArBase
    {
    }
}
