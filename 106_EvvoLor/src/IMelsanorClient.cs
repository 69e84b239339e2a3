using System.Collections.Generic;
using System.ComponentModel;
using EvvoLor.DataModel;
using System;
namespace EvvoLor
{
    public interface IMelsanorClient
    {

        #region Properties

        /// <summary>
        /// Sets or gets the Bearer Token used to access the MELSANOR service.
        /// </summary>
        string BearerToken { get; set; }

        /// <summary>
        /// Sets or gets the request timeout. 
        /// </summary>
        int Timeout { get; set; }

        /// <summary>
        /// Gets the pending asynchronous HTTP requests in queue.
        /// </summary>
        int PendingRequests { get; }

        /// <summary>
        /// Gets or sets the current user's country.
        /// </summary>
        string UserCountry { get; set; }

        /// <summary>
        /// Gets or sets the current user's Id. 
        /// </summary>
        string UserId { get; set; }

        #endregion

        #region Events

        /// <summary>
        /// Event raised on change in any of the Melsanor Client Property values.
        /// </summary>
        event PropertyChangedEventHandler PropertyChanged;

        #endregion

        #region Methods
 
        /// <summary>
        /// Adds a local MelsanorObject to a collection on local storage and server storage.
        /// </summary>
        /// <typeparam name="T">Type of the Melsanor object.</typeparam>
        /// <param name="collection">The collection to which the object is added.</param>
        /// <param name="localObject">The local MelsanorObject.</param>
        /// <param name="callback">The callback invoked when the operation completes.</param>
        /// <param name="scope">The scope of the operation. It can be LocalScope, AutomaticScope or RemoteScope.</param>
        /// <returns>The MelsanorRequestHandle object instance returned by the method, which can be used for cancelling the operation.</returns>
        MelsanorRequestHandle AddToCollection<T>(Collection collection, T localObject, Action<MelsanorResponse<T>> callback, OperationScope scope = OperationScope.AutomaticScope) where T : MelsanorObject, new();

        /// <summary>
        /// Counts the local instances of the specified type the user has created.
        /// </summary>
        /// <typeparam name="T">The type of the MELSANOR object.</typeparam>
        /// <returns>The count of the local instances of the specified type.</returns>
        int Count<T>() where T : MelsanorObject, new();

        /// <summary>
        /// Deletes the local and remote copy of an instance belonging to a user.
        /// </summary>
        /// <typeparam name="T">The type of the MELSANOR object.</typeparam>
        /// <param name="localObject">The object to be deleted on local storage and service storage.</param>
        /// <param name="callback">The callback invoked when the operation completes.</param>
        /// <param name="scope">The scope of the operation. It can be LocalScope, AutomaticScope or RemoteScope.</param>
        /// <returns>The MelsanorRequestHandle object instance returned by the method, which can be used for cancelling the operation.</returns>
        MelsanorRequestHandle Delete<T>(T localObject, Action<MelsanorResponse> callback, OperationScope scope = OperationScope.AutomaticScope) where T : MelsanorObject, new();

        /// <summary>
        /// Delete all instances of a particular type for a user.
        /// </summary>
        /// <typeparam name="T">The type of the MELSANOR object.</typeparam>
        /// <param name="callback">The callback invoked when the operation completes.</param>
        /// <param name="scope">The scope of the operation. It can be LocalScope, AutomaticScope or RemoteScope.</param>
        /// <returns>The MelsanorRequestHandle object instance returned by the method, which can be used for cancelling the operation.</returns>
        MelsanorRequestHandle DeleteUserData<T>(Action<MelsanorResponse> callback, OperationScope scope = OperationScope.AutomaticScope) where T : MelsanorObject, new();


        /// <summary>
        /// Retrieves an instance given its local Id.
        /// </summary>
        /// <typeparam name="T">The type of the MelsanorObject.</typeparam>
        /// <param name="localId">The Id of the object in local Storage.</param>
        /// <returns>The MelsanorObject instance.</returns>
        T LocalMelsanorObject<T>(int localId) where T : MelsanorObject, new();

