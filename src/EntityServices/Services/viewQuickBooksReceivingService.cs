/*
 * Fetches receivings for a company whose ReceiveDateTime and InvoiceNumModifyDate are each at or
 * after their optional start. There are no upper bounds on either date.
 */
using EntityServices.DTO;
using IdeaBlade.Persistence;
using RT2_5.Models;
using RT2_5.Models.Interfaces;

namespace EntityServices.Services
{
    public class viewQuickBooksReceivingService : BaseEntityService<viewQuickBooksReceiving>
    {
        // Receivings in time order (ReceiveDateTime, then key).
        public EntityList<viewQuickBooksReceiving> SearchBy(PersistenceManager pm,
            viewQuickBooksReceivingSearchDTO dto, ILoggingService logger, QueryStrategy qs, string loggingLevel)
        {
            const string dateColumn = nameof(viewQuickBooksReceiving.ReceiveDateTime);
            var query = NewQuery(dto);
            AddClause(query, dateColumn, EntityQueryOp.GE, dto.DateRangeStart);
            AddClause(query, nameof(viewQuickBooksReceiving.InvoiceNumModifyDate), EntityQueryOp.GE,
                dto.InvoiceNumModifyDate_Start);
            // Sorts by ReceiveDateTime before ToEntityList appends the key, so equal receive times
            // fall back to key order.
            query.AddOrderBy(Column(dateColumn));
            return ToEntityList(pm, logger, query, qs, loggingLevel);
        }
    }
}
