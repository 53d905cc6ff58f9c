/*
 * Search criteria for account master rows; the inherited company code is the only filter.
 */
namespace EntityServices.DTO
{
    public class QB_AccountMasterSearchDTO : BaseSearchDTO
    {
        public QB_AccountMasterSearchDTO()
        {
        }

        public QB_AccountMasterSearchDTO(long companyCode) : base(companyCode)
        {
        }
    }
}
