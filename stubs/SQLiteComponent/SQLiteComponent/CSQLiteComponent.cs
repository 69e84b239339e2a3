// Stands in for the phone's native SQLiteComponent.CSQLiteComponent: the sync client's object store,
// a SQLite file in the app's local folder, handed on to Microsoft.Data.Sqlite. The tables are the ones
// the client's migrations create (melsanor_objects, melsanor_lastsync).
using System;
using System.Collections.Generic;
using System.IO;
using Microsoft.Data.Sqlite;
using Windows.Storage;

namespace SQLiteComponent
{
    public sealed class CSQLiteComponent : IDisposable
    {
        private const string Columns = "localId, id, clientId, typeName, creatorId, deleted, locallyModified, lastModified, data, localCollectionId, localCollectionIdAdded, localCollectionIdRemoved";
        private readonly string path;
        private SqliteConnection connection;

        public CSQLiteComponent(string dbFile)
        {
            path = Path.Combine(ApplicationData.Current.LocalFolder.Path, dbFile);
        }

        public void OpenDatabase()
        {
            Directory.CreateDirectory(Path.GetDirectoryName(path));
            connection = new SqliteConnection("Data Source=" + path);
            connection.Open();
        }

        public void Dispose()
        {
            if (connection != null)
                connection.Dispose();
            connection = null;
        }

        public int GetSchemaVersion()
        {
            return Convert.ToInt32(Command("PRAGMA user_version").ExecuteScalar());
        }

        public void SQLExecute(string sql)
        {
            Command(sql).ExecuteNonQuery();
        }

        public void InsertOne(SQLiteDataObject sdo)
        {
            var cmd = Command("INSERT INTO melsanor_objects (id, clientId, typeName, creatorId, deleted, locallyModified, lastModified, data, localCollectionId, localCollectionIdAdded, localCollectionIdRemoved) " +
                              "VALUES ($id, $clientId, $typeName, $creatorId, $deleted, $locallyModified, $lastModified, $data, $col, $colAdded, $colRemoved); SELECT last_insert_rowid()", sdo);
            sdo.localId = Convert.ToInt32(cmd.ExecuteScalar());
        }

        public void InsertList(IList<SQLiteDataObject> list)
        {
            using (var tx = connection.BeginTransaction())
            {
                foreach (var sdo in list)
                    InsertOne(sdo);
                tx.Commit();
            }
        }

        public void Update(SQLiteDataObject sdo)
        {
            Command("UPDATE melsanor_objects SET id=$id, clientId=$clientId, typeName=$typeName, creatorId=$creatorId, deleted=$deleted, locallyModified=$locallyModified, " +
                    "lastModified=$lastModified, data=$data, localCollectionId=$col, localCollectionIdAdded=$colAdded, localCollectionIdRemoved=$colRemoved WHERE localId=$localId", sdo).ExecuteNonQuery();
        }

        public void UpdateList(IList<SQLiteDataObject> list)
        {
            using (var tx = connection.BeginTransaction())
            {
                foreach (var sdo in list)
                    Update(sdo);
                tx.Commit();
            }
        }

        public void Delete(int localId)
        {
            Command("DELETE FROM melsanor_objects WHERE localId=$p0", null, localId).ExecuteNonQuery();
        }

        public void DeleteUserData(string typeName, string userId)
        {
            Command("DELETE FROM melsanor_objects WHERE typeName=$p0 AND creatorId IS $p1", null, typeName, userId).ExecuteNonQuery();
        }

        public int Count(bool filterDeleted, string typeName, string userId)
        {
            return Count(filterDeleted, typeName, userId, MelsanorSQLiteTable.Objects);
        }

        public int Count(bool filterDeleted, string typeName, string userId, MelsanorSQLiteTable table)
        {
            string sql = table == MelsanorSQLiteTable.LastSyncTime
                ? "SELECT COUNT(*) FROM melsanor_lastsync WHERE typeName=$p0 AND userId IS $p1"
                : "SELECT COUNT(*) FROM melsanor_objects WHERE typeName=$p0 AND creatorId IS $p1" + (filterDeleted ? " AND deleted=0" : "");
            return Convert.ToInt32(Command(sql, null, typeName, userId).ExecuteScalar());
        }

        public long RetrieveLastSyncTime(string typeName, string userId)
        {
            return Convert.ToInt64(Command("SELECT time FROM melsanor_lastsync WHERE typeName=$p0 AND userId IS $p1", null, typeName, userId).ExecuteScalar());
        }

        public void InsertLastSyncTime(long time, string typeName, string userId)
        {
            Command("INSERT INTO melsanor_lastsync (typeName, userId, time) VALUES ($p0, $p1, $p2)", null, typeName, userId, time).ExecuteNonQuery();
        }

        public void UpdateLastSyncTime(long time, string typeName, string userId)
        {
            Command("UPDATE melsanor_lastsync SET time=$p2 WHERE typeName=$p0 AND userId IS $p1", null, typeName, userId, time).ExecuteNonQuery();
        }

        public SQLiteDataObject RetrieveDataObjectByMelsanorId(MelsanorQuerySelector selector, string id, string typeName, string userId)
        {
            return First(Select("id=$p0 AND typeName=$p1" + Selector(selector, "$p2"), id, typeName, userId));
        }

        public SQLiteDataObject RetrieveDataObjectByClientId(string clientId, string typeName, string userId)
        {
            return First(Select("clientId=$p0 AND typeName=$p1", clientId, typeName));
        }

