// Part of the LINQ to SQL replacement: reads a row class's [Table]/[Column] mapping by reflection and turns
// entities into stored rows (JSON objects keyed by column name) and back.
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Data.Linq.Mapping;
using System.Linq;
using System.Reflection;
using System.Text.Json;
using System.Text.Json.Nodes;

namespace System.Data.Linq
{
    internal sealed class EntityMapping
    {
        private const BindingFlags Members = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;
        private static readonly ConcurrentDictionary<Type, EntityMapping> Cache = new ConcurrentDictionary<Type, EntityMapping>();
        private static long _lastVersion = DateTime.UtcNow.Ticks;

        private EntityMapping(Type type)
        {
            Type = type;
            var table = type.GetCustomAttribute<TableAttribute>(true);
            TableName = table != null && !string.IsNullOrEmpty(table.Name) ? table.Name : type.Name;
            Columns = new List<ColumnMember>();
            for (var t = type; t != null && t != typeof(object); t = t.BaseType)
            {
                foreach (var member in t.GetFields(Members).Cast<MemberInfo>().Concat(t.GetProperties(Members)))
                {
                    var column = member.GetCustomAttribute<ColumnAttribute>();
                    if (column != null && Columns.All(c => c.Name != ColumnMember.NameOf(member, column)))
                    {
                        Columns.Add(new ColumnMember(member, column));
                    }
                }
            }
            Keys = Columns.Where(c => c.Attribute.IsPrimaryKey).ToList();
            Version = Columns.FirstOrDefault(c => c.Attribute.IsVersion);
        }

        public Type Type { get; private set; }

        public string TableName { get; private set; }

        public List<ColumnMember> Columns { get; private set; }

        public List<ColumnMember> Keys { get; private set; }

        public ColumnMember Version { get; private set; }

        public static EntityMapping For(Type type)
        {
            return Cache.GetOrAdd(type, t => new EntityMapping(t));
        }

        public ColumnMember Column(string memberOrColumnName)
        {
            return Columns.FirstOrDefault(c => c.Name == memberOrColumnName || c.MemberName == memberOrColumnName);
        }

        public JsonObject ToRow(object entity)
        {
            var row = new JsonObject();
            foreach (var column in Columns)
            {
                row[column.Name] = column.Read(entity);
            }
            return row;
        }

        public object Create(JsonObject row)
        {
            var entity = Activator.CreateInstance(Type, true);
            foreach (var column in Columns)
            {
                JsonNode value;
                if (row.TryGetPropertyValue(column.Name, out value))
                {
                    column.Write(entity, value);
                }
            }
            return entity;
        }

        /// <summary>The identity of a row: its primary key values, or the whole row where the table has no key.</summary>
        public string KeyOf(JsonObject row)
        {
            if (Keys.Count == 0)
            {
                return ToRow(Create(row)).ToJsonString();
            }
            return string.Join("|", Keys.Select(k => row[k.Name] == null ? "null" : row[k.Name].ToJsonString()));
        }

        public static JsonNode NewVersion()
        {
            long version = System.Threading.Interlocked.Increment(ref _lastVersion);
            return JsonValue.Create(Convert.ToBase64String(BitConverter.GetBytes(version)));
        }

        internal sealed class ColumnMember
        {
            private readonly MemberInfo _storage;

            public ColumnMember(MemberInfo member, ColumnAttribute attribute)
            {
                Attribute = attribute;
                MemberName = member.Name;
                Name = NameOf(member, attribute);
                _storage = member;
                if (!string.IsNullOrEmpty(attribute.Storage))
                {
                    _storage = (MemberInfo)FindField(member.DeclaringType, attribute.Storage) ?? member;
                }
                MemberType = _storage is FieldInfo ? ((FieldInfo)_storage).FieldType : ((PropertyInfo)_storage).PropertyType;
            }

            public ColumnAttribute Attribute { get; private set; }

            public string Name { get; private set; }

            public string MemberName { get; private set; }

            public Type MemberType { get; private set; }

            /// <summary>A key the database numbers itself (an identity column).</summary>
            public bool IsIdentity
            {
                get
                {
                    var type = Nullable.GetUnderlyingType(MemberType) ?? MemberType;
                    return Attribute.IsDbGenerated && (type == typeof(int) || type == typeof(long) || type == typeof(short));
                }
            }

            public static string NameOf(MemberInfo member, ColumnAttribute attribute)
            {
                return string.IsNullOrEmpty(attribute.Name) ? member.Name : attribute.Name;
            }

            public JsonNode Read(object entity)
            {
                object value = _storage is FieldInfo ? ((FieldInfo)_storage).GetValue(entity) : ((PropertyInfo)_storage).GetValue(entity);
                if (value is Binary)
                {
                    value = ((Binary)value).ToArray();
                }
                if (value == null)
                {
                    return null;
                }
                return JsonSerializer.SerializeToNode(value, value is byte[] ? typeof(byte[]) : MemberType);
            }

            public void Write(object entity, JsonNode node)
            {
                object value;
                if (MemberType == typeof(Binary))
                {
                    value = node == null ? null : new Binary(node.Deserialize<byte[]>());
                }
                else
                {
                    value = node == null ? (MemberType.IsValueType ? Activator.CreateInstance(MemberType) : null) : node.Deserialize(MemberType);
                }
                if (_storage is FieldInfo)
                {
                    ((FieldInfo)_storage).SetValue(entity, value);
                }
                else
                {
                    var property = (PropertyInfo)_storage;
                    var setter = property.GetSetMethod(true);
                    if (setter != null)
                    {
                        setter.Invoke(entity, new[] { value });
                    }
                    else
                    {
                        FindBackingSetter(property)(entity, value);
                    }
                }
            }

            public JsonNode DefaultValue()
            {
                return MemberType.IsValueType && Nullable.GetUnderlyingType(MemberType) == null
                    ? JsonSerializer.SerializeToNode(Activator.CreateInstance(MemberType), MemberType)
                    : null;
            }

            private static FieldInfo FindField(Type type, string name)
            {
                for (var t = type; t != null; t = t.BaseType)
                {
                    var field = t.GetField(name, Members);
                    if (field != null)
                    {
                        return field;
                    }
                }
                return null;
            }

            private static Action<object, object> FindBackingSetter(PropertyInfo property)
            {
                var field = FindField(property.DeclaringType, "<" + property.Name + ">k__BackingField");
                if (field == null)
                {
                    throw new InvalidOperationException("Column member " + property.Name + " cannot be written.");
                }
                return field.SetValue;
            }
        }
    }
}
