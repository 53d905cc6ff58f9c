/*
 * Customer AR search criteria: an inclusive EndDate range whose null bounds are left open, plus
 * the company code.
 */
using System;

namespace EntityServices.DTO
{
    public class viewQuickBooksCustomerArSearchDTO : BaseSearchDTO
    {
        public viewQuickBooksCustomerArSearchDTO(long companyCode) : base(companyCode)
        {
        }

        public DateTime? DateRangeStart { get; set; }

        public DateTime? DateRangeEnd { get; set; }
    }
}
