/*
 * Credential search criteria: the inherited company code is the only filter.
 */
namespace EntityServices.DTO
{
    public class QbCredentialSearchDTO : BaseSearchDTO
    {
        public QbCredentialSearchDTO(long companyCode) : base(companyCode)
        {
        }
    }
}
