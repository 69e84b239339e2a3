using System;
using System.Collections.Generic;
using System.Linq;
using EvvoLor.DataModel;
using EvvoLor.JsonConverter;
using SQLiteComponent;

namespace EvvoLor.Backends
{
    /// <summary>
    /// The device side of the client: business objects become stored data objects (the header fields
    /// as columns, the whole object as JSON) through the database delegates of a subclass. Every call
    /// answers its callback before it returns.
    /// </summary>
    internal abstract class LocalStorageBackend : IMelsanorBackend
    {
        /// <summary>The user whose objects the device side reads and writes.</summary>
        public static string UserId { get; set; }

        protected readonly ObjectCache businessObjectCache = new ObjectCache();

        public static LocalStorageBackend CreateLocalStorageBackend(LocalStorageDatabaseType dbType = LocalStorageDatabaseType.Shared)
        {
            return new LocalStorageBackendSharedDB();
        }

        #region Database delegates

        protected abstract IMelsanorDataObject businessObjectToMelsanorDataObject<T>(T businessObject) where T : MelsanorObject, new();
        protected abstract void UpdateItemDB(MelsanorResponse response, IMelsanorDataObject sdo = null);
        protected abstract void UpdateListDB(List<IMelsanorDataObject> dataObjects, MelsanorResponse response);
        protected abstract void DeleteItemDB(MelsanorResponse response, IMelsanorDataObject sdo = null);
        internal abstract long RetrieveLastSyncTime<T>(String userId) where T : MelsanorObject, new();
        internal abstract void UpdateLastSyncTime<T>(String userId, long lastSyncTime) where T : MelsanorObject, new();
        protected abstract IMelsanorDataObject RetrieveDataObjectByMelsanorIdDB<T>(FilterOptions filter, String id, String userId = null) where T : MelsanorObject, new();
        protected abstract IMelsanorDataObject RetrieveDataObjectByClientIdDB<T>(String clientId) where T : MelsanorObject, new();
        protected abstract IMelsanorDataObject RetrieveDataObjectByLocalIdDB<T>(int localid) where T : MelsanorObject, new();
        protected abstract void InsertOneDB(IMelsanorDataObject dataObject, MelsanorResponse response);
        protected abstract void InsertListDB(List<IMelsanorDataObject> dataObjects, MelsanorResponse response);
        protected abstract List<IMelsanorDataObject> RetrieveAllDB(FilterOptions filter, String typeName);
        protected abstract int CountDB(bool filterdeleted, String typeName);
        protected abstract bool HasRemoteObjectsDB(String typeName);
        protected abstract List<IMelsanorDataObject> RetrieveLocallyModifiedDB(String typeName);
        protected abstract int CountLocallyModifiedDB(String typeName);
        protected abstract List<IMelsanorDataObject> RetrieveCollectionMembersDB(String formatId, String typeName);
        protected abstract List<IMelsanorDataObject> RetrieveLocalWithCollectionChangesDB(String typeName);
        protected abstract void DeleteUserDataDB(String typeName, MelsanorResponse response);
        internal abstract void SQLExecute(string execSQL);

        #endregion

        #region Conversions

        /// <summary>Copies a business object into a data object: header fields and the JSON of the whole object.</summary>
        protected void SyncDataObjectWithBusinessObject<T>(IMelsanorDataObject dataObj, T businessObject) where T : MelsanorObject, new()
        {
            if (businessObject.clientId == null)
                businessObject.clientId = Guid.NewGuid().ToString();
            if (businessObject.creatorId == null)
                businessObject.creatorId = UserId;
            dataObj.localId = businessObject.localId;
            dataObj.id = businessObject.id;
            dataObj.clientId = businessObject.clientId;
            dataObj.typeName = MelsanorObject.MelsanorTypeName(typeof(T));
            dataObj.creatorId = businessObject.creatorId;
            dataObj.deleted = businessObject.deleted;
            dataObj.locallyModified = businessObject.locallyModified;
            dataObj.lastModified = businessObject.lastModified;
            dataObj.localCollectionId = businessObject.localCollectionId;
            dataObj.localCollectionIdAdded = businessObject.localCollectionIdAdded;
            dataObj.localCollectionIdRemoved = businessObject.localCollectionIdRemoved;
            dataObj.data = MelsanorJsonConverter.Serialize(businessObject);
        }

