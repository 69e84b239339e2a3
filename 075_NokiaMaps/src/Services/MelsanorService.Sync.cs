/*
 * Synchronizes the local favorites and collections caches with the remote Melsanor service and
 * reports the outcome through events. Sync is reached through IMelsanorManager.WaitSync. It copies
 * the signed-in account's id, token and country onto MelsanorClient, runs the collections sync and
 * then SynchronizeFavoritesDictAsync, and raises CollectionsSyncComplete, FavoritesSyncComplete
 * and, when favorites changed, FavoritesChanged. Sync and the favorites sync each keep a
 * lock-guarded TaskCompletionSource, so a caller arriving while one is running awaits that running
 * task instead of starting another. The favorites delta is applied to favoritesDict,
 * favoritesKeysDict and the unsorted set, and is reported as a MelsanorSyncedInfo.
 */
using Nokia.Maps.Services.Entities;
using Nokia.Maps.Services.Entities.Place;
using Nokia.Notifications;
using Nokia.OneWorld.Client;
using EvvoLor;
using EvvoLor.Async;
using EvvoLor.DataModel;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.Serialization.Json;
using System.Threading.Tasks;
using System.Windows;

namespace Nokia.Maps.Services
{
    /// <summary>
    /// Class implementation melsanorService.
    /// </summary>       
    public partial class MelsanorService : IApplicationService, System.ComponentModel.INotifyPropertyChanged, IMelsanorManager
    {
        #region Private methods

