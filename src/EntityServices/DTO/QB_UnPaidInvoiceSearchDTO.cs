/*
 * Unpaid invoice search criteria: only the inherited company code filters rows.
 */
namespace EntityServices.DTO
{
    public class QB_UnPaidInvoiceSearchDTO : BaseSearchDTO
    {
        public QB_UnPaidInvoiceSearchDTO(long companyCode) : base(companyCode)
        {
        }
    }
}
