using System;

namespace EntityServices.DTO
{
    public class viewQuickBooksReceivingSearchDTO : BaseSearchDTO
    {
        public viewQuickBooksReceivingSearchDTO(long companyCode) : base(companyCode)
        {
        }

        // ReceiveDateTime on or after.
        public DateTime? DateRangeStart { get; set; }

        // InvoiceNumModifyDate on or after.
        public DateTime? InvoiceNumModifyDate_Start { get; set; }
    }
}
