// Replaces LINQ to SQL's System.Data.Linq.DataContext for the phone's local databases: the database named by
// the connection string is a file in isolated storage (see DatabaseFile); its Table<T> fields are filled on
// construction, queries read the stored rows, SubmitChanges writes the pending changes back.
using System;
using System.Collections.Generic;
using System.Data.Linq.Mapping;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text.Json.Nodes;

namespace System.Data.Linq
{
    public class DataContext : IDisposable
    {
        private readonly Dictionary<Type, ITable> _tables = new Dictionary<Type, ITable>();

        public DataContext(string fileOrConnection)
        {
            if (fileOrConnection == null)
            {
                throw new ArgumentNullException("fileOrConnection");
            }
            File = new DatabaseFile(fileOrConnection);
            Mapping = new MetaModel(this);
            foreach (var field in GetType().GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic))
            {
                if (field.FieldType.IsGenericType && field.FieldType.GetGenericTypeDefinition() == typeof(Table<>))
                {
                    field.SetValue(this, GetTable(field.FieldType.GetGenericArguments()[0]));
                }
            }
        }

        public TextWriter Log { get; set; }

        public MetaModel Mapping { get; private set; }

        internal DatabaseFile File { get; private set; }

        /// <summary>The row types of the Table&lt;T&gt; fields and properties of this context, and of tables asked for since.</summary>
        internal IEnumerable<Type> TableTypes
        {
            get
            {
                var declared = GetType().GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic).Select(f => f.FieldType)
                    .Concat(GetType().GetProperties(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic).Select(p => p.PropertyType))
                    .Where(t => t.IsGenericType && t.GetGenericTypeDefinition() == typeof(Table<>))
                    .Select(t => t.GetGenericArguments()[0]);
                return declared.Concat(_tables.Keys).Distinct().ToList();
            }
        }

        public Table<TEntity> GetTable<TEntity>() where TEntity : class
        {
            return (Table<TEntity>)GetTable(typeof(TEntity));
        }

        public ITable GetTable(Type type)
        {
            ITable table;
            if (!_tables.TryGetValue(type, out table))
            {
                table = (ITable)Activator.CreateInstance(typeof(Table<>).MakeGenericType(type), BindingFlags.Instance | BindingFlags.NonPublic, null, new object[] { this }, null);
                _tables.Add(type, table);
            }
            return table;
        }

        public bool DatabaseExists()
        {
            lock (DatabaseFile.Sync)
            {
                return File.Exists();
            }
        }

        public void CreateDatabase()
        {
            lock (DatabaseFile.Sync)
            {
                if (File.Exists())
                {
                    throw new InvalidOperationException("The database file already exists: " + File.Path);
                }
                var tables = new JsonObject();
                foreach (var type in TableTypes)
                {
                    tables[EntityMapping.For(type).TableName] = new JsonArray();
                }
                File.Write(new JsonObject { ["version"] = 0, ["tables"] = tables });
                WriteLog("CREATE DATABASE " + File.Path);
            }
        }

        public void DeleteDatabase()
        {
            lock (DatabaseFile.Sync)
            {
                if (!File.Exists())
                {
                    throw new InvalidOperationException("The database file cannot be found: " + File.Path);
                }
                File.Delete();
                foreach (ITrackedTable table in _tables.Values)
                {
                    table.Forget();
                }
                WriteLog("DELETE DATABASE " + File.Path);
            }
        }

        public ChangeSet GetChangeSet()
        {
            var inserts = new List<object>();
            var deletes = new List<object>();
            var updates = new List<object>();
            foreach (ITrackedTable table in _tables.Values)
            {
                table.CollectChanges(inserts, deletes, updates);
            }
            return new ChangeSet(inserts, deletes, updates);
        }

        /// <summary>
        /// Reads the stored rows afresh, applies this context's inserts, updates and deletes to them and saves the
        /// file; a row changed or removed by someone else since this context read it raises ChangeConflictException
        /// and nothing is saved.
        /// </summary>
        public void SubmitChanges()
        {
            lock (DatabaseFile.Sync)
            {
                var document = File.Read();
                foreach (ITrackedTable table in _tables.Values)
                {
                    table.Apply(document);
                }
                File.Write(document);
                foreach (ITrackedTable table in _tables.Values)
                {
                    table.AcceptChanges();
                }
                WriteLog("SUBMIT " + File.Path);
            }
        }

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        protected virtual void Dispose(bool disposing)
        {
        }

        internal void WriteLog(string text)
        {
            if (Log != null)
            {
                Log.WriteLine(text);
            }
        }
    }
}