        /// <summary>
        /// Turns the server's favorites delta into a MelsanorResultArgs whose Data, on success, is
        /// a MelsanorSyncedInfo of SearchResult items. Account and server failures come back as
        /// results with Failed set rather than as exceptions. Exceptions from the client also fault
        /// the shared handle, so waiting callers see them too.
        /// </summary>
        private async Task<MelsanorResultArgs> SynchronizeFavoritesDictAsync(bool forceListUpdate)
        {
            bool cancel = false;
            lock (this.syncFavoritesLock)
            {
                // The busy check and the creation of a new handle happen under one lock, so two
                // callers cannot both start a sync. A handle counts as busy until IsFinished
                // reports it done.
                if (this.syncFavoritesHandle != null && !this.syncFavoritesHandle.Task.IsFinished())
                {
                    cancel = true;
                }
                else
                {
                    this.syncFavoritesHandle = new TaskCompletionSource<MelsanorResultArgs>();
                }
            }

            if (cancel)
            {
                // A second caller makes no request of its own and receives the same result,
                // cancellation or exception as the sync already running.
                return await this.syncFavoritesHandle.Task;
            }

            try
            {
            MelsanorSynchronizeResponse<FavoritePlace> syncedResult = await MelsanorClient.SynchronizeAsync<FavoritePlace>();

            MelsanorResultArgs result;

            // Account problems end the sync as a failed result with the matching MelsanorError,
            // before any local dictionary is touched.
            if(syncedResult.Status == MelsanorResponseStatus.UserNotActivated || syncedResult.Status == MelsanorResponseStatus.UserNotFound
                || syncedResult.Status == MelsanorResponseStatus.UserTokenInvalid)
            {
                // For example UserNotFound maps to MelsanorError.UserNotFound; the only other
                // status that can reach the last choice is UserTokenInvalid.
                int errorCode = syncedResult.Status == MelsanorResponseStatus.UserNotActivated ? (int)MelsanorError.UserNotActivated :
                    (syncedResult.Status == MelsanorResponseStatus.UserNotFound ? (int)MelsanorError.UserNotFound : (int)MelsanorError.UserTokenInvalid);

                result = new MelsanorResultArgs(CommunicationRequestType.FavoritesSynchronized, true, syncedResult.ErrorMessage, (MelsanorError)errorCode);
            }

            //sync has been cancelled
            else if(this.syncFavoritesHandle.Task.IsCanceled)
            {                
                // If the handle was cancelled while the server call was pending, the delta is
                // discarded and AccountConflict is reported.
                result = new MelsanorResultArgs(CommunicationRequestType.CollectionsSynchronized, true, string.Empty, MelsanorError.AccountConflict);
            }

            else if (syncedResult.Status == MelsanorResponseStatus.Ok)
            {                
                // Only this Ok path records the sync time, so failed or cancelled syncs keep the
                // previous value.
                this.SaveLastSuccessfulSync(DateTime.Now);

                var itemsAdded = new List<SearchResult>();
                var itemsRemoved = new List<SearchResult>();
                var itemsUpdated = new List<SearchResult>();

                // apply deleted
                foreach (var favorite in syncedResult.Deleted)
                {
                    // Deletions are applied first and only for places present locally. Each one is
                    // removed from all three dictionaries, with favoritesKeysDict keyed by
                    // FavoriteId.
                    if (this.IsInFavoritesDict(favorite))
                    {
                        string key = this.GetFavoritePlaceKey(favorite);
                        var searchResult = favoritesDict[key];
                        this.favoritesKeysDict.Remove(searchResult.FavoriteId);
                        this.favoritesDict.Remove(key);
                        this.unsortedFavoritesDict.Remove(key);
                        itemsRemoved.Add(searchResult);
                    }
                }

                // apply new
                foreach (var favorite in syncedResult.New)
                {
                    var newItem = ToSearchResult(favorite);
                    if (newItem != null)
                    {
                        // Entries already present or with a FavoriteId of zero or less are
                        // skipped; Dictionary.Add throws on a key that is already present.
                        if (!this.IsInFavoritesDict(newItem) && newItem.FavoriteId > 0)
                        {
                            newItem.Collections = GetAllCollectionsForFavorite(newItem);
                            // favoritesDict maps the place key to the item and favoritesKeysDict
                            // maps the FavoriteId back to that key, so either lookup can reach the
                            // other.
                            this.favoritesDict.Add(this.GetSearchResultKey(newItem), newItem);
                            this.favoritesKeysDict.Add(newItem.FavoriteId, this.GetSearchResultKey(newItem));
                            this.HandleUnsortedState(newItem, true);
                            itemsAdded.Add(newItem);
                        }
                    }
                }

                // apply updated
                foreach (var updated in syncedResult.Updated)
                {
                    if (this.IsInFavoritesDict(updated))
                    {
                        string key = this.GetFavoritePlaceKey(updated);
                        var searchResult = favoritesDict[key];
                        var updatedCollections = GetAllCollectionsForFavorite(searchResult);
                        // True only when the favorite had at least one collection and now has
                        // none. For example, collections {3, 5} becoming empty gives true, while
                        // {3} becoming {5} gives false.
                        bool collectionIdsChanged = searchResult.Collections != null && searchResult.Collections.Any() && (updatedCollections == null || !updatedCollections.Any());
                        searchResult.Collections = updatedCollections;
                        searchResult.FavoriteTitle = updated.name;
                        this.HandleUnsortedState(searchResult, collectionIdsChanged);
                        itemsUpdated.Add(searchResult);
                    }
                }

                // With forceListUpdate, the full favorites list is fetched again after the delta
                // has been applied.
                if (forceListUpdate)
                {
                    this.RetrieveAllFavorites();
                }

                // On success Failed is false and the error code is UnknownError; Sync decides
                // success from Failed alone.
                result = new MelsanorResultArgs(CommunicationRequestType.FavoritesSynchronized, false, new MelsanorSyncedInfo<SearchResult>(itemsAdded, itemsRemoved, itemsUpdated), MelsanorError.UnknownError);
            }
            else
            {
                result = new MelsanorResultArgs(CommunicationRequestType.FavoritesSynchronized, true, syncedResult.ErrorMessage, MelsanorError.UnknownError);
            }

            // A cancelled handle cannot take a result, so SetResult is only called while it is
            // still open. This caller gets the result either way.
            if(!syncFavoritesHandle.Task.IsCanceled)
                syncFavoritesHandle.SetResult(result);

            return result;
            }
            catch (Exception ex)
            {
                // Faulting the handle releases the callers waiting on it before the exception is
                // rethrown to this caller.
                this.syncFavoritesHandle.TrySetException(ex);
                throw;
            }
        }
        #endregion
        
