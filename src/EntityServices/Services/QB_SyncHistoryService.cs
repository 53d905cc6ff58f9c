/*
 * Fetches sync history rows in key order for a company, narrowed to an exact Type and PkId
 * whenever those are set.
 */
using EntityServices.DTO;
using IdeaBlade.Persistence;
using RT2_5.Models;
using RT2_5.Models.Interfaces;

namespace EntityServices.Services
{
    public class QB_SyncHistoryService : BaseEntityService<QB_SyncHistory>
    {
        public EntityList<QB_SyncHistory> SearchBy(PersistenceManager pm, QB_SyncHistorySearchDTO dto,
            ILoggingService logger, QueryStrategy qs, string loggingLevel)
        {
            var query = NewQuery(dto);
            // dto must be non-null here, since its fields are read directly, unlike in NewQuery.
            AddClause(query, nameof(QB_SyncHistory.Type), EntityQueryOp.EQ, dto.Type);
            AddClause(query, nameof(QB_SyncHistory.PkId), EntityQueryOp.EQ, dto.PkId);
            return ToEntityList(pm, logger, query, qs, loggingLevel);
        }
    }
}
