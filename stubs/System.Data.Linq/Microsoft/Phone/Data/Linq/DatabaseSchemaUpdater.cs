// Replaces the phone's Microsoft.Phone.Data.Linq.DatabaseSchemaUpdater: reads and stamps the schema version of
// a local database and adds tables and columns to it when Execute runs.
using System;
using System.Collections.Generic;
using System.Data.Linq;
using System.Linq;
using System.Text.Json.Nodes;

namespace Microsoft.Phone.Data.Linq
{
    public sealed class DatabaseSchemaUpdater
    {
        private readonly DataContext _context;
        private readonly List<Action<JsonObject>> _steps = new List<Action<JsonObject>>();

        internal DatabaseSchemaUpdater(DataContext context)
        {
            _context = context;
            lock (DatabaseFile.Sync)
            {
                var version = context.File.Read()["version"];
                DatabaseSchemaVersion = version == null ? 0 : version.GetValue<int>();
            }
        }

        public DataContext Context
        {
            get { return _context; }
        }

        public int DatabaseSchemaVersion { get; set; }

        public void AddTable<TEntity>()
        {
            var mapping = EntityMapping.For(typeof(TEntity));
            _steps.Add(document => DatabaseFile.Rows(document, mapping.TableName));
        }

        /// <summary>Adds the column mapped by the named member to the stored rows, with the member's default value.</summary>
        public void AddColumn<TEntity>(string columnPropertyName)
        {
            var mapping = EntityMapping.For(typeof(TEntity));
            var column = mapping.Column(columnPropertyName);
            if (column == null)
            {
                throw new ArgumentException("No column is mapped by " + typeof(TEntity).Name + "." + columnPropertyName, "columnPropertyName");
            }
            _steps.Add(document =>
            {
                foreach (JsonObject row in DatabaseFile.Rows(document, mapping.TableName))
                {
                    if (!row.ContainsKey(column.Name))
                    {
                        row[column.Name] = column.DefaultValue();
                    }
                }
            });
        }

        public void Execute()
        {
            lock (DatabaseFile.Sync)
            {
                var document = _context.File.Read();
                foreach (var step in _steps)
                {
                    step(document);
                }
                document["version"] = DatabaseSchemaVersion;
                _context.File.Write(document);
                _steps.Clear();
            }
            _context.WriteLog("SCHEMA VERSION " + DatabaseSchemaVersion);
        }
    }
}
