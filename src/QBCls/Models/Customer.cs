/*
 * A QuickBooks customer as read by QBCustomer.GetCustomers, which sets MetaData from each row. A
 * Customer whose MetaData.LastUpdatedTime is set also serves as the changed-since filter for that
 * call.
 */
namespace QBCls.Models
{
    public class Customer
    {
        public string Id { get; set; }
        public string Title { get; set; }
        public string GivenName { get; set; }
        public string FamilyName { get; set; }
        public string Suffix { get; set; }
        public string CompanyName { get; set; }
        public string DisplayName { get; set; }
        public TelephoneNumber Mobile { get; set; }
        public TelephoneNumber PrimaryPhone { get; set; }
        public TelephoneNumber AlternatePhone { get; set; }
        public EmailAddress PrimaryEmailAddr { get; set; }
        public PhysicalAddress BillAddr { get; set; }
        public decimal Balance { get; set; }
        public bool Active { get; set; }
        public ModificationMetaData MetaData { get; set; }
    }
}
