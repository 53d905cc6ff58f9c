namespace EntityServices.DTO
{
    // Search criteria shared by every search: a company code of 0 searches every company.
    public abstract class BaseSearchDTO
    {
        protected BaseSearchDTO()
        {
        }

        protected BaseSearchDTO(long companyCode)
        {
            CompanyCode = companyCode;
        }

        public long CompanyCode { get; set; }
    }
}
