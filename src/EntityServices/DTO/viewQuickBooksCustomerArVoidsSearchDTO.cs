/*
 * Voided customer AR search criteria: an inclusive EndDate window whose null bounds are left open,
 * plus the company code.
 */
using System;

namespace EntityServices.DTO
{
    public class viewQuickBooksCustomerArVoidsSearchDTO : BaseSearchDTO
    {
        public viewQuickBooksCustomerArVoidsSearchDTO(long companyCode) : base(companyCode)
        {
        }

        public DateTime? DateRangeStart { get; set; }

        public DateTime? DateRangeEnd { get; set; }
    }
}
