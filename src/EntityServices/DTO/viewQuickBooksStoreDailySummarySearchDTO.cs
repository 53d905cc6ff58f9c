/*
 * Daily summary criteria: a half-open EndDate window that excludes its start and includes
 * DateRangeEnd; either bound may be null.
 */
using System;

namespace EntityServices.DTO
{
    public class viewQuickBooksStoreDailySummarySearchDTO : BaseSearchDTO
    {
        public viewQuickBooksStoreDailySummarySearchDTO(long companyCode) : base(companyCode)
        {
        }

        // EndDate strictly after this moment.
        public DateTime? DateRangeStart_GT { get; set; }

        public DateTime? DateRangeEnd { get; set; }
    }
}
