// Replaces Sterling's BaseDatabaseInstance: a database of the tables that RegisterTables declares. An object is
// kept as JSON of its public read-write properties and fields (recursively; values that can't be written are
// left out), one file by table and key on the driver.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using Newtonsoft.Json;
using Newtonsoft.Json.Serialization;

namespace Wintellect.Sterling.Database
{
    public abstract class BaseDatabaseInstance : ISterlingDatabaseInstance
    {
        private static readonly JsonSerializerSettings Settings = new JsonSerializerSettings
        {
            ContractResolver = new ReadWriteMembersResolver(),
            ReferenceLoopHandling = ReferenceLoopHandling.Ignore,
            ObjectCreationHandling = ObjectCreationHandling.Replace,
            Error = (sender, e) => e.ErrorContext.Handled = true
        };

        private ISterlingDriver _driver;
        private Dictionary<Type, ITableDefinition> _tables;

        public abstract string Name { get; }

        protected abstract List<ITableDefinition> RegisterTables();

        protected ITableDefinition CreateTableDefinition<T, TKey>(Func<T, TKey> keyFunction) where T : class, new()
        {
            return new TableDefinition<T, TKey>(keyFunction);
        }

        internal void Attach(ISterlingDriver driver)
        {
            _driver = driver;
            _tables = RegisterTables().ToDictionary(t => t.TableType);
        }

        public T Load<T>(object key) where T : class, new()
        {
            var content = _driver.Load(Name, Table(typeof(T)), Convert.ToString(key, System.Globalization.CultureInfo.InvariantCulture));
            SterlingEngine.Log(SterlingLogLevel.Verbose, "Load " + typeof(T).FullName + " " + key + (content == null ? ": none" : ""));
            return content == null ? null : JsonConvert.DeserializeObject<T>(content, Settings);
        }

        public object Save<T>(T instance) where T : class, new()
        {
            var table = Table(instance.GetType());
            var key = _tables[instance.GetType()].FetchKey(instance);
            _driver.Save(Name, table, Convert.ToString(key, System.Globalization.CultureInfo.InvariantCulture), JsonConvert.SerializeObject(instance, Settings));
            SterlingEngine.Log(SterlingLogLevel.Verbose, "Saved " + table + " " + key);
            return key;
        }

        public void Flush()
        {
            // Each save is written through at once, so nothing waits here.
            SterlingEngine.Log(SterlingLogLevel.Verbose, "Flush " + Name);
        }

        private string Table(Type type)
        {
            if (_tables == null || !_tables.ContainsKey(type))
            {
                throw new InvalidOperationException("No table is registered for " + type.FullName + " in " + Name);
            }
            return type.FullName;
        }

        private sealed class ReadWriteMembersResolver : DefaultContractResolver
        {
            protected override JsonProperty CreateProperty(MemberInfo member, MemberSerialization memberSerialization)
            {
                var property = base.CreateProperty(member, memberSerialization);
                var info = member as PropertyInfo;
                if (info != null && (info.GetGetMethod() == null || info.GetSetMethod() == null || info.GetIndexParameters().Length > 0))
                {
                    property.Ignored = true;
                }
                return property;
            }
        }
    }
}
