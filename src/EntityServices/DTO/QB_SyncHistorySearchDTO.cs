/*
 * Sync history search criteria: the company code plus Type and PkId, each matched exactly when it
 * is not null.
 */
namespace EntityServices.DTO
{
    public class QB_SyncHistorySearchDTO : BaseSearchDTO
    {
        public QB_SyncHistorySearchDTO(long companyCode) : base(companyCode)
        {
        }

        public string Type { get; set; }

        public string PkId { get; set; }
    }
}
