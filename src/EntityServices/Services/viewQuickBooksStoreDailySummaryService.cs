/*
 * Fetches daily summaries for a company with EndDate after DateRangeStart_GT and at or before
 * DateRangeEnd, ordered by EndDate then key.
 */
using EntityServices.DTO;
using IdeaBlade.Persistence;
using RT2_5.Models;
using RT2_5.Models.Interfaces;

namespace EntityServices.Services
{
    public class viewQuickBooksStoreDailySummaryService : BaseEntityService<viewQuickBooksStoreDailySummary>
    {
        public EntityList<viewQuickBooksStoreDailySummary> SearchBy(PersistenceManager pm,
            viewQuickBooksStoreDailySummarySearchDTO dto, ILoggingService logger, QueryStrategy qs,
            string loggingLevel)
        {
            const string dateColumn = nameof(viewQuickBooksStoreDailySummary.EndDate);
            var query = NewQuery(dto);
            // GT rather than GE: when the previous DateRangeEnd is passed as the next start, a
            // summary ending exactly at that moment is fetched only once.
            AddClause(query, dateColumn, EntityQueryOp.GT, dto.DateRangeStart_GT);
            AddClause(query, dateColumn, EntityQueryOp.LE, dto.DateRangeEnd);
            query.AddOrderBy(Column(dateColumn));
            return ToEntityList(pm, logger, query, qs, loggingLevel);
        }
    }
}
