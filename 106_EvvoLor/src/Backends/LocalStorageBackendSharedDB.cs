/*
 * Keeps business objects for the local storage base class in one SQLite database, reached through
 * a CSQLiteComponent that the constructor opens and migrates before any other use. The base class
 * calls the protected ...DB overrides. Each one converts between IMelsanorDataObject and
 * SQLiteDataObject and forwards to the component, and most queries are scoped to the static
 * LocalStorageBackend.UserId. Write methods that take a response do not rethrow: they store the
 * exception on the response and set its status to Error. Read methods turn failures into null, an
 * empty list, -1 or false. Last sync times are kept per type and per user, and a row is inserted
 * for them on first read.
 */
using SQLiteComponent;
using EvvoLor.DataContext;
using System;
using System.Collections.Generic;
using System.Linq;
using EvvoLor.DataModel;

namespace EvvoLor.Backends
{
    /// <summary>
    /// Caching backend using SQLite
    /// </summary>
    internal class LocalStorageBackendSharedDB : LocalStorageBackend
    {
        //Start DB specific code here
        public const string DefaultDBFile = "melsanor.db";

        /// <summary>
        /// Backing field for DBFile. Because it is static, every instance shares it. The
        /// constructor reads it, so a new value affects only backends created afterwards.
        /// </summary>
        static string _DBFile = DefaultDBFile;
        public static string DBFile
        {
            get
            {
                return _DBFile;
            }
            // Assigning the value it already holds changes nothing.
            internal set
            {
                if (_DBFile != value)
                {
                    _DBFile = value;
                }
            }
        }

        /// <summary>
        /// The single database handle used by every DB method. Only the finalizer sets it back to
        /// null. Some methods check for null and return a default, while others call it directly.
        /// </summary>
        internal SQLiteComponent.CSQLiteComponent sqlComp = null;

        //Constructor
        public LocalStorageBackendSharedDB() : base()
        {
            // The database must be open before the migration factory is built, because the factory
            // works through this same component.
            this.sqlComp = new SQLiteComponent.CSQLiteComponent(DBFile);
            this.sqlComp.OpenDatabase();
            DataMigrationFactorySQLite migrations = new DataMigrationFactorySQLite(sqlComp);
            // Migrations run only when the factory reports them as needed. This keeps the schema
            // current before any query below touches it.
            if (migrations.IsMigrationNeeded())
                migrations.StartMigrations();
        }

        //Clean-up
        ~LocalStorageBackendSharedDB()
        {
            // Dispose errors are swallowed because an exception escaping a finalizer would end the
            // process.
            if (this.sqlComp != null)
            {
                try
                {
                    this.sqlComp.Dispose();
                }
                catch (Exception)
                {
                }

                this.sqlComp = null;
            }
        }

        #region Conversion shims

        /// <summary>
        /// Returns null for a null input. Otherwise it builds a fresh SQLiteDataObject, copies the
        /// business object's values into it, and registers the business object in
        /// businessObjectCache under the data object's clientId.
        /// </summary>
        protected override IMelsanorDataObject businessObjectToMelsanorDataObject<T>(T businessObject)
        {
            if (businessObject == null)
                return null;

            SQLiteDataObject dataObj = new SQLiteDataObject();
            SyncDataObjectWithBusinessObject<T>(dataObj, businessObject);

            // Runs after the sync step so that the key is read from the data object once the
            // business object's values have been copied in.
            this.businessObjectCache.Add(dataObj.clientId, businessObject);

            return dataObj;
        }

        #endregion Conversion shims

        #region Local storage Delegates


        /// <summary>
        /// The direct cast throws InvalidCastException for a data object that is not a
        /// SQLiteDataObject. That exception is caught and reported like any other. With a null
        /// response, a failure leaves no trace.
        /// </summary>
        protected override void UpdateItemDB(MelsanorResponse response, IMelsanorDataObject sdo = null)
        {
            try
            {
                sqlComp.Update((SQLiteDataObject)sdo);
            }
            catch (Exception e)
            {
                if (response != null)
                {
                    response.ErrorException = e;
                    response.Status = MelsanorResponseStatus.Error;
                }
            }
        }

        /// <summary>
        /// The as-conversion turns items that are not SQLiteDataObject into null entries rather
        /// than throwing. A null list throws inside the try and is reported on the response.
        /// </summary>
        protected override void UpdateListDB(List<IMelsanorDataObject> dataObjects, MelsanorResponse response)
        {
            try
            {
                List<SQLiteDataObject> dataObjectsForSql = new List<SQLiteDataObject>();
                foreach (IMelsanorDataObject item in dataObjects) {
                    dataObjectsForSql.Add(item as SQLiteDataObject);
                }
                sqlComp.UpdateList(dataObjectsForSql);
            }
            catch (Exception e)
            {
                if (response != null)
                {
                    response.ErrorException = e;
                    response.Status = MelsanorResponseStatus.Error;
                }
            }
        }