        /// <summary>The business object of a stored row: the live instance while one exists, refreshed from the row.</summary>
        protected T melsanorDataObjectToBusinessObject<T>(IMelsanorDataObject dataObj) where T : MelsanorObject, new()
        {
            if (dataObj == null)
                return null;
            T fresh = dataObj.data == null ? new T() : MelsanorJsonConverter.Deserialize<T>(dataObj.data);
            T obj = businessObjectCache.GetObject<T>(dataObj.clientId);
            if (obj == null)
            {
                obj = fresh;
                businessObjectCache.Add(dataObj.clientId, obj);
            }
            else
            {
                foreach (var property in typeof(T).GetProperties().Where(p => p.CanWrite))
                    property.SetValue(obj, property.GetValue(fresh, null), null);
            }
            obj.localId = dataObj.localId;
            obj.id = dataObj.id;
            obj.clientId = dataObj.clientId;
            obj.creatorId = dataObj.creatorId;
            obj.deleted = dataObj.deleted;
            obj.locallyModified = dataObj.locallyModified;
            obj.lastModified = dataObj.lastModified;
            obj.localCollectionId = dataObj.localCollectionId;
            obj.localCollectionIdAdded = dataObj.localCollectionIdAdded;
            obj.localCollectionIdRemoved = dataObj.localCollectionIdRemoved;
            return obj;
        }

        private List<T> ToBusinessObjects<T>(IEnumerable<IMelsanorDataObject> rows) where T : MelsanorObject, new()
        {
            return rows.Where(r => r != null).Select(melsanorDataObjectToBusinessObject<T>).ToList();
        }

        private static void Answer<R>(R response, Action<R> callback) where R : MelsanorResponse
        {
            if (response.Status == MelsanorResponseStatus.None)
                response.Status = MelsanorResponseStatus.Completed;
            if (callback != null)
                callback(response);
        }

        #endregion

        #region Objects

        public void Register<T>(MelsanorRequestHandle handle, T localObject, Action<MelsanorResponse<T>> callback = null) where T : MelsanorObject, new()
        {
            var response = new MelsanorResponse<T> { RequestHandle = handle };
            var dataObj = businessObjectToMelsanorDataObject(localObject);
            InsertOneDB(dataObj, response);
            localObject.localId = dataObj.localId;
            response.Data = localObject;
            Answer(response, callback);
            EnforceMemberLimit<T>(0);
        }

        public void Register<T>(MelsanorRequestHandle handle, List<T> localObjects, Action<MelsanorMultiCreateResponse<T>> callback = null) where T : MelsanorObject, new()
        {
            var response = new MelsanorMultiCreateResponse<T> { RequestHandle = handle };
            var rows = localObjects.Select(o => businessObjectToMelsanorDataObject(o)).ToList();
            InsertListDB(rows, response);
            for (int i = 0; i < rows.Count; i++)
                localObjects[i].localId = rows[i].localId;
            response.Data = localObjects;
            Answer(response, callback);
        }

        public void RetrieveAll<T>(MelsanorRequestHandle handle, Action<MelsanorListResponse<T>> callback, FilterOptions filter = FilterOptions.None) where T : MelsanorObject, new()
        {
            var response = new MelsanorListResponse<T> { RequestHandle = handle };
            response.Data = ToBusinessObjects<T>(RetrieveAllDB(filter, MelsanorObject.MelsanorTypeName(typeof(T))));
            Answer(response, callback);
        }

        public void RetrieveById<T>(MelsanorRequestHandle handle, string id, Action<MelsanorResponse<T>> callback, FilterOptions filter = FilterOptions.None) where T : MelsanorObject, new()
        {
            var response = new MelsanorResponse<T> { RequestHandle = handle };
            response.Data = melsanorDataObjectToBusinessObject<T>(RetrieveDataObjectByMelsanorIdDB<T>(filter, id));
            if (response.Data == null)
            {
                response.Status = MelsanorResponseStatus.Error;
                response.ErrorException = new MelsanorResultNotFoundException("Local object not found");
            }
            Answer(response, callback);
        }

        public T RetrieveObjectByMelsanorIdWithUserId<T>(string id, string userId, FilterOptions filter) where T : MelsanorObject, new()
        {
            return melsanorDataObjectToBusinessObject<T>(RetrieveDataObjectByMelsanorIdDB<T>(filter, id, userId));
        }

        public T LocalMelsanorObject<T>(int localId) where T : MelsanorObject, new()
        {
            return melsanorDataObjectToBusinessObject<T>(RetrieveDataObjectByLocalIdDB<T>(localId));
        }

