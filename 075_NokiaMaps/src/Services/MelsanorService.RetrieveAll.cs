/*
 * Runs three asynchronous Melsanor client requests: fetching all favorites, synchronizing
 * collection changes, and fetching all collections. Each one guards its own TaskCompletionSource
 * handle with a lock, so a caller that arrives while a request is still running awaits that
 * request instead of starting another. Results are written into the shared dictionaries
 * favoritesDict, favoritesKeysDict and collectionsDict, reported through the favoritesUpdated or
 * collectionsUpdated events, and then set on the handle for any waiting callers. If a handle's
 * task has been canceled by the time the response arrives, the result reports AccountConflict and
 * the handle is left untouched.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using EvvoLor;
using EvvoLor.Async;
using EvvoLor.DataModel;

namespace Nokia.Maps.Services
{
    /// <summary>
    /// This class is responsible for communication with the Melsanor service - syncing all/multiple collection and all their favorites.
    /// </summary>
    public partial class MelsanorService : IApplicationService, INotifyPropertyChanged, IMelsanorManager
    {
        /// <summary>
        /// Returns null without contacting anything when MelsanorClient is null. Otherwise the
        /// caller either starts the request or shares the one already running.
        /// </summary>
        private async Task<MelsanorResultArgs> RetrieveAllFavorites()
        {
            if (this.MelsanorClient != null)
            {
                bool requestInProcess = false;
                // The check and the creation of a new handle happen under one lock, so two callers
                // racing in here cannot both start a request. The loser sees the unfinished handle
                // and joins it instead.
                lock (retrieveFavoritesLock)
                {
                    if (this.retrieveFavoritesHandle != null && !this.retrieveFavoritesHandle.Task.IsFinished())
                    {
                        requestInProcess = true;
                    }
                    else
                    {
                        this.retrieveFavoritesHandle = new TaskCompletionSource<MelsanorResultArgs>();
                    }
                }

                if (requestInProcess)
                {
                    // A joining caller gets the same args object as the starting caller, or the
                    // same exception if the request failed. If the handle was canceled, awaiting
                    // it throws a TaskCanceledException.
                    return await this.retrieveFavoritesHandle.Task;
                }

                // The busy flag is set only by the caller that actually starts the request. It is
                // cleared again on both the normal path and the exception path.
                MelsanorService.Current.IsRetrievingFavorites = true;

                try
                {
                MelsanorListResponse<FavoritePlace> response = await this.MelsanorClient.RetrieveAllAsync<FavoritePlace>();
                MelsanorResultArgs args = null;
                // The order of checks matters. An aborted response is reported as SyncAborted even
                // if the handle was canceled, and cancellation is checked before Ok so that a
                // canceled request never writes into the favorites dictionaries.
                if (response.Status == MelsanorResponseStatus.Aborted)
                {
                    args = new MelsanorResultArgs(CommunicationRequestType.FavoritesUpdated, true, string.Empty, MelsanorError.SyncAborted);
                }
                else if (this.retrieveFavoritesHandle.Task.IsCanceled)
                {
                    args = new MelsanorResultArgs(CommunicationRequestType.FavoritesUpdated, true, string.Empty, MelsanorError.AccountConflict);
                }
                else if (response.Status == MelsanorResponseStatus.Ok)
                {
                    // Collections must be loaded before favorites are tagged, because
                    // GetAllCollectionsForFavorite reads them.
                    if (!this.CollectionsFetched)
                        await this.UpdateCollectionsDictAsync();

                    // The query is lazy, so ToSearchResult runs during the foreach below, and
                    // favorites it converts to null are skipped by the Where filter.
                    IEnumerable<Entities.Place.SearchResult> searchResults = from favorite in response.Data select this.ToSearchResult(favorite);

                    foreach (Entities.Place.SearchResult searchResult in searchResults.Where(sr => sr != null))
                    {
                        searchResult.Collections = this.GetAllCollectionsForFavorite(searchResult);

                        // Both dictionaries are updated in place and never cleared here. Favorites
                        // already present but missing from this response stay in them, and
                        // existing keys are overwritten.
                        favoritesDict.AddOrUpdate(this.GetSearchResultKey(searchResult), searchResult);
                        // This maps FavoriteId to the same key used in favoritesDict, which allows
                        // a lookup by favorite id.
                        favoritesKeysDict.AddOrUpdate(searchResult.FavoriteId, this.GetSearchResultKey(searchResult));

                        this.HandleUnsortedState(searchResult, false);
                    }

                    this.FavoritesFetched = true;

                    // On success the error flag is false, the payload is null, and UnknownError
                    // fills the error field. The same pattern is used throughout this class.
                    args = new MelsanorResultArgs(CommunicationRequestType.FavoritesUpdated, false, null, MelsanorError.UnknownError);
                }
                else
                {
                    args = new MelsanorResultArgs(CommunicationRequestType.FavoritesUpdated, true, string.Empty, MelsanorError.InternalError);
                }

                MelsanorService.Current.IsRetrievingFavorites = false;

                // The event fires before the handle is completed, so subscribers are notified
                // before any joined callers get the result.
                if (this.favoritesUpdated != null)
                {
                    this.favoritesUpdated(this, args);
                }

                // Calling SetResult on a TaskCompletionSource whose task is already canceled
                // throws InvalidOperationException, so a canceled handle is skipped.
                if (!this.retrieveFavoritesHandle.Task.IsCanceled)
                {
                    this.retrieveFavoritesHandle.SetResult(args);
                }

                return args;
                }
                catch (Exception ex)
                {
                    MelsanorService.Current.IsRetrievingFavorites = false;
                    // TrySetException passes the failure on to joined callers, and it does not
                    // throw if the handle was already canceled. The exception is then rethrown to
                    // this caller as well.
                    this.retrieveFavoritesHandle.TrySetException(ex);
                    throw;
                }
            }

            return null;
        }

        /// <summary>
        /// Synchronizes all Melsanor collections with the Melsanor service - updating them and the posted POIs that are connected to those collections.
        /// This method calls the event registered with <see cref="CollectionsUpdated"/> when it is finished.
        /// </summary>
        /// <param name="forceUpdate">Whether to force an update of even the unchanged collections. <c>true</c> by default.</param>
        /// <returns>An event handler that contains the results of the operation.</returns>
        public async Task<MelsanorResultArgs> SyncAllCollections(bool forceUpdate = true)
        {

            //make sure we are not already syncing
            bool requestInProcess = false;
            // Uses the same single-flight pattern as the favorites request. Unlike that method, it
            // neither checks MelsanorClient for null nor sets a busy flag.
            lock (syncCollectionsLock)
            {
                if (this.syncCollectionsHandle != null && !this.syncCollectionsHandle.Task.IsFinished())
                {
                    requestInProcess = true;
                }
                else
                {
                    this.syncCollectionsHandle = new TaskCompletionSource<MelsanorResultArgs>();
                }
            }

            if (requestInProcess)
            {
                return await this.syncCollectionsHandle.Task;
            }


            try
            {
            MelsanorSynchronizeResponse<EvvoLor.DataModel.Collection> response = await this.MelsanorClient.SynchronizeAsync<EvvoLor.DataModel.Collection>();
            MelsanorResultArgs args = null;

            // After cancellation the response is discarded and no collection changes are applied.
            if (this.syncCollectionsHandle.Task.IsCanceled)
            {
                args = new MelsanorResultArgs(CommunicationRequestType.CollectionsSynchronized, true, string.Empty, MelsanorError.AccountConflict);
            }
            else
            {
                // If the status matches no case below, error stays UnknownError and the failure
                // branch further down still builds error args.
                MelsanorError error = MelsanorError.UnknownError;
                switch (response.Status)
                {
                    case MelsanorResponseStatus.Ok:
                        //for the CollectionsUpdated event we only want to return  added, deleted and updated
                        bool addedOrUpdatedOrRemoved = false;
                        List<Entities.Collection> added = new List<Entities.Collection>();
                        List<Entities.Collection> removed = new List<Entities.Collection>();
                        List<Entities.Collection> updated = new List<Entities.Collection>();

                        // Each of New, Deleted and Updated may be null or empty. Only a non-empty
                        // list counts as a change for the CollectionsUpdated event.
                        if (response.New != null)
                        {
                            if (response.New.Count > 0)
                            {
                                foreach (EvvoLor.DataModel.Collection collection in response.New)
                                {
                                    Entities.Collection mapsCollection = collection.ToMapsCollection();
                                    // An id that is already present is overwritten, the same as
                                    // for updated collections.
                                    this.collectionsDict.AddOrUpdate(mapsCollection.Id, mapsCollection);
                                    added.Add(mapsCollection);
                                }
                                addedOrUpdatedOrRemoved = true;
                            }
                        }

                        if (response.Deleted != null)
                        {
                            if (response.Deleted.Count > 0)
                            {
                                foreach (EvvoLor.DataModel.Collection collection in response.Deleted)
                                {
                                    Entities.Collection mapsCollection = collection.ToMapsCollection();
                                    // Deleted collections are removed by id. The converted object
                                    // is still kept so it can be reported to listeners.
                                    this.collectionsDict.Remove(mapsCollection.Id);
                                    removed.Add(mapsCollection);
                                }
                                addedOrUpdatedOrRemoved = true;
                            }
                        }

                        if (response.Updated != null)
                        {
                            if (response.Updated.Count > 0)
                            {
                                foreach (EvvoLor.DataModel.Collection collection in response.Updated)
                                {
                                    Entities.Collection mapsCollection = collection.ToMapsCollection();
                                    this.collectionsDict.AddOrUpdate(mapsCollection.Id, mapsCollection);
                                    updated.Add(mapsCollection);
                                }
                                addedOrUpdatedOrRemoved = true;
                            }
                        }

                        // This refresh runs after the changes above are applied, even when nothing
                        // changed, unless forceUpdate is false.
                        if (forceUpdate)
                        {
                            await this.UpdateCollectionsDictAsync();
                        }

                        // The event list concatenates added, removed and updated without telling
                        // them apart, while the returned args keep them separate. For example, 2
                        // new, 1 deleted and 0 updated give an event list of 3 and a
                        // MelsanorSyncedInfo holding 2, 1 and 0.
                        if (addedOrUpdatedOrRemoved && this.collectionsUpdated != null)
                        {
                            List<Nokia.Maps.Services.Entities.Collection> collectionsList = new List<Entities.Collection>();
                            collectionsList.AddRange(added);
                            collectionsList.AddRange(removed);
                            collectionsList.AddRange(updated);
                            this.collectionsUpdated(this, new MelsanorResultArgs(CommunicationRequestType.CollectionsUpdated, false, collectionsList, MelsanorError.UnknownError));
                        }

                        args = new MelsanorResultArgs(CommunicationRequestType.CollectionsSynchronized, false, new MelsanorSyncedInfo<Entities.Collection>(added, removed, updated), MelsanorError.UnknownError);

                        break;

                    case MelsanorResponseStatus.Timeout:
                        error = MelsanorError.SyncTimeout;
                        break;

                    case MelsanorResponseStatus.Aborted:
                        error = MelsanorError.SyncAborted;
                        break;

                    case MelsanorResponseStatus.Error:
                        error = MelsanorError.SyncFailed;
                        break;
                }

                // For Timeout, Aborted, Error or any unlisted status, the args carry the server's
                // ErrorMessage together with the mapped error.
                if (response.Status != MelsanorResponseStatus.Ok)
                {
                    args = new MelsanorResultArgs(CommunicationRequestType.CollectionsSynchronized, true, response.ErrorMessage, error);
                }
            }

            // As in the favorites request, a canceled handle cannot take a result, so SetResult is
            // skipped for it.
            if (!this.syncCollectionsHandle.Task.IsCanceled)
            {
                this.syncCollectionsHandle.SetResult(args);
            }

            return args;
            }
            catch (Exception ex)
            {
                // Changes already applied to collectionsDict before the exception stay in place.
                // The exception reaches both joined callers and this caller.
                this.syncCollectionsHandle.TrySetException(ex);
                throw;
            }
        }

        /// <summary>
        /// Retrieves all available Melsanor collections.
        /// </summary>
        /// <returns>An event handler that contains the results of the operation, including the success-state and the retrieved collections, if there were any.</returns>
        private async Task<MelsanorResultArgs> RetrieveAllCollectionsAsync()
        {
            // Uses the same single-flight pattern. Unlike the other two methods, exceptions from
            // the request are caught, so joined callers get error args rather than an exception
            // (unless the handle was canceled).
            bool requestInProcess = false;
            lock (retrieveCollectionsLock)
            {
                if (this.retrieveCollectionsHandle != null && !this.retrieveCollectionsHandle.Task.IsFinished())
                {
                    requestInProcess = true;
                }
                else
                {
                    this.retrieveCollectionsHandle = new TaskCompletionSource<MelsanorResultArgs>();
                }
            }

            if (requestInProcess)
            {
                return await this.retrieveCollectionsHandle.Task;
            }

            MelsanorService.Current.IsRetrievingCollections = true;

            MelsanorResultArgs args;
            try
            {
                MelsanorListResponse<EvvoLor.DataModel.Collection> response = await this.MelsanorClient.RetrieveAllAsync<EvvoLor.DataModel.Collection>();
                // A canceled handle means the response is ignored and collectionsDict is left as
                // it was.
                if (this.retrieveCollectionsHandle.Task.IsCanceled)
                {
                    args = new MelsanorResultArgs(CommunicationRequestType.CollectionsUpdated, true, string.Empty, MelsanorError.AccountConflict);
                }
                else if (response.Status == MelsanorResponseStatus.Ok)
                {
                    List<EvvoLor.DataModel.Collection> list = response.Data;
                    // A non-null list replaces the whole dictionary by clearing it first. A null
                    // list leaves the dictionary unchanged, yet CollectionsFetched is still set
                    // and success is reported.
                    if (list != null)
                    {
                        collectionsDict.Clear();

                        foreach (EvvoLor.DataModel.Collection collection in list)
                        {
                            var cc = collection.ToMapsCollection();
                            // If the response holds duplicate ids, the last one wins.
                            collectionsDict.AddOrUpdate(cc.Id, cc);
                        }
                    }

                    this.CollectionsFetched = true;
                    // The payload is read back through GetAllCollections after the refill, so it
                    // reflects the dictionary rather than the raw response.
                    args = new MelsanorResultArgs(CommunicationRequestType.CollectionsUpdated, false, this.GetAllCollections(), MelsanorError.UnknownError);
                }
                else
                {
                    args = new MelsanorResultArgs(CommunicationRequestType.CollectionsUpdated, true, "Error in background thread: Collections list", MelsanorError.SyncFailed);
                }
            }
            catch (Exception)
            {
                // Any exception becomes InternalError args, and execution then continues to the
                // flag reset, event and handle completion below.
                args = new MelsanorResultArgs(CommunicationRequestType.CollectionsUpdated, true, "Error in background thread: Collections list", MelsanorError.InternalError);
            }

            // This line is reached on every path, because the catch does not rethrow. That
            // guarantees the busy flag is cleared.
            MelsanorService.Current.IsRetrievingCollections = false;
            // This event fires for every outcome, failures and cancellation included.
            // SyncAllCollections, by contrast, raises it only when something changed.
            if (this.collectionsUpdated != null)
            {
                this.collectionsUpdated(this, args);
            }

            if (!this.retrieveCollectionsHandle.Task.IsCanceled)
            {
                this.retrieveCollectionsHandle.SetResult(args);
            }

            return args;
        }
    }
}
