/*
 * Fetches item master rows in key order, scoped to the DTO's company when its code is non-zero; a
 * null DTO returns every row.
 */
using EntityServices.DTO;
using IdeaBlade.Persistence;
using RT2_5.Models;
using RT2_5.Models.Interfaces;

namespace EntityServices.Services
{
    public class QB_ItemMasterService : BaseEntityService<QB_ItemMaster>
    {
        public EntityList<QB_ItemMaster> SearchBy(PersistenceManager pm, QB_ItemMasterSearchDTO dto, ILoggingService logger,
            QueryStrategy qs, string loggingLevel)
        {
            return ToEntityList(pm, logger, NewQuery(dto), qs, loggingLevel);
        }
    }
}