        public T LocalMelsanorObject<T>(string clientId) where T : MelsanorObject, new()
        {
            return melsanorDataObjectToBusinessObject<T>(RetrieveDataObjectByClientIdDB<T>(clientId));
        }

        public void Update<T>(MelsanorRequestHandle handle, T localObject, Action<MelsanorResponse<T>> callback = null) where T : MelsanorObject, new()
        {
            var response = new MelsanorResponse<T> { RequestHandle = handle, Data = localObject };
            UpdateItemDB(response, businessObjectToMelsanorDataObject(localObject));
            Answer(response, callback);
        }

        public void Update<T>(MelsanorRequestHandle handle, List<T> localObjects, Action<MelsanorListResponse<T>> callback = null) where T : MelsanorObject, new()
        {
            var response = new MelsanorListResponse<T> { RequestHandle = handle, Data = localObjects };
            UpdateListDB(localObjects.Select(o => businessObjectToMelsanorDataObject(o)).ToList(), response);
            Answer(response, callback);
        }

        public void Delete<T>(MelsanorRequestHandle handle, T localObject, Action<MelsanorResponse> callback = null) where T : MelsanorObject, new()
        {
            var response = new MelsanorResponse { RequestHandle = handle };
            DeleteItemDB(response, RetrieveDataObjectByLocalIdDB<T>(localObject.localId));
            businessObjectCache.Remove(localObject.clientId);
            Answer(response, callback);
        }

        public void DeleteUserData<T>(MelsanorRequestHandle handle, Action<MelsanorResponse> callback = null) where T : MelsanorObject, new()
        {
            var response = new MelsanorResponse { RequestHandle = handle };
            DeleteUserDataDB(MelsanorObject.MelsanorTypeName(typeof(T)), response);
            Answer(response, callback);
        }

        public void RetrieveLocallyModified<T>(MelsanorRequestHandle handle, Action<MelsanorListResponse<T>> callback) where T : MelsanorObject, new()
        {
            var response = new MelsanorListResponse<T> { RequestHandle = handle };
            response.Data = ToBusinessObjects<T>(RetrieveLocallyModifiedDB(MelsanorObject.MelsanorTypeName(typeof(T))));
            Answer(response, callback);
        }

        public int Count<T>(FilterOptions filter) where T : MelsanorObject, new()
        {
            return CountDB((filter & FilterOptions.Deleted) != 0, MelsanorObject.MelsanorTypeName(typeof(T)));
        }

        public int CountLocallyModified<T>() where T : MelsanorObject, new()
        {
            return CountLocallyModifiedDB(MelsanorObject.MelsanorTypeName(typeof(T)));
        }

        public bool HasRemoteObjects<T>() where T : MelsanorObject, new()
        {
            return HasRemoteObjectsDB(MelsanorObject.MelsanorTypeName(typeof(T)));
        }

        /// <summary>Keeps at most the model's member limit (plus the given room), dropping the oldest by its order property.</summary>
        public void EnforceMemberLimit<T>(int room) where T : MelsanorObject, new()
        {
            var order = MelsanorObject.GetMemberLimitOrderProperty(typeof(T));
            if (order == null)
                return;
            var members = ToBusinessObjects<T>(RetrieveAllDB(FilterOptions.None, MelsanorObject.MelsanorTypeName(typeof(T))))
                .OrderByDescending(o => Convert.ToInt64(order.GetValue(o, null))).ToList();
            foreach (var extra in members.Skip(MelsanorObject.MemberLimit(typeof(T)) + room))
                Delete(null, extra);
        }

        #endregion

        #region Collections

        private static List<string> Ids(string list)
        {
            return string.IsNullOrEmpty(list) ? new List<string>() : list.Split(',').ToList();
        }

        private static string Join(IEnumerable<string> ids)
        {
            var list = ids.Distinct().ToList();
            return list.Count == 0 ? null : string.Join(",", list);
        }

        public void AddToCollection<T>(MelsanorRequestHandle handle, Collection collection, T localObject, Action<MelsanorResponse<T>> callback = null) where T : MelsanorObject, new()
        {
            string formatId = collection.formatId();
            localObject.localCollectionIdAdded = Join(Ids(localObject.localCollectionIdAdded).Concat(new[] { formatId }));
            localObject.localCollectionIdRemoved = Join(Ids(localObject.localCollectionIdRemoved).Where(i => i != formatId));
            Update(handle, localObject, callback);
        }

