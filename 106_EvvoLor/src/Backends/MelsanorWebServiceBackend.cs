using System;
using System.Collections.Generic;
using EvvoLor.DataModel;
using EvvoLor.Json;
using EvvoLor.JsonConverter;
using EvvoLor.Utils;

namespace EvvoLor.Backends
{
    /// <summary>
    /// The service side of the client: each call is one REST request to the service (objects at
    /// {base}{model}[/{id}], lists as pages of {timestamp, items}), answered on the UI dispatcher.
    /// </summary>
    internal class MelsanorWebServiceBackend : IMelsanorBackend
    {
        private readonly WebClient client = new WebClient();
        private string bearerToken;

        public MelsanorWebServiceBackend(MelsanorEnvironment environment)
        {
            client.ServiceUrl = ServiceUrl.For(environment);
            client.UserAgent = "EvvoLor";
            RequestPageSize = 100;
        }

        public string UserId { get { return client.UserId; } set { client.UserId = value; } }
        public string UserCountry { get { return client.UserCountry; } set { client.UserCountry = value; } }
        public int Timeout { get { return client.Timeout; } set { client.Timeout = value; } }
        public int RequestPageSize { get; set; }

        public string BearerToken
        {
            get { return bearerToken; }
            set
            {
                bearerToken = value;
                client.AuthenticationHeader = string.IsNullOrEmpty(value) ? null : "Bearer " + value;
            }
        }

        /// <summary>Milliseconds since 1970 (UTC), the form of the service's times.</summary>
        public static long Timestamp()
        {
            return DateTimeOffset.UtcNow.ToUnixTimeMilliseconds();
        }

        public void Register<T>(MelsanorRequestHandle handle, T localObject, Action<MelsanorResponse<T>> callback) where T : MelsanorObject, new()
        {
            if (localObject.clientId == null)
                localObject.clientId = Guid.NewGuid().ToString();
            Send(handle, Method.POST, Path<T>(null), localObject, r => callback(ToObject<T>(r)));
        }

        public void Register<T>(MelsanorRequestHandle handle, List<T> localObjects, Action<MelsanorMultiCreateResponse<T>> callback) where T : MelsanorObject, new()
        {
            foreach (var o in localObjects)
                if (o.clientId == null)
                    o.clientId = Guid.NewGuid().ToString();
            Send(handle, Method.POST, Path<T>("batch"), localObjects, r =>
            {
                var response = new MelsanorMultiCreateResponse<T>(r);
                if (r.Status == MelsanorResponseStatus.Completed)
                    response.Data = MelsanorJsonConverter.Deserialize<List<T>>(r.ResponseData);
                callback(response);
            });
        }

        public void RetrieveAll<T>(MelsanorRequestHandle handle, Action<MelsanorListResponse<T>> callback, FilterOptions filter) where T : MelsanorObject, new()
        {
            RetrieveAllSince<T>(handle, callback, filter, 0);
        }

        /// <summary>All objects changed after the given service time, page by page, as one list.</summary>
        public void RetrieveAllSince<T>(MelsanorRequestHandle handle, Action<MelsanorListResponse<T>> callback, FilterOptions filter, long since) where T : MelsanorObject, new()
        {
            var all = new MelsanorListResponse<T>();
            RetrieveEachPage<T>(handle, page =>
            {
                all.Data.AddRange(page.Data);
                all.Timestamp = page.Timestamp;
            }, ok =>
            {
                if (ok)
                {
                    all.Status = MelsanorResponseStatus.Completed;
                    callback(all);
                }
            }, filter, since, error => callback(new MelsanorListResponse<T>(error)));
        }

        public void RetrieveEachPage<T>(MelsanorRequestHandle handle, Action<MelsanorListResponse<T>> pageCallback, Action<bool> doneCallback, FilterOptions filter, long since) where T : MelsanorObject, new()
        {
            RetrieveEachPage(handle, pageCallback, doneCallback, filter, since, null);
        }