        /// <summary>
        /// Registers a collection of local MelsanorObjects. 
        /// </summary>
        /// <typeparam name="T">The type of the MELSANOR objects.</typeparam>
        /// <param name="localObjects">The collection of local MELSANOR objects to be registered on local storage and service storage.</param>
        /// <param name="callback">The callback invoked when the operation completes.</param>
        /// <param name="scope">The scope of the operation. It can be LocalScope, AutomaticScope or RemoteScope.</param>
        /// <returns>The MelsanorRequestHandle object instance returned by the method, which can be used for cancelling the operation.</returns>
        MelsanorRequestHandle Register<T>(List<T> localObjects, Action<MelsanorMultiCreateResponse<T>> callback, OperationScope scope = OperationScope.AutomaticScope) where T : MelsanorObject, new();


        /// <summary>
        /// Registers a local MelsanorObject on local storage and server storage.
        /// </summary>
        /// <typeparam name="T">The type of the MELSANOR object.</typeparam>
        /// <param name="localObject">The local MELSANOR object to be registered on local storage and service storage.</param>
        /// <param name="callback">The callback invoked when the operation completes.</param>
        /// <param name="scope">The scope of the operation. It can be LocalScope, AutomaticScope or RemoteScope.</param>
        /// <returns>The MelsanorRequestHandle object instance returned by the method, which can be used for cancelling the operation.</returns>
        MelsanorRequestHandle Register<T>(T localObject, Action<MelsanorResponse<T>> callback, OperationScope scope = OperationScope.AutomaticScope) where T : MelsanorObject, new();

        /// <summary>
        /// Removes an object from a collection on local storage and server storage.
        /// </summary>
        /// <typeparam name="T">Type of the MelsanorObject.</typeparam>
        /// <param name="collection">The collection from which the object is removed.</param>
        /// <param name="localObject">The object to be removed from Collection.</param>
        /// <param name="callback">The callback invoked when the operation completes.</param>
        /// <param name="scope">The scope of the operation. It can be LocalScope, AutomaticScope or RemoteScope.</param>
        /// <returns>The MelsanorRequestHandle object instance returned by the method, which can be used for cancelling the operation.</returns>
        MelsanorRequestHandle RemoveFromCollection<T>(Collection collection, T localObject, Action<MelsanorResponse<T>> callback, OperationScope scope = OperationScope.AutomaticScope) where T : MelsanorObject, new();

        /// <summary>
        /// Retrieves all instances of the type for the user from local storage and server storage.
        /// </summary>
        /// <typeparam name="T">The type of the MELSANOR objects.</typeparam>
        /// <param name="callback">The callback invoked when the operation completes.</param>
        /// <param name="scope">The scope of the operation. It can be LocalScope, AutomaticScope or RemoteScope.</param>
        /// <returns>The MelsanorRequestHandle object instance returned by the method, which can be used for cancelling the operation.</returns>
        MelsanorRequestHandle RetrieveAll<T>(Action<MelsanorListResponse<T>> callback, OperationScope scope = OperationScope.AutomaticScope) where T : MelsanorObject, new();

        /// <summary>
        /// Retrieves the MELSANOR objects of the type that are shared with the user, regardless of the objects' ownership.
        /// </summary>
        /// <typeparam name="T">The type of the MELSANOR objects.</typeparam>
        /// <param name="callback">The callback invoked when the operation completes.</param>
        /// <returns>The MelsanorRequestHandle object instance returned by the method, which can be used for cancelling the operation.</returns>
        MelsanorRequestHandle RetrieveShared<T>(Action<MelsanorListResponse<T>> callback) where T : MelsanorObject, new();

        /// <summary>
        /// Retrieves an instance by its Id from local storage or server storage.
        /// </summary>
        /// <typeparam name="T">The type of the MELSANOR object.</typeparam>
        /// <param name="id">The Id of the service object.</param>
        /// <param name="callback">The callback invoked when the operation completes.</param>
        /// <param name="scope">The scope of the operation. It can be LocalScope, AutomaticScope or RemoteScope.</param>
        /// <returns>The MelsanorRequestHandle object instance returned by the method, which can be used for cancelling the operation.</returns>
        MelsanorRequestHandle RetrieveById<T>(string id, Action<MelsanorResponse<T>> callback, OperationScope scope = OperationScope.AutomaticScope) where T : MelsanorObject, new();

        /// <summary>
        /// Retrieves all the objects in a specified collection from local storage.
        /// </summary>
        /// <typeparam name="T">Type of the local MelsanorObject.</typeparam>
        /// <param name="collection">The collection to retrieve.</param>
        /// <returns>The list of local MELSANOR object references.</returns>
        List<T> RetrieveCollectionMembers<T>(Collection collection) where T : MelsanorObject, new();