        public SQLiteDataObject RetrieveDataObjectByLocalId(int localId, string typeName, string userId)
        {
            return First(Select("localId=$p0 AND typeName=$p1", localId, typeName));
        }

        public IList<SQLiteDataObject> RetrieveAll(MelsanorQuerySelector selector, string typeName, string userId)
        {
            return Select("typeName=$p0" + Selector(selector, "$p1"), typeName, userId);
        }

        public bool HasRemoteObjects(string typeName, string userId)
        {
            return Convert.ToInt32(Command("SELECT COUNT(*) FROM melsanor_objects WHERE typeName=$p0 AND creatorId IS $p1 AND id IS NOT NULL", null, typeName, userId).ExecuteScalar()) > 0;
        }

        public IList<SQLiteDataObject> RetrieveLocallyModified(string typeName, string userId)
        {
            return Select("typeName=$p0 AND creatorId IS $p1 AND locallyModified=1", typeName, userId);
        }

        public int CountLocallyModified(string typeName, string userId)
        {
            return RetrieveLocallyModified(typeName, userId).Count;
        }

        public IList<SQLiteDataObject> RetrieveCollectionMembers(string formatId, string typeName)
        {
            return Select("typeName=$p0 AND deleted=0 AND (',' || IFNULL(localCollectionId,'') || ',' || IFNULL(localCollectionIdAdded,'') || ',') LIKE $p1", typeName, "%," + formatId + ",%");
        }

        public IList<SQLiteDataObject> RetrieveLocalWithCollectionChanges(string typeName)
        {
            return Select("typeName=$p0 AND (IFNULL(localCollectionIdAdded,'') <> '' OR IFNULL(localCollectionIdRemoved,'') <> '')", typeName);
        }

        private static string Selector(MelsanorQuerySelector selector, string user)
        {
            switch (selector)
            {
                case MelsanorQuerySelector.DefaultExcludingDeletedAndConsideringCreatorId: return " AND deleted=0 AND creatorId IS " + user;
                case MelsanorQuerySelector.DefaultExcludingDeletedAndExcludingCreatorId: return " AND deleted=0 AND creatorId IS NOT " + user;
                case MelsanorQuerySelector.DefaultExcludingDeletedAndIgnoringCreatorId: return " AND deleted=0";
                default: return "";
            }
        }

        private static SQLiteDataObject First(IList<SQLiteDataObject> rows)
        {
            return rows.Count > 0 ? rows[0] : null;
        }

        private IList<SQLiteDataObject> Select(string where, params object[] args)
        {
            var rows = new List<SQLiteDataObject>();
            using (var reader = Command("SELECT " + Columns + " FROM melsanor_objects WHERE " + where + " ORDER BY localId", null, args).ExecuteReader())
            {
                while (reader.Read())
                {
                    rows.Add(new SQLiteDataObject
                    {
                        localId = reader.GetInt32(0),
                        id = reader.IsDBNull(1) ? null : reader.GetString(1),
                        clientId = reader.IsDBNull(2) ? null : reader.GetString(2),
                        typeName = reader.GetString(3),
                        creatorId = reader.IsDBNull(4) ? null : reader.GetString(4),
                        deleted = reader.GetBoolean(5),
                        locallyModified = reader.GetBoolean(6),
                        lastModified = reader.GetInt64(7),
                        data = reader.IsDBNull(8) ? null : reader.GetString(8),
                        localCollectionId = reader.IsDBNull(9) ? null : reader.GetString(9),
                        localCollectionIdAdded = reader.IsDBNull(10) ? null : reader.GetString(10),
                        localCollectionIdRemoved = reader.IsDBNull(11) ? null : reader.GetString(11)
                    });
                }
            }
            return rows;
        }

        private SqliteCommand Command(string sql, SQLiteDataObject sdo = null, params object[] args)
        {
            if (connection == null)
                throw new InvalidOperationException("The database is not open");
            var cmd = connection.CreateCommand();
            cmd.CommandText = sql;
            for (int i = 0; i < args.Length; i++)
                cmd.Parameters.AddWithValue("$p" + i, args[i] ?? DBNull.Value);
            if (sdo != null)
            {
                cmd.Parameters.AddWithValue("$localId", sdo.localId);
                cmd.Parameters.AddWithValue("$id", (object)sdo.id ?? DBNull.Value);
                cmd.Parameters.AddWithValue("$clientId", (object)sdo.clientId ?? DBNull.Value);
                cmd.Parameters.AddWithValue("$typeName", sdo.typeName);
                cmd.Parameters.AddWithValue("$creatorId", (object)sdo.creatorId ?? DBNull.Value);
                cmd.Parameters.AddWithValue("$deleted", sdo.deleted);
                cmd.Parameters.AddWithValue("$locallyModified", sdo.locallyModified);
                cmd.Parameters.AddWithValue("$lastModified", sdo.lastModified);
                cmd.Parameters.AddWithValue("$data", (object)sdo.data ?? DBNull.Value);
                cmd.Parameters.AddWithValue("$col", (object)sdo.localCollectionId ?? DBNull.Value);
                cmd.Parameters.AddWithValue("$colAdded", (object)sdo.localCollectionIdAdded ?? DBNull.Value);
                cmd.Parameters.AddWithValue("$colRemoved", (object)sdo.localCollectionIdRemoved ?? DBNull.Value);
            }
            return cmd;
        }
    }
}
