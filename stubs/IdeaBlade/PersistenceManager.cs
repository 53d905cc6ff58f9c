// Stand-in for IdeaBlade DevForce persistence (not the vendor's code): hands on to PostgreSQL through Npgsql.
using System;
using System.Collections.Generic;
using System.Configuration;
using System.Data;
using System.Linq;
using IdeaBlade.Persistence.Rdb;
using Npgsql;

namespace IdeaBlade.Persistence
{
    public class PersistenceManager
    {
        private readonly string _connectionString;
        private readonly Dictionary<Type, Dictionary<PrimaryKey, Entity>> _cache = new Dictionary<Type, Dictionary<PrimaryKey, Entity>>();
        private readonly Stack<List<Mark>> _checkpoints = new Stack<List<Mark>>();
        private long _lastTempId;

        public PersistenceManager()
            : this(ConfigurationManager.ConnectionStrings["default"]?.ConnectionString)
        {
        }

        public PersistenceManager(string connectionString)
        {
            _connectionString = connectionString;
        }

        public bool IsConnected { get; private set; }
        public SaveOptions DefaultSaveOptions { get; } = new SaveOptions();
        public QueryCache QueryCache { get; } = new QueryCache();
        public bool IsCheckpointing => _checkpoints.Count > 0;
        internal List<Type> SeenTypes { get; } = new List<Type>();

        public void Connect()
        {
            using (Open())
            {
            }
        }

        /// <summary>
        /// This stub ignores the key argument and only tries to open the one configured connection,
        /// whereas DevForce checks the data source that the key names.
        /// </summary>
        public DataSourceKeyStatus CheckDataSourceKey(string key)
        {
            try
            {
                Connect();
                return DataSourceKeyStatus.Normal;
            }
            catch (PersistenceServerException)
            {
                return DataSourceKeyStatus.Unavailable;
            }
        }

        public EntityList<T> GetEntities<T>(QueryStrategy qs) where T : Entity
        {
            return new EntityList<T>(Query(typeof(T), null, qs).Cast<T>());
        }

        public EntityList<T> GetEntities<T>(IRdbQuery query) where T : Entity
        {
            return GetEntities<T>(query, QueryStrategy.Normal);
        }

        public EntityList<T> GetEntities<T>(IRdbQuery query, QueryStrategy qs) where T : Entity
        {
            return new EntityList<T>(Query(query.EntityType, query, qs).Cast<T>());
        }

        public EntityList<Entity> GetEntities(Type type, QueryStrategy qs)
        {
            return new EntityList<Entity>(Query(type, null, qs));
        }

        public EntityList<T> GetEntities<T>(PassthruRdbQuery query) where T : Entity
        {
            var result = new EntityList<T>();
            using (var connection = Open())
            using (var command = new NpgsqlCommand(query.Sql, connection))
            using (var reader = command.ExecuteReader())
            {
                while (reader.Read())
                {
                    var values = new object[reader.FieldCount];
                    reader.GetValues(values);
                    var row = typeof(DynamicEntity).IsAssignableFrom(query.EntityType)
                        ? (DynamicEntity)Activator.CreateInstance(query.EntityType, true)
                        : new DynamicEntity();
                    row.ItemArray = values.Select(v => v is DBNull ? null : v).ToArray();
                    result.Add((T)(Entity)row);
                }
            }
            return result;
        }

        public T GetNullEntity<T>() where T : Entity
        {
            var entity = (T)Activator.CreateInstance(typeof(T), true);
            entity.IsNull = true;
            entity.Pm = this;
            entity.Snapshot = EntityMap.Of(typeof(T)).Read(entity);
            return entity;
        }

        public void AddEntity(Entity entity)
        {
            if (entity.IsNull || entity.Pm == this)
            {
                return;
            }
            if (entity.Pm != null)
            {
                throw new InvalidOperationException($"{entity.PrimaryKey} belongs to another PersistenceManager");
            }
            var map = EntityMap.Of(entity.GetType());
            if (map.Identity && Equals(map.KeyValue(entity), EntityMap.ToType(0, map.Key.PropertyType)))
            {
                map.Key.SetValue(entity, EntityMap.ToType(--_lastTempId, map.Key.PropertyType));
            }
            entity.Pm = this;
            entity.IsAdded = true;
            entity.Snapshot = map.Read(entity);
            Bucket(map.Type)[entity.PrimaryKey] = entity;
        }

