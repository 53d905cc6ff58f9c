/*
 * Reads QB_CustomerMaster rows in two ways. A caller-built paged query is fetched as given, with
 * no key ordering added. A single row can also be fetched by key, which falls back to the
 * persistence manager's null entity when no row matches.
 */
using System.Linq;
using IdeaBlade.Persistence;
using IdeaBlade.Persistence.Rdb;
using RT2_5.Models;
using RT2_5.Models.Interfaces;

namespace EntityServices.Services
{
    public class QB_CustomerMasterService : BaseEntityService<QB_CustomerMaster>
    {
        // Reads every page of the query.
        public EntityList<QB_CustomerMaster> ToEntityListPaged(PersistenceManager pm, ILoggingService logger,
            PagedRdbQuery query, QueryStrategy qs, string loggingLevel)
        {
            return Fetch(pm, logger, query, qs, loggingLevel);
        }

        public QB_CustomerMaster GetById(PersistenceManager pm, long id, ILoggingService logger, QueryStrategy qs,
            string loggingLevel)
        {
            var query = new RdbQuery(typeof(QB_CustomerMaster));
            query.AddClause(KeyColumn, EntityQueryOp.EQ, id);
            // Callers test for the null entity rather than null: an id with no row yields that
            // placeholder.
            return Fetch(pm, logger, query, qs, loggingLevel).FirstOrDefault() ??
                   pm.GetNullEntity<QB_CustomerMaster>();
        }
    }
}
