// Stand-in for IdeaBlade DevForce persistence (not the vendor's code): hands on to PostgreSQL through Npgsql.
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;
using System.Globalization;
using System.Linq;
using System.Reflection;
using Npgsql;
using NpgsqlTypes;

namespace IdeaBlade.Persistence
{
    // The table of one entity class: its columns (cached per type) and the SQL written from them.
    internal sealed class EntityMap
    {
        private static readonly ConcurrentDictionary<Type, EntityMap> Maps = new ConcurrentDictionary<Type, EntityMap>();

        private static readonly Dictionary<Type, NpgsqlDbType> DbTypes = new Dictionary<Type, NpgsqlDbType>
        {
            { typeof(long), NpgsqlDbType.Bigint },
            { typeof(int), NpgsqlDbType.Integer },
            { typeof(decimal), NpgsqlDbType.Numeric },
            { typeof(DateTime), NpgsqlDbType.Timestamp },
            { typeof(bool), NpgsqlDbType.Boolean },
            { typeof(string), NpgsqlDbType.Text },
        };

        private EntityMap(Type type)
        {
            Type = type;
            Table = Quote(type.Name);
            Columns = type.GetProperties(BindingFlags.Public | BindingFlags.Instance).Where(IsColumn).ToArray();
            KeyIndex = Array.FindIndex(Columns, p => Attribute.IsDefined(p, typeof(KeyAttribute)));
            var generated = KeyIndex < 0 ? null
                : (DatabaseGeneratedAttribute)Attribute.GetCustomAttribute(Columns[KeyIndex], typeof(DatabaseGeneratedAttribute));
            Identity = generated?.DatabaseGeneratedOption == DatabaseGeneratedOption.Identity;
        }

        public Type Type { get; }
        public string Table { get; }
        public PropertyInfo[] Columns { get; }
        public int KeyIndex { get; }
        public bool Identity { get; }

        public PropertyInfo Key => KeyIndex >= 0 ? Columns[KeyIndex]
            : throw new InvalidOperationException($"{Type.Name} has no [Key] property");

        public string SelectList => string.Join(", ", Columns.Select(p => Quote(p.Name)));

        public static EntityMap Of(Type type)
        {
            return Maps.GetOrAdd(type, t => new EntityMap(t));
        }

        public static string Quote(string name)
        {
            return "\"" + name.ToLowerInvariant() + "\"";
        }

        private static bool IsColumn(PropertyInfo p)
        {
            return p.GetGetMethod() != null && p.GetSetMethod() != null && p.GetIndexParameters().Length == 0
                && p.DeclaringType != typeof(Entity) && !Attribute.IsDefined(p, typeof(NotMappedAttribute));
        }

        public PropertyInfo Column(string name)
        {
            return Columns.FirstOrDefault(p => string.Equals(p.Name, name, StringComparison.OrdinalIgnoreCase))
                ?? throw new ArgumentException($"{Type.Name} has no column {name}");
        }

        public object KeyValue(Entity e)
        {
            return KeyIndex < 0 ? null : Columns[KeyIndex].GetValue(e);
        }

        public object KeyOf(object[] values)
        {
            return values[Array.IndexOf(Columns, Key)];
        }

        public object[] Read(Entity e)
        {
            return Columns.Select(p => p.GetValue(e)).ToArray();
        }

        public void Write(Entity e, object[] values)
        {
            for (var i = 0; i < Columns.Length; i++)
            {
                Columns[i].SetValue(e, values[i]);
            }
        }

        public bool Differs(Entity e)
        {
            return !Read(e).SequenceEqual(e.Snapshot);
        }

        public object[] Load(NpgsqlDataReader reader)
        {
            var values = new object[Columns.Length];
            for (var i = 0; i < values.Length; i++)
            {
                var type = Columns[i].PropertyType;
                values[i] = ToType(reader.GetValue(i), type) ?? (type.IsValueType ? Activator.CreateInstance(type) : null);
            }
            return values;
        }

        // Converts a database or clause value to a property type (null and DBNull give null).
        public static object ToType(object value, Type type)
        {
            var target = Nullable.GetUnderlyingType(type) ?? type;
            if (value == null || value is DBNull)
            {
                return null;
            }
            if (target.IsInstanceOfType(value))
            {
                return value;
            }
            return target.IsEnum ? Enum.ToObject(target, value) : Convert.ChangeType(value, target, CultureInfo.InvariantCulture);
        }

        public static string AddParam(NpgsqlCommand command, object value, Type type)
        {
            var name = "p" + command.Parameters.Count;
            var parameter = new NpgsqlParameter(name, value ?? DBNull.Value);
            if (DbTypes.TryGetValue(Nullable.GetUnderlyingType(type) ?? type, out var dbType))
            {
                parameter.NpgsqlDbType = dbType;
            }
            command.Parameters.Add(parameter);
            return "@" + name;
        }

        public string InsertSql(Entity e, NpgsqlCommand command)
        {
            var columns = Enumerable.Range(0, Columns.Length).Where(i => !(Identity && i == KeyIndex)).ToList();
            var names = columns.Select(i => Quote(Columns[i].Name)).ToList();
            var values = columns.Select(i => AddParam(command, Columns[i].GetValue(e), Columns[i].PropertyType)).ToList();
            var sql = $"INSERT INTO {Table} ({string.Join(", ", names)}) VALUES ({string.Join(", ", values)})";
            return Identity ? sql + " RETURNING " + Quote(Key.Name) : sql;
        }

        public string UpdateSql(Entity e, NpgsqlCommand command)
        {
            var now = Read(e);
            var sets = Enumerable.Range(0, Columns.Length).Where(i => !Equals(now[i], e.Snapshot[i]))
                .Select(i => Quote(Columns[i].Name) + " = " + AddParam(command, now[i], Columns[i].PropertyType)).ToList();
            return $"UPDATE {Table} SET {string.Join(", ", sets)}" + WhereKey(e, command);
        }

        public string DeleteSql(Entity e, NpgsqlCommand command)
        {
            return $"DELETE FROM {Table}" + WhereKey(e, command);
        }

        private string WhereKey(Entity e, NpgsqlCommand command)
        {
            return $" WHERE {Quote(Key.Name)} = " + AddParam(command, e.Snapshot[KeyIndex], Key.PropertyType);
        }
    }
}