        /// <summary>
        /// Deletes by localId. A null sdo throws NullReferenceException here, which is reported on
        /// the response.
        /// </summary>
        protected override void DeleteItemDB(MelsanorResponse response, IMelsanorDataObject sdo = null)
        {
            try
            {
                sqlComp.Delete(sdo.localId);
            }
            catch (Exception e)
            {
                if (response != null)
                {
                    response.ErrorException = e;
                    response.Status = MelsanorResponseStatus.Error;
                }
            }
        }

        /// <summary>
        /// Returns the stored time, or 0 if no row exists yet. In that case it also inserts a zero
        /// row, so later updates find one. It returns -1 on any exception and 0 when there is no
        /// component. Example: first call for a type and user finds count 0, inserts 0 and returns
        /// 0; after UpdateLastSyncTime(..., 5000) the next call finds count 1 and returns 5000.
        /// </summary>
        internal override long RetrieveLastSyncTime<T>(String userId)
        {
            String melsanorTypeName = MelsanorObject.MelsanorTypeName(typeof(T));
            long ret = 0;

            if (this.sqlComp != null)
            {
                try
                {
                    // The LastSyncTime table argument points the count at the sync-time rows for
                    // this type name and user.
                    int count = this.sqlComp.Count(false, melsanorTypeName, userId, MelsanorSQLiteTable.LastSyncTime);
                    if (count > 0)
                        ret = (long)this.sqlComp.RetrieveLastSyncTime(melsanorTypeName, userId);
                    else
                        this.sqlComp.InsertLastSyncTime(0, melsanorTypeName, userId);
                }
                catch (Exception)
                {
                    ret = -1;
                }
            }

            return ret;
        }

        /// <summary>
        /// Updates the row if one exists and inserts it otherwise. Errors are ignored, so a failed
        /// write leaves the previous time in place for the next RetrieveLastSyncTime.
        /// </summary>
        internal override void UpdateLastSyncTime<T>(String userId, long lastSyncTime)
        {
            String melsanorTypeName = MelsanorObject.MelsanorTypeName(typeof(T));

            if (this.sqlComp != null)
            {
                try
                {
                    // When no row exists a row holding the given time is inserted.
                    int count = this.sqlComp.Count(false, melsanorTypeName, userId, MelsanorSQLiteTable.LastSyncTime);
                    if (count > 0)
                        this.sqlComp.UpdateLastSyncTime(lastSyncTime, melsanorTypeName, userId);
                    else
                        this.sqlComp.InsertLastSyncTime(lastSyncTime, melsanorTypeName, userId);
                }
                catch (Exception) { }
            }
        }

        //no caching used in this implementation
        protected override IMelsanorDataObject RetrieveDataObjectByMelsanorIdDB<T>(FilterOptions filter, String id, String userId = null)
        {
            // A null userId falls back to the current static user.
            if (userId == null)
                userId = LocalStorageBackend.UserId;

            SQLiteDataObject sdo = null;

            // A null id skips the query and yields null.
            if (id != null)
            {
                try
                {
                    // The Deleted flag takes precedence over IgnoreCreatorId. For example,
                    // Deleted|IgnoreCreatorId selects IncludingDeletedAndIgnoringCreatorId,
                    // IgnoreCreatorId alone selects the variant that excludes deleted rows and
                    // ignores the creator, and None keeps the default.
                    MelsanorQuerySelector selector = MelsanorQuerySelector.DefaultExcludingDeletedAndConsideringCreatorId;
                    if ((filter & FilterOptions.Deleted) != FilterOptions.None)
                        selector = MelsanorQuerySelector.IncludingDeletedAndIgnoringCreatorId;
                    else if ((filter & FilterOptions.IgnoreCreatorId) != FilterOptions.None)
                        selector = MelsanorQuerySelector.DefaultExcludingDeletedAndIgnoringCreatorId;

                    sdo = this.sqlComp.RetrieveDataObjectByMelsanorId(selector, id, MelsanorObject.MelsanorTypeName(typeof(T)), userId);

                }
                catch (Exception)
                {
                    // A failed query returns null, just as a missing object does.
                    return null;
                }
            }

            return sdo;
        }

