using EntityServices.DTO;
using IdeaBlade.Persistence;
using RT2_5.Models;
using RT2_5.Models.Interfaces;

namespace EntityServices.Services
{
    public class viewQuickBooksCustomerArService : BaseEntityService<viewQuickBooksCustomerAr>
    {
        // AR records in time order (EndDate, then key).
        public EntityList<viewQuickBooksCustomerAr> SearchBy(PersistenceManager pm, viewQuickBooksCustomerArSearchDTO dto,
            ILoggingService logger, QueryStrategy qs, string loggingLevel)
        {
            const string dateColumn = nameof(viewQuickBooksCustomerAr.EndDate);
            var query = NewQuery(dto);
            AddDateRange(query, dateColumn, dto.DateRangeStart, dto.DateRangeEnd);
            query.AddOrderBy(Column(dateColumn));
            return ToEntityList(pm, logger, query, qs, loggingLevel);
        }
    }
}
