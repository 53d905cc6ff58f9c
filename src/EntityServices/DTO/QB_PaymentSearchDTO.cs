/*
 * Payment search criteria: the inherited company code is the only filter.
 */
namespace EntityServices.DTO
{
    public class QB_PaymentSearchDTO : BaseSearchDTO
    {
        public QB_PaymentSearchDTO(long companyCode) : base(companyCode)
        {
        }
    }
}
