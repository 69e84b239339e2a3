using SQLiteComponent;

namespace EvvoLor.DataContext
{
    /// <summary>
    /// Brings the device store's schema to DatabaseVersionEnum.currentVersion; the schema version is
    /// SQLite's user_version.
    /// </summary>
    internal class DataMigrationFactorySQLite : IMigrationDataContext
    {
        private readonly CSQLiteComponent sqlComp;

        public DataMigrationFactorySQLite(CSQLiteComponent sqlComp)
        {
            this.sqlComp = sqlComp;
        }

        public bool IsMigrationNeeded()
        {
            return sqlComp.GetSchemaVersion() < (int)DatabaseVersionEnum.currentVersion;
        }

        public void StartMigrations()
        {
            Migrate((int)DatabaseVersionEnum.currentVersion);
        }

        public bool Migrate(int NextSchemaVersion)
        {
            sqlComp.SQLExecute("CREATE TABLE IF NOT EXISTS melsanor_objects (localId INTEGER PRIMARY KEY AUTOINCREMENT, id TEXT, clientId TEXT, typeName TEXT NOT NULL, " +
                               "creatorId TEXT, deleted INTEGER NOT NULL DEFAULT 0, locallyModified INTEGER NOT NULL DEFAULT 0, lastModified INTEGER NOT NULL DEFAULT 0, data TEXT, " +
                               "localCollectionId TEXT, localCollectionIdAdded TEXT, localCollectionIdRemoved TEXT)");
            sqlComp.SQLExecute("CREATE TABLE IF NOT EXISTS melsanor_lastsync (typeName TEXT NOT NULL, userId TEXT, time INTEGER NOT NULL DEFAULT 0)");
            sqlComp.SQLExecute("PRAGMA user_version = " + NextSchemaVersion);
            return true;
        }
    }
}
