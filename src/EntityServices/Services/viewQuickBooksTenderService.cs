/*
 * Fetches tenders for a company within an inclusive TenderTimeStamp range, ordered by timestamp
 * then key; dto must not be null.
 */
using EntityServices.DTO;
using IdeaBlade.Persistence;
using RT2_5.Models;
using RT2_5.Models.Interfaces;

namespace EntityServices.Services
{
    public class viewQuickBooksTenderService : BaseEntityService<viewQuickBooksTender>
    {
        public EntityList<viewQuickBooksTender> SearchBy(PersistenceManager pm, viewQuickBooksTenderSearchDTO dto,
            ILoggingService logger, QueryStrategy qs, string loggingLevel)
        {
            const string dateColumn = nameof(viewQuickBooksTender.TenderTimeStamp);
            var query = NewQuery(dto);
            // Inclusive on both ends: a tender stamped exactly at DateRangeEnd is included.
            AddDateRange(query, dateColumn, dto.DateRangeStart, dto.DateRangeEnd);
            query.AddOrderBy(Column(dateColumn));
            return ToEntityList(pm, logger, query, qs, loggingLevel);
        }
    }
}
