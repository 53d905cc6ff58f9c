/*
 * Gives the AR view services one query: company scope from the DTO, inclusive EndDate bounds and
 * EndDate ordering. Callers pass the bounds, so each DTO type can keep its own date properties.
 */
using System;
using EntityServices.DTO;
using IdeaBlade.Persistence;
using RT2_5.Models;
using RT2_5.Models.Interfaces;

namespace EntityServices.Services
{
    // Shared search of the three AR views.
    public abstract class viewQuickBooksCustomerArServiceBase<T> : BaseEntityService<T> where T : viewQuickBooksCustomerArBase
    {
        // AR records in time order (EndDate, then key).
        protected EntityList<T> SearchByEndDate(PersistenceManager pm, BaseSearchDTO dto, DateTime? start, DateTime? end,
            ILoggingService logger, QueryStrategy qs, string loggingLevel)
        {
            const string dateColumn = nameof(viewQuickBooksCustomerArBase.EndDate);
            var query = NewQuery(dto);
            AddDateRange(query, dateColumn, start, end);
            // Must come before ToEntityList, whose key ordering then only breaks ties between
            // equal EndDates.
            query.AddOrderBy(Column(dateColumn));
            return ToEntityList(pm, logger, query, qs, loggingLevel);
        }
    }
}
