/*
 * One phone number as free text, matching the object that QBCustomer sends as PrimaryPhone.
 */
namespace QBCls.Models
{
    public class TelephoneNumber
    {
        public string FreeFormNumber { get; set; }
    }
}