        public void RemoveEntities(IEnumerable<Entity> entities)
        {
            foreach (var entity in entities.Where(e => e != null && e.Pm == this).ToList())
            {
                Forget(entity);
            }
        }

        public void RejectChanges()
        {
            foreach (var entity in AllCached())
            {
                if (entity.IsAdded)
                {
                    Forget(entity);
                }
                else if (entity.RowState != DataRowState.Unchanged)
                {
                    EntityMap.Of(entity.GetType()).Write(entity, entity.Snapshot);
                    entity.IsDeleted = false;
                }
            }
        }

        public SaveResult SaveChanges()
        {
            return SaveChanges(AllCached());
        }

        public SaveResult SaveChanges(IEnumerable<Entity> entities)
        {
            var list = InSaveOrder(entities.Where(e => e != null && e.Pm == this && !e.IsNull
                && e.RowState != DataRowState.Unchanged).Distinct());
            if (list.Count == 0)
            {
                return new SaveResult(true, "NoOperation", null, list);
            }
            var newKeys = new Dictionary<Entity, object>();
            try
            {
                using (var connection = Open())
                using (var transaction = connection.BeginTransaction())
                {
                    foreach (var entity in list)
                    {
                        Save(transaction, entity, newKeys);
                    }
                    transaction.Commit();
                }
            }
            catch (Exception ex)
            {
                var failed = new SaveResult(false, "Failed", ex, new List<Entity>());
                throw new PersistenceManagerSaveException("Save failed: " + ex.Message, failed, ex);
            }
            foreach (var entity in list)
            {
                Accept(entity, newKeys);
            }
            return new SaveResult(true, "Normal", null, list);
        }

        public void BeginCheckpoint()
        {
            _checkpoints.Push(AllCached().Select(e => new Mark(e)).ToList());
        }

        public void RollbackCheckpoint()
        {
            var marks = _checkpoints.Pop();
            foreach (var entity in AllCached())
            {
                Forget(entity);
            }
            foreach (var mark in marks)
            {
                mark.Restore(this);
            }
        }

        internal void Forget(Entity entity)
        {
            var key = entity.PrimaryKey;
            if (_cache.TryGetValue(entity.GetType(), out var bucket) && bucket.TryGetValue(key, out var cached) && cached == entity)
            {
                bucket.Remove(key);
            }
            entity.Pm = null;
            entity.IsAdded = false;
            entity.IsDeleted = false;
            entity.Snapshot = null;
        }

        private Dictionary<PrimaryKey, Entity> Bucket(Type type)
        {
            if (!_cache.TryGetValue(type, out var bucket))
            {
                _cache[type] = bucket = new Dictionary<PrimaryKey, Entity>();
                SeenTypes.Add(type);
            }
            return bucket;
        }

        private List<Entity> AllCached()
        {
            return _cache.Values.SelectMany(b => b.Values).ToList();
        }

        private NpgsqlConnection Open()
        {
            NpgsqlConnection connection = null;
            try
            {
                connection = new NpgsqlConnection(_connectionString);
                connection.Open();
                IsConnected = true;
                return connection;
            }
            catch (Exception ex)
            {
                connection?.Dispose();
                IsConnected = false;
                throw new PersistenceServerException("The data source could not be reached: " + ex.Message, ex);
            }
        }

        private List<Entity> Query(Type type, IRdbQuery query, QueryStrategy qs)
        {
            var map = EntityMap.Of(type);
            var rdb = query as RdbQuery ?? (query as PagedRdbQuery)?.Query;
            if (qs == QueryStrategy.CacheOnly)
            {
                return Cached(map, rdb, e => !e.IsDeleted);
            }
            var found = query is PagedRdbQuery paged ? FetchPages(map, paged) : Fetch(map, rdb, 0, 0);
            var result = found.Where(e => !e.IsDeleted).ToList();
            if (qs != QueryStrategy.DataSourceOnly)
            {
                result.AddRange(Cached(map, rdb, e => e.IsAdded));
            }
            return result;
        }

        private List<Entity> Cached(EntityMap map, RdbQuery rdb, Func<Entity, bool> inState)
        {
            return Bucket(map.Type).Values.Where(e => inState(e) && (rdb == null || rdb.Matches(map, e))).ToList();
        }

        private List<Entity> FetchPages(EntityMap map, PagedRdbQuery paged)
        {
            var size = Math.Max(1, paged.PageSize);
            var step = paged.PagesShouldOverlap && size > 1 ? size - 1 : size;
            var all = new List<Entity>();
            for (var offset = 0; ; offset += step)
            {
                var page = Fetch(map, paged.Query, size, offset);
                all.AddRange(page);
                if (page.Count < size)
                {
                    return all.Distinct().ToList();
                }
            }
        }

