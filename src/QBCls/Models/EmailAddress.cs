/*
 * Matches the nested object that QBCustomer sends as PrimaryEmailAddr, with Address as its only
 * field.
 */
namespace QBCls.Models
{
    public class EmailAddress
    {
        public string Address { get; set; }
    }
}
