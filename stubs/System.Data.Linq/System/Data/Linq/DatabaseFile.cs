// Part of the LINQ to SQL replacement: the database named by a connection string ("isostore:/X.sdf" or
// "Data Source=isostore:/X.sdf;..."), kept as one JSON file in the application's isolated storage:
// { "version": n, "tables": { "Name": [ { "Column": value, ... } ] } }.
using System;
using System.IO;
using System.IO.IsolatedStorage;
using System.Text.Json.Nodes;

namespace System.Data.Linq
{
    internal sealed class DatabaseFile
    {
        /// <summary>One lock for every database file, so a read-merge-write by one context is not interleaved with another's.</summary>
        internal static readonly object Sync = new object();

        public DatabaseFile(string connection)
        {
            Path = PathOf(connection);
        }

        public string Path { get; private set; }

        public bool Exists()
        {
            using (var store = IsolatedStorageFile.GetUserStoreForApplication())
            {
                return store.FileExists(Path);
            }
        }

        /// <summary>The stored document; throws when the database has not been created.</summary>
        public JsonObject Read()
        {
            using (var store = IsolatedStorageFile.GetUserStoreForApplication())
            {
                if (!store.FileExists(Path))
                {
                    throw new InvalidOperationException("The database file cannot be found: " + Path);
                }
                using (var stream = store.OpenFile(Path, FileMode.Open, FileAccess.Read, FileShare.Read))
                {
                    return (JsonObject)JsonNode.Parse(stream);
                }
            }
        }

        public void Write(JsonObject document)
        {
            using (var store = IsolatedStorageFile.GetUserStoreForApplication())
            {
                string folder = System.IO.Path.GetDirectoryName(Path);
                if (!string.IsNullOrEmpty(folder) && !store.DirectoryExists(folder))
                {
                    store.CreateDirectory(folder);
                }
                using (var stream = store.OpenFile(Path, FileMode.Create, FileAccess.Write, FileShare.None))
                using (var writer = new System.Text.Json.Utf8JsonWriter(stream, new System.Text.Json.JsonWriterOptions { Indented = true }))
                {
                    document.WriteTo(writer);
                }
            }
        }

        public void Delete()
        {
            using (var store = IsolatedStorageFile.GetUserStoreForApplication())
            {
                store.DeleteFile(Path);
            }
        }

        public static JsonArray Rows(JsonObject document, string table)
        {
            var tables = (JsonObject)document["tables"];
            if (tables[table] == null)
            {
                tables[table] = new JsonArray();
            }
            return (JsonArray)tables[table];
        }

        private static string PathOf(string connection)
        {
            string source = connection;
            foreach (string part in connection.Split(';'))
            {
                int equals = part.IndexOf('=');
                if (equals > 0)
                {
                    string name = part.Substring(0, equals).Trim();
                    if (name.Equals("Data Source", StringComparison.OrdinalIgnoreCase) || name.Equals("DataSource", StringComparison.OrdinalIgnoreCase))
                    {
                        source = part.Substring(equals + 1).Trim();
                    }
                }
            }
            if (source.StartsWith("isostore:", StringComparison.OrdinalIgnoreCase))
            {
                source = source.Substring("isostore:".Length);
            }
            return source.Replace('\\', '/').TrimStart('/');
        }
    }
}
