/*
 * Search criteria for item master rows; the inherited company code is the only filter.
 */
namespace EntityServices.DTO
{
    public class QB_ItemMasterSearchDTO : BaseSearchDTO
    {
        public QB_ItemMasterSearchDTO()
        {
        }

        public QB_ItemMasterSearchDTO(long companyCode) : base(companyCode)
        {
        }
    }
}