        //no caching used in this implementation
        protected override IMelsanorDataObject RetrieveDataObjectByClientIdDB<T>(String clientId)
        {
            // Clientid lookups always use the static current user. A null clientId returns null
            // without querying.
            SQLiteDataObject sdo = null;

            if (clientId != null)
            {
                try
                {
                    sdo = this.sqlComp.RetrieveDataObjectByClientId(clientId, MelsanorObject.MelsanorTypeName(typeof(T)), LocalStorageBackend.UserId);
                }
                catch (Exception)
                {
                    return null;
                }
            }

            return sdo;
        }

        //no caching used in this implementation
        protected override IMelsanorDataObject RetrieveDataObjectByLocalIdDB<T>(int localid)
        {
            // The int id needs no null guard. Any exception from the query becomes null.
            SQLiteDataObject sdo = null;

            try
            {
                sdo = this.sqlComp.RetrieveDataObjectByLocalId(localid, MelsanorObject.MelsanorTypeName(typeof(T)), LocalStorageBackend.UserId);
            }
            catch (Exception)
            {
                return null;
            }

            return sdo;
        }

        /// <summary>
        /// The cast requires a SQLiteDataObject. Cast and insert failures are both reported on the
        /// response.
        /// </summary>
        protected override void InsertOneDB(IMelsanorDataObject dataObject, MelsanorResponse response)
        {
            try
            {
                this.sqlComp.InsertOne((SQLiteDataObject)dataObject);
            }
            catch (Exception e)
            {
                if (response != null)
                {
                    response.ErrorException = e;
                    response.Status = MelsanorResponseStatus.Error;
                }
            }
        }

        /// <summary>
        /// Same conversion as UpdateListDB: non-SQLite items become null entries, and errors go to
        /// the response.
        /// </summary>
        protected override void InsertListDB(List<IMelsanorDataObject> dataObjects, MelsanorResponse response)
        {
            try
            {
                List<SQLiteDataObject> dataObjectsForSql = new List<SQLiteDataObject>();
                foreach (IMelsanorDataObject item in dataObjects)
                {
                    dataObjectsForSql.Add(item as SQLiteDataObject);
                }
                this.sqlComp.InsertList(dataObjectsForSql);
                dataObjectsForSql.Clear();
                dataObjectsForSql = null;
            }
            catch (Exception e)
            {
                if (response != null)
                {
                    response.ErrorException = e;
                    response.Status = MelsanorResponseStatus.Error;
                }
            }
        }

        /// <summary>
        /// The type name is passed explicitly rather than taken from a generic argument. The method
        /// returns an empty list, never null, when there is no component or the query throws.
        /// </summary>
        protected override List<IMelsanorDataObject> RetrieveAllDB(FilterOptions filter, String typeName)
        {
            List<SQLiteDataObject> sdoList = null;
            MelsanorQuerySelector selector;

            if (this.sqlComp != null)
            {
                try
                {
                    // Unlike the lookup by id, the second flag checked here is ExcludeCreatorId,
                    // and it maps to the ExcludingCreatorId selector. Deleted still takes
                    // precedence.
                    selector = MelsanorQuerySelector.DefaultExcludingDeletedAndConsideringCreatorId;
                    if ((filter & FilterOptions.Deleted) != FilterOptions.None)
                        selector = MelsanorQuerySelector.IncludingDeletedAndIgnoringCreatorId;
                    else if ((filter & FilterOptions.ExcludeCreatorId) != FilterOptions.None)
                        selector = MelsanorQuerySelector.DefaultExcludingDeletedAndExcludingCreatorId;

                    // The list constructor enumerates whatever the component returns immediately,
                    // so errors raised during enumeration are also caught by this try.
                    sdoList = new List<SQLiteDataObject>(this.sqlComp.RetrieveAll(selector, typeName, LocalStorageBackend.UserId));
                }
                catch (Exception)
                {
                    sdoList = new List<SQLiteDataObject>();
                }
            }
            else
                sdoList = new List<SQLiteDataObject>();

            // Copies the rows into a new list typed by the interface that the base class expects.
            List<IMelsanorDataObject> ret = new List<IMelsanorDataObject>();
            foreach (SQLiteDataObject item in sdoList)
            {
                ret.Add(item as IMelsanorDataObject);
            }
            sdoList.Clear();
            sdoList = null;

            return ret;
        }

        /// <summary>
        /// Returns -1 when the count throws and 0 when there is no component. A 0 result therefore
        /// does not by itself prove that a database exists.
        /// </summary>
        protected override int CountDB(bool filterdeleted, String typeName)
        {
            int count;

            if (this.sqlComp != null)
            {
                try
                {
                    count = this.sqlComp.Count(filterdeleted, typeName, LocalStorageBackend.UserId);
                }
                catch (Exception)
                {
                    count = -1;
                }
            }
            else
                return 0;

            return count;
        }

