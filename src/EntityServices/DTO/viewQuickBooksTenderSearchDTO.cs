/*
 * Tender search criteria: an inclusive TenderTimeStamp range whose null bounds are left open, plus
 * the company code.
 */
using System;

namespace EntityServices.DTO
{
    public class viewQuickBooksTenderSearchDTO : BaseSearchDTO
    {
        public viewQuickBooksTenderSearchDTO(long companyCode) : base(companyCode)
        {
        }

        public DateTime? DateRangeStart { get; set; }

        public DateTime? DateRangeEnd { get; set; }
    }
}