        private void RetrieveEachPage<T>(MelsanorRequestHandle handle, Action<MelsanorListResponse<T>> pageCallback, Action<bool> doneCallback, FilterOptions filter, long since, Action<MelsanorResponse> onError, int offset = 0) where T : MelsanorObject, new()
        {
            string query = "?since=" + since + "&offset=" + offset + "&limit=" + RequestPageSize;
            if ((filter & FilterOptions.Deleted) != 0)
                query += "&deleted=true";
            if ((filter & FilterOptions.ChildOfParent) != 0)
                query += "&parentType=" + Uri.EscapeDataString(MelsanorClient.parentFilterType ?? "") + "&parentId=" + Uri.EscapeDataString(MelsanorClient.parentFilterId ?? "");
            if ((filter & FilterOptions.UseAccessKey) != 0)
                query += "&accessKey=" + Uri.EscapeDataString(MelsanorClient.accessKeyFilterId ?? "");
            Send(handle, Method.GET, Path<T>(null) + query, null, r =>
            {
                if (r.Status != MelsanorResponseStatus.Completed)
                {
                    if (onError != null)
                        onError(r);
                    doneCallback(false);
                    return;
                }
                var page = MelsanorJsonConverter.Deserialize<MelsanorPage<T>>(r.ResponseData);
                var response = new MelsanorListResponse<T>(r) { Data = page.items ?? new List<T>(), Timestamp = page.timestamp };
                int count = response.Data.Count;
                pageCallback(response);
                if (RequestPageSize > 0 && count >= RequestPageSize)
                    RetrieveEachPage(handle, pageCallback, doneCallback, filter, since, onError, offset + count);
                else
                    doneCallback(true);
            });
        }

        public void RetrieveById<T>(MelsanorRequestHandle handle, string id, Action<MelsanorResponse<T>> callback, FilterOptions filter = FilterOptions.None) where T : MelsanorObject, new()
        {
            string path = (filter & FilterOptions.UseAccessKey) != 0 ? Path<T>(null) + "?accessKey=" + Uri.EscapeDataString(id) : Path<T>(id);
            Send(handle, Method.GET, path, null, r => callback(ToObject<T>(r)));
        }

        public void Update<T>(MelsanorRequestHandle handle, T localObject, Action<MelsanorResponse<T>> callback) where T : MelsanorObject, new()
        {
            Send(handle, Method.PUT, Path<T>(localObject.id), localObject, r => callback(ToObject<T>(r)));
        }

        public void Delete<T>(MelsanorRequestHandle handle, T localObject, Action<MelsanorResponse> callback) where T : MelsanorObject, new()
        {
            Send(handle, Method.DELETE, Path<T>(localObject.id), null, r => callback(new MelsanorResponse(r)));
        }

        public void DeleteUserData<T>(MelsanorRequestHandle handle, Action<MelsanorResponse> callback) where T : MelsanorObject, new()
        {
            Send(handle, Method.DELETE, Path<T>(null), null, r => callback(new MelsanorResponse(r)));
        }

        public void AddToCollection<T>(MelsanorRequestHandle handle, Collection collection, T localObject, Action<MelsanorResponse<T>> callback) where T : MelsanorObject, new()
        {
            Send(handle, Method.PUT, MemberPath(collection, localObject), localObject, r => callback(ToObject<T>(r)));
        }

        public void RemoveFromCollection<T>(MelsanorRequestHandle handle, Collection collection, T localObject, Action<MelsanorResponse<T>> callback) where T : MelsanorObject, new()
        {
            Send(handle, Method.DELETE, MemberPath(collection, localObject), null, r => callback(ToObject<T>(r)));
        }

        private static string Path<T>(string id)
        {
            string path = MelsanorObject.MelsanorTypeName(typeof(T));
            return id == null ? path : path + "/" + Uri.EscapeDataString(id);
        }

        private static string MemberPath<T>(Collection collection, T member) where T : MelsanorObject
        {
            return "collection/" + Uri.EscapeDataString(collection.formatId()) + "/" + Path<T>(member.id);
        }

        private static MelsanorResponse<T> ToObject<T>(HttpResponse r)
        {
            var response = new MelsanorResponse<T>(r);
            if (r.Status == MelsanorResponseStatus.Completed && !string.IsNullOrEmpty(r.ResponseData))
                response.Data = MelsanorJsonConverter.Deserialize<T>(r.ResponseData);
            return response;
        }

        private void Send(MelsanorRequestHandle handle, Method method, string path, object payload, Action<HttpResponse> callback)
        {
            var request = client.CreateWebRequest(method, client.ServiceUrl + path);
            if (payload != null)
                request.Payload = MelsanorJsonConverter.Serialize(payload);
            if (handle != null)
                handle.Add(request);
            client.ExecuteAsync(request, callback);
        }
    }
}
