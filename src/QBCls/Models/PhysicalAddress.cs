/*
 * Address fields as read back; on create, QBCustomer sends the state as CountrySubDivisionCode,
 * and this class has no property for it.
 */
namespace QBCls.Models
{
    public class PhysicalAddress
    {
        public string Line1 { get; set; }
        public string Line2 { get; set; }
        public string City { get; set; }
        public string Country { get; set; }
        public string PostalCode { get; set; }
    }
}
