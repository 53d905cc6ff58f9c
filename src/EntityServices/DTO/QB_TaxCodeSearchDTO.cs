/*
 * Tax code search criteria; the inherited company code is the only filter.
 */
namespace EntityServices.DTO
{
    public class QB_TaxCodeSearchDTO : BaseSearchDTO
    {
        public QB_TaxCodeSearchDTO()
        {
        }

        public QB_TaxCodeSearchDTO(long companyCode) : base(companyCode)
        {
        }
    }
}