        /// <summary>
        /// Marks the service as syncing and loads collections and then favorites if they have not
        /// been fetched yet. Only then does it run the delta sync, so the delta lands on filled
        /// dictionaries.
        /// </summary>
        async Task<bool> IMelsanorManager.WaitSync(bool forceListUpdate)
        {
            this.IsSyncing = true;

            if (!this.CollectionsFetched)
            {
                await this.UpdateCollectionsDictAsync();
            }

            if (!FavoritesFetched)
            {
                await this.RetrieveAllFavorites();
            }

            return await this.Sync(forceListUpdate);
        }
        
        /// <summary>
        /// Uses the same single-run pattern as the favorites sync, but with syncLock and
        /// syncHandle. Returns true only when both the collections sync and the favorites sync
        /// succeed.
        /// </summary>
        private async Task<bool> Sync(bool forceListUpdate)
        {            
            bool cancel = false;
            lock (this.syncLock)
            {
                if (this.syncHandle != null && !this.syncHandle.Task.IsFinished())
                {
                    cancel = true;
                }
                else
                {
                    this.syncHandle = new TaskCompletionSource<bool>();
                }
            }

            if (cancel) return await this.syncHandle.Task;

            // Without a signed-in account or a client no request is made, and the handle is
            // completed with false so concurrent waiters also get false.
            if (AccountService.Current.AccountInfo == null || this.MelsanorClient == null)
            {
                this.syncHandle.TrySetResult(false);
                return false;
            }
            else
            {
                try
                {
                // Credentials are copied onto the client on every run, so any account or token
                // change since the last sync is used.
                MelsanorClient.UserId = AccountService.Current.AccountInfo.AccountId;
                MelsanorClient.BearerToken = AccountService.Current.OAuthToken;
                MelsanorClient.UserCountry = AccountService.Current.AccountInfo.Country;
                
                // Collections are synchronized before favorites because the favorites sync reads
                // each favorite's collections through GetAllCollectionsForFavorite.
                MelsanorResultArgs collectionsResult = await this.SynchronizeCollectionsDictAsync(forceListUpdate);
                
                MelsanorResultArgs favoritesResult = await this.SynchronizeFavoritesDictAsync(forceListUpdate);

                bool success = false;

                // IsSyncing is cleared before the completion events are raised, so handlers
                // already see the finished state.
                IsSyncing = false;
                if (this.CollectionsSyncComplete != null)
                {
                    this.CollectionsSyncComplete(this, collectionsResult);
                }

                if (this.FavoritesSyncComplete != null)
                {
                    this.FavoritesSyncComplete(this, favoritesResult);
                }

                success = !favoritesResult.Failed && !collectionsResult.Failed;
                // The shared handle is completed before FavoritesChanged fires, so waiters are
                // released whatever the change handlers do.
                if (!this.syncHandle.Task.IsCanceled)
                    this.syncHandle.SetResult(success);

                if (!favoritesResult.Failed && favoritesResult.Data is MelsanorSyncedInfo<SearchResult>)
                {
                    var syncedInfo = favoritesResult.Data as MelsanorSyncedInfo<SearchResult>;
                    // FavoritesChanged is raised only when at least one of the three lists is
                    // non-empty. A sync with no server changes raises only the two completion
                    // events.
                    bool changed = (syncedInfo.ItemsAdded != null && syncedInfo.ItemsAdded.Count > 0)
                        || (syncedInfo.ItemsRemoved != null && syncedInfo.ItemsRemoved.Count > 0)
                        || (syncedInfo.ItemsUpdated != null && syncedInfo.ItemsUpdated.Count > 0);

                    if (changed && this.FavoritesChanged != null)
                    {
                        this.FavoritesChanged(this, new MelsanorResultArgs(CommunicationRequestType.FavoritesUpdated, false, syncedInfo, MelsanorError.UnknownError));
                    }
                }

                return success;
                }
                catch (Exception ex)
                {
                    this.syncHandle.TrySetException(ex);
                    throw;
                }
            }
        }