        /// <summary>
        /// Retrieves the collections that the object belongs to from local storage.
        /// </summary>
        /// <typeparam name="T">The type of the local MELSANOR Object.</typeparam>
        /// <param name="localObject">The object whose collections needs to be retrieved from local storage.</param>
        /// <returns>The list of all collections of an object.</returns>
        List<Collection> RetrieveCollections<T>(T localObject) where T : MelsanorObject, new();
        /// <summary>
        /// Update an object on local storage and service storage
        /// </summary>
        /// <typeparam name="T">Type of the local MelsanorObject.</typeparam>
        /// <param name="localObject">The local object to be updated.</param>
        /// <param name="callback">The callback invoked when the operation completes.</param>
        /// <param name="scope">The scope of the operation. It can be LocalScope, AutomaticScope or RemoteScope.</param>
        /// <returns>The MelsanorRequestHandle object instance returned by the method, which can be used for cancelling the operation.</returns>
        MelsanorRequestHandle Update<T>(T localObject, Action<MelsanorResponse<T>> callback, OperationScope scope = OperationScope.AutomaticScope) where T : MelsanorObject, new();

        /// <summary>
        /// This api gets all the MelsanorObjects of the given type that are modified since the last sync.
        /// </summary>
        /// <typeparam name="T">Type of the MelsanorObject.</typeparam>
        /// <param name="callback">The callback invoked when the operation completes.</param>
        /// <returns>The MelsanorRequestHandle object instance returned by the method, which can be used for cancelling the operation.</returns>
        MelsanorRequestHandle Synchronize<T>(Action<MelsanorSynchronizeResponse<T>> callback) where T : MelsanorObject, new();

        /// <summary>
        /// This api gets all the MelsanorObjects of the given type that belongs to a parent type and Id
        /// </summary>
        /// <typeparam name="T">Type of the MelsanorObject.</typeparam>
        /// <param name="parentType">The type of the MelsanorObject to which the MelsanorObjects belongs.</param>
        /// <param name="parentId">The MelsanorObject from which MelsanorObjects can be retrieved.</param>
        /// <param name="callback">The callback invoked when the operation completes.</param>
        /// <param name="scope">The scope of the operation. It can be LocalScope, AutomaticScope or RemoteScope.</param>
        /// <returns>The MelsanorRequestHandle object instance returned by the method, which can be used for cancelling the operation.</returns>
        MelsanorRequestHandle RetrieveChildren<T>(string parentType, string parentId, Action<MelsanorListResponse<T>> callback, OperationScope scope = OperationScope.AutomaticScope) where T : MelsanorObject, new();

        /// <summary>
        /// This api gets all the MelsanorObjects of the given type that belongs to a collection that is shared using a Collection Access Key Id
        /// </summary>
        /// <typeparam name="T">Type of the MelsanorObject.</typeparam>
        /// <param name="accessKeyId">The access key used to retrieve the collection.</param>
        /// <param name="callback">The callback invoked when the operation completes.</param>
        /// <param name="scope">The scope of the operation. It can be LocalScope, AutomaticScope or RemoteScope.</param>
        /// <returns>The MelsanorRequestHandle object instance returned by the method, which can be used for cancelling the operation.</returns>
        MelsanorRequestHandle RetrieveCollectionMembersUsingAccessKey<T>(string accessKeyId, Action<MelsanorListResponse<T>> callback, OperationScope scope = OperationScope.AutomaticScope) where T : MelsanorObject, new();

        /// <summary>
        /// This api gets the specific MelsanorObject instance that is shared using a given access key Id
        /// </summary>
        /// <typeparam name="T">Type of the MelsanorObject.</typeparam>
        /// <param name="accessKeyId">The access key used to retrieve the instance.</param>
        /// <param name="callback">The callback invoked when the operation completes.</param>
        /// <param name="scope">The scope of the operation. It can be LocalScope, AutomaticScope or RemoteScope.</param>
        /// <returns>The MelsanorRequestHandle object instance returned by the method, which can be used for cancelling the operation.</returns>
        MelsanorRequestHandle RetrieveUsingAccessKey<T>(string accessKeyId, Action<MelsanorResponse<T>> callback, OperationScope scope = OperationScope.AutomaticScope) where T : MelsanorObject, new();
        #endregion

    }
}
