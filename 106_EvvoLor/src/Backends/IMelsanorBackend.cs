/*
 * Declares the backend contract for storing and fetching MelsanorObject types. Every operation
 * takes a request handle and returns void, so callers get results only through the callback they
 * pass in. Each generic type parameter must derive from MelsanorObject and have a parameterless
 * constructor.
 */
using EvvoLor.DataModel;
using System.Collections.Generic;
namespace EvvoLor.Backends
{
    internal interface IMelsanorBackend
    {
        void Register<T>(MelsanorRequestHandle melsanorReqHandle, T localObject, System.Action<MelsanorResponse<T>> callback) where T : MelsanorObject, new();

        void Register<T>(MelsanorRequestHandle melsanorReqHandle, List<T> localObjects, System.Action<MelsanorMultiCreateResponse<T>> callback) where T : MelsanorObject, new();

        /// <summary>
        /// Only the two retrieval methods take FilterOptions, and its flags can be combined into
        /// one value.
        /// </summary>
        void RetrieveAll<T>(MelsanorRequestHandle melsanorReqHandle, System.Action<MelsanorListResponse<T>> callback, FilterOptions filter) where T : MelsanorObject, new();

        void RetrieveById<T>(MelsanorRequestHandle melsanorReqHandle, string id, System.Action<MelsanorResponse<T>> callback,FilterOptions filter) where T : MelsanorObject, new();

        void Update<T>(MelsanorRequestHandle melsanorReqHandle, T localObject, System.Action<MelsanorResponse<T>> callback) where T : MelsanorObject, new();
        /// <summary>
        /// Delete and DeleteUserData report through the non-generic MelsanorResponse rather than a
        /// typed one.
        /// </summary>
        void Delete<T>(MelsanorRequestHandle melsanorReqHandle, T localObject, System.Action<MelsanorResponse> callback) where T : MelsanorObject, new();

        void DeleteUserData<T>(MelsanorRequestHandle melsanorReqHandle,System.Action<MelsanorResponse> callback) where T : MelsanorObject, new();

        void AddToCollection<T>(MelsanorRequestHandle melsanorReqHandle, Collection collection, T localObject, System.Action<MelsanorResponse<T>> callback) where T : MelsanorObject, new();

        void RemoveFromCollection<T>(MelsanorRequestHandle melsanorReqHandle, Collection collection, T localObject, System.Action<MelsanorResponse<T>> callback) where T : MelsanorObject, new();
    }
}
