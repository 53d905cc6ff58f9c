/*
 * Holds the fields of a QuickBooks account that the read in QBAccount fills in.
 */
namespace QBCls.Models
{
    public class Account
    {
        public string Id { get; set; }
        public string Name { get; set; }
        public string AccountType { get; set; }
        public string AccountSubType { get; set; }
        public bool Active { get; set; }
    }
}
