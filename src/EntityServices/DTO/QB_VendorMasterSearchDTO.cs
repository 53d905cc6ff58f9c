/*
 * Vendor master search criteria: the company code, plus DisplayName matched exactly when it is not
 * null.
 */
namespace EntityServices.DTO
{
    public class QB_VendorMasterSearchDTO : BaseSearchDTO
    {
        public QB_VendorMasterSearchDTO()
        {
        }

        public QB_VendorMasterSearchDTO(long companyCode) : base(companyCode)
        {
        }

        public string DisplayName { get; set; }
    }
}
