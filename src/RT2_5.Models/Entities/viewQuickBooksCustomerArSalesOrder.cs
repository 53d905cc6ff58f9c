namespace RT2_5.Models
{
    // AR charges and payments taken on RT sales orders, to post to QuickBooks.
    public class viewQuickBooksCustomerArSalesOrder : viewQuickBooksCustomerArBase
    {
    }
}