        private List<Entity> Fetch(EntityMap map, RdbQuery rdb, int limit, int offset)
        {
            var rows = new List<object[]>();
            using (var connection = Open())
            using (var command = new NpgsqlCommand { Connection = connection })
            {
                var sql = $"SELECT {map.SelectList} FROM {map.Table}";
                if (rdb != null)
                {
                    sql += rdb.WhereSql(map, command) + rdb.OrderSql(map, limit > 0);
                }
                command.CommandText = limit > 0 ? sql + $" LIMIT {limit} OFFSET {offset}" : sql;
                QueryCache.Add(command);
                using (var reader = command.ExecuteReader())
                {
                    while (reader.Read())
                    {
                        rows.Add(map.Load(reader));
                    }
                }
            }
            return rows.Select(values => Merge(map, values)).ToList();
        }

        // One instance per key: a cached row keeps its instance, refreshed only while unchanged.
        private Entity Merge(EntityMap map, object[] values)
        {
            var bucket = Bucket(map.Type);
            var key = new PrimaryKey(map.Type, map.KeyOf(values));
            if (!bucket.TryGetValue(key, out var entity))
            {
                entity = (Entity)Activator.CreateInstance(map.Type, true);
                entity.Pm = this;
                bucket.Add(key, entity);
            }
            else if (entity.RowState != DataRowState.Unchanged)
            {
                return entity;
            }
            map.Write(entity, values);
            entity.Snapshot = map.Read(entity);
            return entity;
        }

        private List<Entity> InSaveOrder(IEnumerable<Entity> entities)
        {
            var order = DefaultSaveOptions.PersistenceOrder ?? new List<Type>();
            int Rank(Type t) => order.Contains(t) ? order.IndexOf(t) : order.Count + SeenTypes.IndexOf(t);
            return entities.OrderBy(e => Rank(e.GetType())).ToList();
        }

        private static void Save(NpgsqlTransaction transaction, Entity entity, Dictionary<Entity, object> newKeys)
        {
            var map = EntityMap.Of(entity.GetType());
            using (var command = new NpgsqlCommand(null, transaction.Connection, transaction))
            {
                var state = entity.RowState;
                command.CommandText = state == DataRowState.Added ? map.InsertSql(entity, command)
                    : state == DataRowState.Modified ? map.UpdateSql(entity, command)
                    : map.DeleteSql(entity, command);
                if (state == DataRowState.Added && map.Identity)
                {
                    newKeys[entity] = command.ExecuteScalar();
                }
                else if (command.ExecuteNonQuery() != 1)
                {
                    throw new DBConcurrencyException($"{entity.PrimaryKey} was not found in the database");
                }
            }
        }

        private void Accept(Entity entity, Dictionary<Entity, object> newKeys)
        {
            if (entity.IsDeleted)
            {
                Forget(entity);
                return;
            }
            var map = EntityMap.Of(entity.GetType());
            if (newKeys.TryGetValue(entity, out var id))
            {
                var bucket = Bucket(map.Type);
                bucket.Remove(entity.PrimaryKey);
                map.Key.SetValue(entity, EntityMap.ToType(id, map.Key.PropertyType));
                bucket[entity.PrimaryKey] = entity;
            }
            entity.IsAdded = false;
            entity.Snapshot = map.Read(entity);
        }

        // The state of one cached entity at BeginCheckpoint.
        private sealed class Mark
        {
            private readonly Entity _entity;
            private readonly object[] _values;
            private readonly object[] _snapshot;
            private readonly bool _added;
            private readonly bool _deleted;

            public Mark(Entity entity)
            {
                _entity = entity;
                _values = EntityMap.Of(entity.GetType()).Read(entity);
                _snapshot = entity.Snapshot;
                _added = entity.IsAdded;
                _deleted = entity.IsDeleted;
            }

            public void Restore(PersistenceManager pm)
            {
                EntityMap.Of(_entity.GetType()).Write(_entity, _values);
                _entity.Snapshot = _snapshot;
                _entity.IsAdded = _added;
                _entity.IsDeleted = _deleted;
                _entity.Pm = pm;
                pm.Bucket(_entity.GetType())[_entity.PrimaryKey] = _entity;
            }
        }
    }
}
