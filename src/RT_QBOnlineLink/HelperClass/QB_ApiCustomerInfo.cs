/*
 * The constructor copies one customer row of the AR view into flat, settable properties. Every
 * field except one is copied as it is: only the display name is built, from the full name and the
 * id. A null row throws in the constructor.
 */
using EntityServices.ViewModels;

namespace RT_QBOnlineLink.HelperClass
{
    // The RT customer of an AR transaction, as the QuickBooks customer sync matches and creates it.
    public class QB_ApiCustomerInfo
    {
        public QB_ApiCustomerInfo(viewQuickBooksCustomerArViewModel dr)
        {
            RtCustomerCode = dr.CustomerCode;
            CustomerId = dr.CustomerId;
            // For example, a full name of " Ann Lee " with id "C17" gives "Ann Lee - C17". A null
            // full name gives " - C17", and a null id leaves the name followed by " - ".
            CustomerDisplayName = (dr.CustomerFullName?.Trim() ?? string.Empty) + " - " + dr.CustomerId;
            CustomerFirstName = dr.CustomerFirstName;
            // This starts equal to CustomerFirstName but is a separate property, so either one can
            // change later without changing the other.
            SyncFirstName = dr.CustomerFirstName;
            CustomerLastName = dr.CustomerLastName;
            CustomerCompany = dr.CustomerCompany;
            CustomerEmail = dr.CustomerEmail;
            CustomerPhone = dr.CustomerPhone;
            CustomerAddress1 = dr.CustomerAddress1;
            CustomerAddress2 = dr.CustomerAddress2;
            CustomerCity = dr.CustomerCity;
            CustomerState = dr.CustomerState;
            CustomerZip = dr.CustomerZip;
        }

        public long RtCustomerCode { get; set; }
        public string CustomerId { get; set; }
        public string CustomerDisplayName { get; set; }
        public string CustomerFirstName { get; set; }
        public string SyncFirstName { get; set; }
        public string CustomerLastName { get; set; }
        public string CustomerCompany { get; set; }
        public string CustomerEmail { get; set; }
        public string CustomerPhone { get; set; }
        public string CustomerAddress1 { get; set; }
        public string CustomerAddress2 { get; set; }
        public string CustomerCity { get; set; }
        public string CustomerState { get; set; }
        public string CustomerZip { get; set; }
    }
}
