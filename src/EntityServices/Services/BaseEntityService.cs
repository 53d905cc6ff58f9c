/*
 * Gives each entity service its query plumbing. NewQuery starts a query for T, scoped to a company
 * when a code is given, and AddClause and AddDateRange add filters only for criteria that are set.
 * ToEntityList then orders by the key and fetches through Fetch, which logs the row count.
 * Subclasses build a query, add clauses, then call ToEntityList.
 */
using System;
using System.ComponentModel.DataAnnotations;
using System.Linq;
using EntityServices.DTO;
using IdeaBlade.Persistence;
using IdeaBlade.Persistence.Rdb;
using RT2_5.Models.Interfaces;

namespace EntityServices.Services
{
    // Shared part of the data services: runs queries for one entity type.
    public abstract class BaseEntityService<T> : IDisposable where T : Entity
    {
        /// <summary>
        /// Resolved once per T from the first property marked [Key], inherited attributes included;
        /// a T with no such property throws at type initialization, so every use of that service
        /// fails.
        /// </summary>
        protected static readonly EntityColumn KeyColumn = new EntityColumn(typeof(T),
            typeof(T).GetProperties().First(p => p.IsDefined(typeof(KeyAttribute), true)).Name);

        // Runs the query; rows come back in key order.
        public EntityList<T> ToEntityList(PersistenceManager pm, ILoggingService logger, IRdbQuery query,
            QueryStrategy qs, string loggingLevel)
        {
            // Appended after any order the caller already set, so the key only breaks ties.
            query.AddOrderBy(KeyColumn);
            return Fetch(pm, logger, query, qs, loggingLevel);
        }

        protected EntityList<T> Fetch(PersistenceManager pm, ILoggingService logger, IRdbQuery query,
            QueryStrategy qs, string loggingLevel)
        {
            var result = pm.GetEntities<T>(query, qs);
            logger?.LogTrace($"{GetType().Name}: {result.Count} {typeof(T).Name} rows ({qs})", loggingLevel);
            return result;
        }

        // A query for the DTO's company (company code 0: every company).
        protected static RdbQuery NewQuery(BaseSearchDTO dto)
        {
            var query = new RdbQuery(typeof(T));
            // A null DTO also gives a query with no company scope.
            if (dto != null && dto.CompanyCode != 0)
            {
                query.AddClause(Column("CompanyCode"), EntityQueryOp.EQ, dto.CompanyCode);
            }

            return query;
        }

        protected static EntityColumn Column(string columnName)
        {
            return new EntityColumn(typeof(T), columnName);
        }

        // Adds the clause only when the criterion is set.
        protected static void AddClause(RdbQuery query, string columnName, EntityQueryOp op, object value)
        {
            // Skips null criteria. For example, a null end date adds no LE clause, which leaves
            // that side of the range open.
            if (value != null)
            {
                query.AddClause(Column(columnName), op, value);
            }
        }

        protected static void AddDateRange(RdbQuery query, string columnName, DateTime? start, DateTime? end)
        {
            AddClause(query, columnName, EntityQueryOp.GE, start);
            AddClause(query, columnName, EntityQueryOp.LE, end);
        }

        public void Dispose()
        {
        }
    }
}
