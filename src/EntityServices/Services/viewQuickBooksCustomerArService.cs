/*
 * Searches the customer AR view by company and an inclusive EndDate range through the shared AR
 * base, returning rows by EndDate then key; dto must not be null.
 */
using EntityServices.DTO;
using IdeaBlade.Persistence;
using RT2_5.Models;
using RT2_5.Models.Interfaces;

namespace EntityServices.Services
{
    public class viewQuickBooksCustomerArService : viewQuickBooksCustomerArServiceBase<viewQuickBooksCustomerAr>
    {
        public EntityList<viewQuickBooksCustomerAr> SearchBy(PersistenceManager pm, viewQuickBooksCustomerArSearchDTO dto,
            ILoggingService logger, QueryStrategy qs, string loggingLevel)
        {
            return SearchByEndDate(pm, dto, dto.DateRangeStart, dto.DateRangeEnd, logger, qs, loggingLevel);
        }
    }
}