        /// <summary>
        /// Loads both dictionaries together when either one has not been fetched yet. Because it is
        /// async void, callers cannot await it or learn when it finishes.
        /// </summary>
        async void IMelsanorManager.WaitUpdateCollectionsAndFavoritesDictsAsync()
        {           
            if (!this.FavoritesFetched || !this.CollectionsFetched)
            {
                await this.UpdateCollectionsDictAsync();
                await this.RetrieveAllFavorites();
            }
        }

        /// <summary>
        /// Writes one collection that is already known locally to the server. On success it stores
        /// the collection back in collectionsDict with its new LastUpdated.
        /// </summary>
        private async Task<MelsanorResultArgs> SaveCollectionAsync(Entities.Collection collection)
        {
            // An id missing from collectionsDict fails at once with NotInList, and no request is
            // sent.
            if (!collectionsDict.ContainsKey(collection.Id))
            {
                return new MelsanorResultArgs(CommunicationRequestType.CollectionRenamed, true, collection, MelsanorError.NotInList);
            }
            
            EvvoLor.DataModel.Collection melsanorCollection = FetchMELSANORCollection(collection);

            // The same UTC time is used as the server timestamp and as LastUpdated, so the local
            // and remote values agree.
            var time = DateTime.UtcNow;
            melsanorCollection.updatedTime = time.DateTimeToMelsanorTimestamp();

            MelsanorResponse<EvvoLor.DataModel.Collection> response = await this.MelsanorClient.UpdateAsync(melsanorCollection);
                        
            MelsanorResultArgs result;

            if (response.Status == MelsanorResponseStatus.Ok)
            {
                collection.LastUpdated = time; // only way to get the updated time
                Helper.AddOrUpdate<int, Entities.Collection>(this.collectionsDict, collection.Id, collection);
                result = new MelsanorResultArgs(CommunicationRequestType.CollectionsUpdated, false, collection, MelsanorError.UnknownError);
            }
            else
            {
                // A failed update leaves collectionsDict and LastUpdated unchanged and carries the
                // server's error message as Data.
                result = new MelsanorResultArgs(CommunicationRequestType.CollectionsUpdated, true, response.ErrorMessage, MelsanorError.UnknownError);
            }

            return result;
        }
    }

    /// <summary>
    /// Class that represents the collction and favorites items that were added,
    /// removed or updated in connection with MELSANOR user login.
    /// </summary>    
    public class MelsanorSyncedInfo<T>
    {
        /// <summary>
        /// Constructs MelsanorSyncedInfo instance.
        /// </summary>
        /// <param name="itemsAdded">Collections or favorites that have been added.</param>
        /// <param name="itemsRemoved">Collections or favorites that have been removed.</param>
        /// <param name="itemsUpdated">Collections or favorites that have been updated.</param>
        public MelsanorSyncedInfo(IList<T> itemsAdded, IList<T> itemsRemoved, IList<T> itemsUpdated)
        {
            // Null arguments become empty lists, so the three properties are never null. The
            // private setters make the constructor the only place they are set.
            this.ItemsAdded = itemsAdded ?? new List<T>();
            this.ItemsRemoved = itemsRemoved ?? new List<T>();
            this.ItemsUpdated = itemsUpdated ?? new List<T>();
        }

        /// <summary>
        /// Collections or favorites that have been added.
        /// </summary>
        public IList<T> ItemsAdded
        {
            get; private set;
        }

        /// <summary>
        /// Collections or favorites that have been removed.
        /// </summary>
        public IList<T> ItemsRemoved
        {
            get; private set;
        }

        /// <summary>
        /// Collections or favorites that have been updated.
        /// </summary>
        public IList<T> ItemsUpdated
        {
            get; private set;
        }
    }
}
