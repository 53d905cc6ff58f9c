/*
 * A QuickBooks vendor as read from the service. Identity rests on Id alone, so two reads with the
 * same Id but different names compare equal.
 */
namespace QBCls.Models
{
    public class Vendor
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
        public EmailAddress PrimaryEmailAddr { get; set; }
        public PhysicalAddress BillAddr { get; set; }
        public bool Active { get; set; }
        public ModificationMetaData MetaData { get; set; }

        // The same QuickBooks vendor read twice is one vendor (callers keep a list without duplicates).
        public override bool Equals(object obj)
        {
            var other = obj as Vendor;
            // Vendors without an Id are never equal, not even to themselves, so each one stays
            // separate in a list or set.
            return other != null && Id != null && Id == other.Id;
        }

        public override int GetHashCode()
        {
            return Id == null ? 0 : Id.GetHashCode();
        }
    }
}
