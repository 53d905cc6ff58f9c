/*
 * Fetches vendor master rows in key order for a company, narrowed to an exact DisplayName when one
 * is set.
 */
using EntityServices.DTO;
using IdeaBlade.Persistence;
using RT2_5.Models;
using RT2_5.Models.Interfaces;

namespace EntityServices.Services
{
    public class QB_VendorMasterService : BaseEntityService<QB_VendorMaster>
    {
        public EntityList<QB_VendorMaster> SearchBy(PersistenceManager pm, QB_VendorMasterSearchDTO dto,
            ILoggingService logger, QueryStrategy qs, string loggingLevel)
        {
            var query = NewQuery(dto);
            // dto must be non-null. An empty DisplayName is not null, so it still filters and
            // matches only blank names.
            AddClause(query, nameof(QB_VendorMaster.DisplayName), EntityQueryOp.EQ, dto.DisplayName);
            return ToEntityList(pm, logger, query, qs, loggingLevel);
        }
    }
}
