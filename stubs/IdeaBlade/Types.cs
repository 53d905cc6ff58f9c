// Stand-in for IdeaBlade DevForce persistence (not the vendor's code): hands on to PostgreSQL through Npgsql.
using System;
using System.Collections.Generic;
using System.Linq;
using Npgsql;

namespace IdeaBlade.Persistence
{
    public enum QueryStrategy { Normal, DataSourceOnly, DataSourceThenCache, CacheOnly }

    public enum EntityQueryOp { EQ, NE, GT, GE, LT, LE, StartsWith, Contains, IsNull, IsNotNull }

    public enum DataSourceKeyStatus { Normal, Unavailable }

    public enum EntityState { Unchanged, Added, Modified, Deleted, Detached }

    public class EntityColumn
    {
        public EntityColumn(Type entityType, string columnName)
        {
            EntityType = entityType;
            ColumnName = columnName;
        }

        public Type EntityType { get; }
        public string ColumnName { get; }
    }

    public class PrimaryKey
    {
        private readonly Type _entityType;
        private readonly object _value;

        internal PrimaryKey(Type entityType, object value)
        {
            _entityType = entityType;
            _value = value;
        }

        public override bool Equals(object obj)
        {
            return obj is PrimaryKey other && other._entityType == _entityType && Equals(other._value, _value);
        }

        public override int GetHashCode()
        {
            return _entityType.GetHashCode() * 31 + (_value?.GetHashCode() ?? 0);
        }

        public override string ToString()
        {
            return $"{_entityType.Name}: {_value}";
        }
    }

    public class SaveResult
    {
        internal SaveResult(bool ok, object saveOperation, Exception exception, IList<Entity> savedEntities)
        {
            Ok = ok;
            SaveOperation = saveOperation;
            Exception = exception;
            SavedEntities = savedEntities;
        }

        public bool Ok { get; }
        public object SaveOperation { get; }
        public Exception Exception { get; }
        public IList<Entity> SavedEntities { get; }
    }

    public class SaveOptions
    {
        public List<Type> PersistenceOrder { get; set; } = new List<Type>();

        public List<Type> GetDefaultPersistenceOrder(PersistenceManager pm)
        {
            return new List<Type>(pm.SeenTypes);
        }
    }

    public class QueryCache
    {
        private readonly HashSet<string> _queries = new HashSet<string>();

        internal void Add(NpgsqlCommand command)
        {
            var values = command.Parameters.Cast<NpgsqlParameter>().Select(p => p.Value);
            _queries.Add(command.CommandText + " | " + string.Join(", ", values));
        }

        public void Clear()
        {
            _queries.Clear();
        }
    }

    public class PersistenceServerException : Exception
    {
        public PersistenceServerException(string message, Exception innerException)
            : base(message, innerException)
        {
        }
    }

    public class PersistenceManagerSaveException : Exception
    {
        public PersistenceManagerSaveException(string message, SaveResult saveResult, Exception innerException)
            : base(message, innerException)
        {
            SaveResult = saveResult;
        }

        public SaveResult SaveResult { get; }
    }
}
