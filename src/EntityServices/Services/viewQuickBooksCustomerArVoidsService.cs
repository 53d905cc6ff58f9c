/*
 * Searches the voided customer AR view by company and an inclusive EndDate range through the
 * shared AR base; dto must not be null.
 */
using EntityServices.DTO;
using IdeaBlade.Persistence;
using RT2_5.Models;
using RT2_5.Models.Interfaces;

namespace EntityServices.Services
{
    public class viewQuickBooksCustomerArVoidsService : viewQuickBooksCustomerArServiceBase<viewQuickBooksCustomerArVoids>
    {
        public EntityList<viewQuickBooksCustomerArVoids> SearchBy(PersistenceManager pm, viewQuickBooksCustomerArVoidsSearchDTO dto,
            ILoggingService logger, QueryStrategy qs, string loggingLevel)
        {
            return SearchByEndDate(pm, dto, dto.DateRangeStart, dto.DateRangeEnd, logger, qs, loggingLevel);
        }
    }
}