        public void RemoveFromCollection<T>(MelsanorRequestHandle handle, Collection collection, T localObject, Action<MelsanorResponse<T>> callback = null) where T : MelsanorObject, new()
        {
            string formatId = collection.formatId();
            localObject.localCollectionIdAdded = Join(Ids(localObject.localCollectionIdAdded).Where(i => i != formatId));
            localObject.localCollectionIdRemoved = Join(Ids(localObject.localCollectionIdRemoved).Concat(new[] { formatId }));
            Update(handle, localObject, callback);
        }

        /// <summary>The service took the add: the collection moves from the pending adds to the member's collections.</summary>
        public void UpdateLocalCollectionAddedId(MelsanorObject member, string formatId)
        {
            member.localCollectionIdAdded = Join(Ids(member.localCollectionIdAdded).Where(i => i != formatId));
            member.localCollectionId = Join(Ids(member.localCollectionId).Concat(new[] { formatId }));
        }

        /// <summary>The service took the removal: the collection leaves the pending removals and the member's collections.</summary>
        public void UpdateLocalCollectionRemovedId(MelsanorObject member, string formatId)
        {
            member.localCollectionIdRemoved = Join(Ids(member.localCollectionIdRemoved).Where(i => i != formatId));
            member.localCollectionId = Join(Ids(member.localCollectionId).Where(i => i != formatId));
        }

        /// <summary>The member is as the service has it: pending adds count as done, pending removals are dropped.</summary>
        public void UpdateLocalCollectionId(MelsanorObject member)
        {
            member.localCollectionId = Join(Ids(member.localCollectionId).Concat(Ids(member.localCollectionIdAdded)).Where(i => !Ids(member.localCollectionIdRemoved).Contains(i)));
            member.localCollectionIdAdded = null;
            member.localCollectionIdRemoved = null;
        }

        public List<T> RetrieveCollectionMembers<T>(Collection collection) where T : MelsanorObject, new()
        {
            return ToBusinessObjects<T>(RetrieveCollectionMembersDB(collection.formatId(), MelsanorObject.MelsanorTypeName(typeof(T))));
        }

        public List<Collection> RetrieveCollections<T>(T localObject) where T : MelsanorObject, new()
        {
            return CollectionsOf(Ids(localObject.localCollectionId).Concat(Ids(localObject.localCollectionIdAdded)));
        }

        public List<T> RetrieveMembersWithCollectionChanges<T>() where T : MelsanorObject, new()
        {
            return ToBusinessObjects<T>(RetrieveLocalWithCollectionChangesDB(MelsanorObject.MelsanorTypeName(typeof(T))));
        }

        public List<Collection> RetrieveCollectionsChangesForMember<T>(T member, bool added) where T : MelsanorObject, new()
        {
            return CollectionsOf(Ids(added ? member.localCollectionIdAdded : member.localCollectionIdRemoved));
        }

        /// <summary>Drops from each member the collections that are no longer on the device.</summary>
        public void SyncServerCollectionInfoToDevice<T>() where T : MelsanorObject, new()
        {
            var known = new HashSet<string>(ToBusinessObjects<Collection>(RetrieveAllDB(FilterOptions.ExcludeCreatorId | FilterOptions.Deleted, MelsanorObject.MelsanorTypeName(typeof(Collection))))
                .Where(c => !c.deleted).Select(c => c.formatId()));
            foreach (var member in ToBusinessObjects<T>(RetrieveAllDB(FilterOptions.None, MelsanorObject.MelsanorTypeName(typeof(T)))))
            {
                var kept = Join(Ids(member.localCollectionId).Where(known.Contains));
                if (kept != member.localCollectionId)
                {
                    member.localCollectionId = kept;
                    Update(null, member);
                }
            }
        }

        private List<Collection> CollectionsOf(IEnumerable<string> formatIds)
        {
            var collections = new List<Collection>();
            foreach (var formatId in formatIds)
            {
                IMelsanorDataObject row = formatId.StartsWith("local-")
                    ? RetrieveDataObjectByLocalIdDB<Collection>(int.Parse(formatId.Substring(6)))
                    : RetrieveDataObjectByMelsanorIdDB<Collection>(FilterOptions.IgnoreCreatorId, formatId);
                if (row != null)
                    collections.Add(melsanorDataObjectToBusinessObject<Collection>(row));
            }
            return collections;
        }

        #endregion
    }
}