        /// <summary>
        /// Yields false both on error and when there is no component, the same as a real "no remote
        /// objects" answer.
        /// </summary>
        protected override bool HasRemoteObjectsDB(String typeName)
        {
            bool has_remote_objects;

            if (this.sqlComp != null)
            {
                try
                {
                    has_remote_objects = this.sqlComp.HasRemoteObjects(typeName, LocalStorageBackend.UserId);
                }
                catch (Exception)
                {
                    has_remote_objects = false;
                }
            }
            else
                return false;

            return has_remote_objects;
        }

        /// <summary>
        /// Locally modified rows for this type and the current user. Errors and a missing component
        /// give an empty list.
        /// </summary>
        protected override List<IMelsanorDataObject> RetrieveLocallyModifiedDB(String typeName)
        {
            List<SQLiteDataObject> sdoList = null;

            if (this.sqlComp != null)
            {
                try
                {
                    sdoList = new List<SQLiteDataObject>(this.sqlComp.RetrieveLocallyModified(typeName, LocalStorageBackend.UserId));
                }
                catch (Exception)
                {
                    sdoList = new List<SQLiteDataObject>();
                }
            }
            else
                sdoList = new List<SQLiteDataObject>();

            List<IMelsanorDataObject> ret = new List<IMelsanorDataObject>();
            foreach (SQLiteDataObject item in sdoList)
            {
                ret.Add(item as IMelsanorDataObject);
            }

            return ret;
        }

        /// <summary>
        /// Starts at 0, so a missing component reports 0. A query error reports -1.
        /// </summary>
        protected override int CountLocallyModifiedDB(String typeName)
        {
            int count = 0;

            if (this.sqlComp != null)
            {
                try
                {
                    count = this.sqlComp.CountLocallyModified(typeName, LocalStorageBackend.UserId);
                }
                catch (Exception)
                {
                    count = -1;
                }
            }

            return count;
        }

        /// <summary>
        /// Unlike most queries here, no user id is passed; the query is scoped only by formatId and
        /// type name.
        /// </summary>
        protected override List<IMelsanorDataObject> RetrieveCollectionMembersDB(String formatId, String typeName)
        {
            List<SQLiteDataObject> sdoList = null;

            if (this.sqlComp != null)
            {
                try
                {
                    sdoList = new List<SQLiteDataObject>(this.sqlComp.RetrieveCollectionMembers(formatId, typeName));
                }
                catch (Exception)
                {
                    sdoList = new List<SQLiteDataObject>();
                }
            }
            else
                sdoList = new List<SQLiteDataObject>();

            List<IMelsanorDataObject> ret = new List<IMelsanorDataObject>();
            foreach (SQLiteDataObject item in sdoList)
            {
                ret.Add(item as IMelsanorDataObject);
            }
            sdoList.Clear();
            sdoList = null;

            return ret;
        }

        /// <summary>
        /// Also queries without a user id. Errors and a missing component give an empty list.
        /// </summary>
        protected override List<IMelsanorDataObject> RetrieveLocalWithCollectionChangesDB(String typeName)
        {
            List<SQLiteDataObject> sdoList = null;

            if (this.sqlComp != null)
            {
                try
                {
                    sdoList = new List<SQLiteDataObject>(this.sqlComp.RetrieveLocalWithCollectionChanges(typeName));
                }
                catch (Exception)
                {
                    sdoList = new List<SQLiteDataObject>();
                }
            }
            else
                sdoList = new List<SQLiteDataObject>();

            List<IMelsanorDataObject> ret = new List<IMelsanorDataObject>();
            foreach (SQLiteDataObject item in sdoList)
            {
                ret.Add(item as IMelsanorDataObject);
            }
            sdoList.Clear();
            sdoList = null;

            return ret;
        }

        /// <summary>
        /// Removes this type's rows for the current static user. Failures are reported on the
        /// response when one is given.
        /// </summary>
        protected override void DeleteUserDataDB(String typeName, MelsanorResponse response)
        {
            try
            {
                sqlComp.DeleteUserData(typeName, LocalStorageBackend.UserId);
            }
            catch (Exception e)
            {
                if (response != null)
                {
                    response.ErrorException = e;
                    response.Status = MelsanorResponseStatus.Error;
                }
            }
        }

        /// <summary>
        /// Runs the SQL text as given. Exceptions are discarded, so the caller gets neither a
        /// result nor an error.
        /// </summary>
        internal override void SQLExecute(string execSQL)
        {
            try
            {
                sqlComp.SQLExecute(execSQL);
            }
            catch (Exception)
            {
            }
        }
        #endregion Local storage Delegates
    }
}
