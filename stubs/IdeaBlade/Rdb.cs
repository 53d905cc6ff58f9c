// Stand-in for IdeaBlade DevForce persistence (not the vendor's code): hands on to PostgreSQL through Npgsql.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using Npgsql;

namespace IdeaBlade.Persistence.Rdb
{
    public interface IRdbQuery
    {
        Type EntityType { get; }
        void AddClause(EntityColumn column, EntityQueryOp op, object value);
        void AddOrderBy(EntityColumn column, bool descending = false);
    }

    public class RdbQuery : IRdbQuery
    {
        private readonly List<(EntityColumn Column, EntityQueryOp Op, object Value)> _clauses =
            new List<(EntityColumn, EntityQueryOp, object)>();
        private readonly List<(EntityColumn Column, bool Descending)> _orders = new List<(EntityColumn, bool)>();

        public RdbQuery(Type entityType)
        {
            EntityType = entityType;
        }

        public Type EntityType { get; }

        public void AddClause(EntityColumn column, EntityQueryOp op, object value)
        {
            _clauses.Add((column, op, value));
        }

        public void AddOrderBy(EntityColumn column, bool descending = false)
        {
            _orders.Add((column, descending));
        }

        internal string WhereSql(EntityMap map, NpgsqlCommand command)
        {
            var parts = _clauses.Select(c => ClauseSql(map, c.Column, c.Op, c.Value, command)).ToList();
            return parts.Count == 0 ? "" : " WHERE " + string.Join(" AND ", parts);
        }

        internal string OrderSql(EntityMap map, bool thenByKey)
        {
            var parts = _orders.Select(o => EntityMap.Quote(map.Column(o.Column.ColumnName).Name) + (o.Descending ? " DESC" : "")).ToList();
            if (thenByKey)
            {
                parts.Add(EntityMap.Quote(map.Key.Name));
            }
            return parts.Count == 0 ? "" : " ORDER BY " + string.Join(", ", parts);
        }

        internal bool Matches(EntityMap map, Entity entity)
        {
            return _clauses.All(c => Match(map, c.Column, c.Op, c.Value, entity));
        }

        private static string ClauseSql(EntityMap map, EntityColumn column, EntityQueryOp op, object value, NpgsqlCommand command)
        {
            var property = map.Column(column.ColumnName);
            var name = EntityMap.Quote(property.Name);
            switch (op)
            {
                case EntityQueryOp.StartsWith:
                    return name + " LIKE " + EntityMap.AddParam(command, EscapeLike(Text(value)) + "%", typeof(string));
                case EntityQueryOp.Contains:
                    return name + " LIKE " + EntityMap.AddParam(command, "%" + EscapeLike(Text(value)) + "%", typeof(string));
                case EntityQueryOp.IsNull:
                    return name + " IS NULL";
                case EntityQueryOp.IsNotNull:
                    return name + " IS NOT NULL";
            }
            var operand = EntityMap.ToType(value, property.PropertyType);
            if (operand == null && (op == EntityQueryOp.EQ || op == EntityQueryOp.NE))
            {
                return name + (op == EntityQueryOp.EQ ? " IS NULL" : " IS NOT NULL");
            }
            return name + Sign(op) + EntityMap.AddParam(command, operand, property.PropertyType);
        }

        private static bool Match(EntityMap map, EntityColumn column, EntityQueryOp op, object value, Entity entity)
        {
            var property = map.Column(column.ColumnName);
            var actual = property.GetValue(entity);
            var operand = op == EntityQueryOp.IsNull || op == EntityQueryOp.IsNotNull ? null : EntityMap.ToType(value, property.PropertyType);
            if (op == EntityQueryOp.IsNull || (op == EntityQueryOp.EQ && operand == null))
            {
                return actual == null;
            }
            if (op == EntityQueryOp.IsNotNull || (op == EntityQueryOp.NE && operand == null))
            {
                return actual != null;
            }
            if (actual == null)
            {
                return false;
            }
            switch (op)
            {
                case EntityQueryOp.StartsWith:
                    return actual.ToString().StartsWith(Text(value), StringComparison.Ordinal);
                case EntityQueryOp.Contains:
                    return actual.ToString().IndexOf(Text(value), StringComparison.Ordinal) >= 0;
                case EntityQueryOp.EQ:
                    return Equals(actual, operand);
                case EntityQueryOp.NE:
                    return !Equals(actual, operand);
            }
            var order = Comparer.Default.Compare(actual, operand);
            return op == EntityQueryOp.GT ? order > 0 : op == EntityQueryOp.GE ? order >= 0 : op == EntityQueryOp.LT ? order < 0 : order <= 0;
        }

        private static string Sign(EntityQueryOp op)
        {
            switch (op)
            {
                case EntityQueryOp.EQ: return " = ";
                case EntityQueryOp.NE: return " <> ";
                case EntityQueryOp.GT: return " > ";
                case EntityQueryOp.GE: return " >= ";
                case EntityQueryOp.LT: return " < ";
                default: return " <= ";
            }
        }

        private static string Text(object value)
        {
            return Convert.ToString(value, CultureInfo.InvariantCulture) ?? "";
        }

        private static string EscapeLike(string text)
        {
            return text.Replace("\\", "\\\\").Replace("%", "\\%").Replace("_", "\\_");
        }
    }

    public class PagedRdbQuery : IRdbQuery
    {
        public PagedRdbQuery(RdbQuery query)
        {
            Query = query;
        }

        internal RdbQuery Query { get; }

        public Type EntityType => Query.EntityType;
        public int PageSize { get; set; } = 1000;
        public bool PagesShouldOverlap { get; set; }

        public void AddClause(EntityColumn column, EntityQueryOp op, object value)
        {
            Query.AddClause(column, op, value);
        }

        public void AddOrderBy(EntityColumn column, bool descending = false)
        {
            Query.AddOrderBy(column, descending);
        }
    }

    public class PassthruRdbQuery
    {
        public PassthruRdbQuery(Type entityType, string sql)
        {
            EntityType = entityType;
            Sql = sql;
        }

        public Type EntityType { get; }
        public string Sql { get; }
    }
}
