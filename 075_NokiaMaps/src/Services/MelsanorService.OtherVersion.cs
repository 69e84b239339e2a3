using EvvoLor;
using EvvoLor.DataModel;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO.IsolatedStorage;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using ArgumentException = System.ArgumentException;
using Collection = Nokia.Maps.Services.Entities.Collection;
using Nokia.Maps.Services.Entities;
using Nokia.Maps.Services.Entities.Place;
using Nokia.Maps.OneWorld;

namespace Nokia.Maps.Services
{
	// Moved unchanged out of MelsanorService.cs and left out of the build: members of another version of the
	// service, over a synchronous client API (Add, Update, Delete, RetrieveFavorites, AddToCollection, ...) that 106 does not have.
	public partial class MelsanorService
	{
		/// <summary>
		/// Fills the cached favorite's id and save date and the collection list of the passed-in
		/// result from the backend. A result with no key gets InvalidParameter; any other result,
		/// favorite or not, is reported as a success.
		/// </summary>
		public async Task<MelsanorResultArgs> CheckFavoriteStatusAsync(SearchResult result)
		{
			string resultKey = GetSearchResultKey(result);

			if (string.IsNullOrEmpty(resultKey))
			{
				return new MelsanorResultArgs(CommunicationRequestType.FavoriteStatusRetrieved, MelsanorError.InvalidParameter);
			}
			// Only a place already in favoritesDict can be updated; a place the backend knows but
			// the cache lacks is returned unchanged.
			SearchResult resultFromDict = favoritesDict.Keys.Contains(resultKey) ? favoritesDict[resultKey] : null;
			FavoritePlace favorite = FetchMELSANORFavorite(result);
			if (favorite != null && favorite.localId != 0 && resultFromDict != null)
			{
				resultFromDict.FavoriteId = favorite.localId;
				// The save date is copied only when the backend record shows an event, so a zero
				// secondsSinceEvent keeps the cached date.
				if (favorite.secondsSinceEvent != 0 && resultFromDict.FavoriteSaveDate != favorite.editDate)
				{
					resultFromDict.FavoriteSaveDate = favorite.editDate;
				}
				List<Collection> userCollections = await GetAllCollectionsForFavoriteAsync(result);

				// Unsorted is always appended to the list, even when the favorite also belongs to
				// user collections.
				userCollections.Add(CollectionsHelper.UnsortedCollection);
				result.Collections = userCollections;
			}
			return new MelsanorResultArgs(CommunicationRequestType.FavoriteStatusRetrieved, true, result);
		}

		/// <summary>
		/// For every user collection, a collection with no cached members goes through the remove
		/// path without a sync, and the others have their members added again. All of these run
		/// together, and the dictionary values are read only after every task has finished.
		/// </summary>
		public async Task<IList<Collection>> GetAllCollectionsAsync()
		{
			if (collectionsDict == null || collectionsDict.Count <= 0)
			{
				return new List<Collection>().AsReadOnly();
			}

			// ToList takes a snapshot, because the tasks created here can change collectionsDict
			// while it is being enumerated.
			IEnumerable<Task<MelsanorResultArgs>> cs = collectionsDict.Values.ToList().Select(removeCollectionAsync =>
			{
				IList<SearchResult> items = GetAllFavoritesForCollection(removeCollectionAsync);
				if (items.Count == 0)
				{
					// The remove call is blocked on inside a pool task, so its synchronous work
					// runs off the caller's thread.
					return Task.Factory.StartNew(() => DoRemoveFromCollectionAsync(removeCollectionAsync, null, false).Result);
				}
				else
				{
					return AddToCollectionAsync(removeCollectionAsync, items);
				}
			});

			await Task.WhenAll(cs);
			return collectionsDict.Values.ToList().AsReadOnly();
		}

		public async Task<Collection> GetCollectionByNameAsync(string name)
		{
			// The refresh walks only unsorted favorites and never fills collectionsDict, so a
			// collection not already cached gives null.
			await UpdateCollectionsDictAsync();
			return collectionsDict.Values.FirstOrDefault(c => c.Name == name);
		}

		public async Task<bool> IsCollectionRegisteredAsync(Collection collection)
		{
			if (collection == null)
			{
				return false;
			}
			// Recents and Unsorted are local-only collections that collectionsDict never holds, so
			// they are matched by equality before the id lookup.
			return collection.Equals(RecentsCollection) || collection.Equals(UnsortedCollection) || collectionsDict.ContainsKey(collection.Id);
		}

		public bool IsCollectionRegistered(Collection collection)
		{
			if (collection == null)
			{
				return false;
			}
			return collection.Equals(RecentsCollection) || collection.Equals(UnsortedCollection) || collectionsDict.ContainsKey(collection.Id);
		}

		/// <summary>
		/// Adds a collection, or updates it when it already has a positive id that collectionsDict
		/// knows. A positive id the dictionary lacks is sent to the backend as a new add.
		/// </summary>
		public async Task<MelsanorResultArgs> AddCollectionAsync(Collection collection, bool forceSync = true)
		{
			if (collection == null
				|| string.IsNullOrEmpty(collection.Name))
			{
				return new MelsanorResultArgs(CommunicationRequestType.CollectionAdded, MelsanorError.InvalidParameter);
			}
			FetchMELSANORCollection(collection);

			int lid = collection.Id;
			EvvoLor.DataModel.Collection melsanorCollection;

			if (lid > 0)
			{
				if (collectionsDict.ContainsKey(lid))
				{
					melsanorCollection = MelsanorClient.Update(collection);
				}
				else
				{
					melsanorCollection = MelsanorClient.Add(collection);
				}
			}
			else
			{
				melsanorCollection = MelsanorClient.Add(collection);
			}

			if (melsanorCollection != null)
			{
				// The backend's localId becomes the collection's id, and the dictionary is keyed
				// by it, so this has to happen before any lookup below.
				collection.Id = melsanorCollection.localId;
				if (collectionsDict.ContainsKey(collection.Id))
				{
					collectionsDict[collection.Id] = collection;
				}
				else
				{
					collectionsDict.Add(collection.Id, collection);
				}
				if (forceSync)
				{
					await CollectionSyncAsync();
					await UpdateCollectionsDictAsync();
				}
				// The post-sync lookup can miss when a sync removed the entry. In that case
				// UnknownError is returned even though the backend call succeeded.
				if (collectionsDict.Count > 0 && collection.Id != 0)
				{
					if (collectionsDict.ContainsKey(collection.Id))
						return new MelsanorResultArgs(CommunicationRequestType.CollectionAdded, null, (collectionsDict[collection.Id]));
				}
			}
			return new MelsanorResultArgs(CommunicationRequestType.CollectionAdded, MelsanorError.UnknownError);
		}

		public async Task<MelsanorResultArgs> RemoveCollectionAsync(Collection collection, bool forceSync = true)
		{
			// Fresh handles are made with the overall and collection handles completed at once, so
			// anything awaiting them continues straight away. The favorites handle is left pending
			// until something else completes it.
			syncFavoritesHandle = new TaskCompletionSource<MelsanorResultArgs>();
			syncHandle = new TaskCompletionSource<bool>();
			syncCollectionsHandle = new TaskCompletionSource<MelsanorResultArgs>();
			syncHandle.SetResult(true);
			syncCollectionsHandle.SetResult(new MelsanorResultArgs(CommunicationRequestType.CollectionsUpdated, true, null));

			// With forceSync set, only a full collection sync runs and DoRemoveCollectionAsync is
			// never called for this collection.
			MelsanorResultArgs result = forceSync
										? await CollectionSyncAsync()
										: await DoRemoveCollectionAsync(collection);

			return result;
		}

		public async Task<MelsanorResultArgs> RemoveCollectionAndHandleFavoritesAsync(Collection collection, bool forceSync = true)
		{
			return await DoRemoveCollectionAndHandleFavoritesAsync(collection, forceSync);
		}

		public async Task<MelsanorResultArgs> RenameCollectionAsync(Collection collection)
		{
			// Only collections that already have a backend id can be renamed; the rename is an
			// update through AddCollectionAsync.
			if (collection == null || collection.Id <= 0)
			{
				return new MelsanorResultArgs(CommunicationRequestType.CollectionRenamed, MelsanorError.InvalidParameter);
			}
			return await AddCollectionAsync(collection);
		}

		public async Task<MelsanorResultArgs> AddToCollectionAsync(Collection collection, SearchResult searchResult)
		{
			return await AddToCollectionAsync(collection, new List<SearchResult>() { searchResult });
		}

		/// <summary>
		/// When signed out, nothing reaches the backend. Only the Recents entry is saved locally,
		/// and autosuggest results are skipped.
		/// </summary>
		public async Task<MelsanorResultArgs> AddToCollectionsAsync(List<Collection> collections, SearchResult searchResult)
		{
			if (!AccountService.Current.IsSignedIn)
			{
				if (collections.Contains(RecentsCollection) && searchResult.Type != PlaceType.AutoSuggest)
				{
					SaveLocationForRecent(searchResult);
				}

				return new MelsanorResultArgs(CommunicationRequestType.NotSignedIn, true, searchResult);
			}


			// curr ends equal to count after the loop and is passed as the number of results to
			// combine. Slots for collections that were skipped stay null.
			int curr, count = collections.Count;
			MelsanorResultArgs[] addCollectionResults = new MelsanorResultArgs[count];

			FavoritePlace favorite = searchResult.IsFavorite ? FetchMELSANORFavorite(searchResult) : null;

			if (searchResult.IsFavorite && favorite == null)
			{
				// MELSANOR knows the favorite, but it is not listed under the user's favorites.
				// So we create a new favorite and retry to fetch it; if that works, we go on adding it to
				// the collections; otherwise we leave the UI in a neutral state (no choice to be made).

				await DoAddFavoriteAsync(searchResult);

				favorite = FetchMELSANORFavorite(searchResult);

				if (favorite == null)
				{
					// Can't create favorite ... reset UI
					return new MelsanorResultArgs(CommunicationRequestType.AddToCollectionsRequested, new ArgumentException(), MelsanorError.UnknownError);
				}
			}

			for (curr = 0; curr < count; ++curr)
			{
				Collection currCol = collections[curr];
				FetchMELSANORCollection(currCol);

				// Recents is matched by name rather than id, and it is stored locally instead of
				// in the backend.
				if (currCol.Name == RecentsCollection.Name && searchResult.Type != PlaceType.AutoSuggest)
				{
					SaveLocationForRecent(searchResult);
					addCollectionResults[curr] = new MelsanorResultArgs(CommunicationRequestType.CollectionItemAdded, null, currCol);
				}

				else if (searchResult.IsFavorite)
				{
					Task<MelsanorResultArgs> ret = DoAddFavoriteToCollectionAsync(currCol, searchResult);
					await ret;
					addCollectionResults[curr] = ret.Result;
				}
			}
			
			MelsanorResultArgs result = await SyncUpdatesAndReturnResultAsync(addCollectionResults, curr, CommunicationRequestType.AddToCollectionsRequested);

			// When Unsorted was requested for a place that is still not cached, the call is forced
			// to report success.
			if (collections.Contains(UnsortedCollection) && !favoritesDict.ContainsKey(GetSearchResultKey(searchResult)))
			{
				result.IsSuccess = true;
				return result;
			}

			return result;
		}

		public async Task<MelsanorResultArgs> RemoveFromCollectionAsync(Collection collection, SearchResult searchResult)
		{
			return await DoRemoveFromCollectionAsync(collection, searchResult);
		}

		/// <summary>
		/// Each removal runs without a sync and is waited on with .Result. One sync at the end then
		/// reports the combined outcome.
		/// </summary>
		public async Task<MelsanorResultArgs> RemoveFromCollectionsAsync(List<Collection> collections, SearchResult searchResult)
		{
			int curr = 0;
			MelsanorResultArgs[] removeCollectionResults;
			int count = collections.Count;

			removeCollectionResults = new MelsanorResultArgs[count];

			for (curr = 0; curr < count; ++curr)
			{
				Collection currCol = collections[curr];
				FetchMELSANORCollection(currCol);
				Task<MelsanorResultArgs> ret = DoRemoveFromCollectionAsync(currCol, searchResult, false);
				removeCollectionResults[curr] = ret.Result;
			}
			return await SyncUpdatesAndReturnResultAsync(removeCollectionResults, curr, CommunicationRequestType.RemoveFromCollectionsRequested, searchResult);
		}

		/// <summary>
		/// Returns null when there is no client, or when the collection is not cached. Callers must
		/// handle a null list as different from an empty one.
		/// </summary>
		public List<SearchResult> GetAllFavoritesForCollection(Collection collection)
		{
			if (MelsanorClient == null)
			{
				return null;
			}

			// Unsorted collection can't be fetched from MELSANOR - the other clients have no idea what it is
			if (collection.Equals(UnsortedCollection))
			{
				return unsortedFavoritesDict.Values.ToList();
			}

			// This method's response is undefined if you call it for a collection that has not been synced yet
			// (e.g. the collection is not in the collections dictionary)
			// Return null and let the caller decide what to do next
			if (!collectionsDict.ContainsValue(collection))
			{
				return null;
			}

			List<FavoritePlace> members = MelsanorClient.RetrieveCollectionMembers(FetchMELSANORCollection(collection));
			List<SearchResult> results = new List<SearchResult>();

			if (null != members)
			{
				foreach (FavoritePlace member in members)
				{
					string memberKey = GetFavoritePlaceKey(member);
					// Members are mapped to cached places through favoritesKeysDict. Members
					// without a cached key are dropped, and duplicates are added only once.
					if (IsInFavoritesDict(member) && favoritesDict.ContainsKey(memberKey) && !results.Contains(favoritesDict[memberKey]))
					{
						results.Add(favoritesDict[memberKey]);
					}
				}
			}
			return results;
		}

		/// <summary>
		/// This is async void, so callers cannot await it and an exception thrown here is not seen
		/// by them.
		/// </summary>
		public async void MigrateFavsToCollection(Collection collection)
		{
			await SharedDataService.TryMigrateDataToMelsanorAsync(MelsanorClient, collection.Id);
		}

		public async Task<bool> RemoveAllUserCollectionsAsync()
		{
			List<Collection> collectionsToRemove = new List<Collection>(collectionsDict.Count);
			try
			{
				// The collections are fetched again and the handle waited on, so the list to
				// delete holds what the backend has, not a stale cache.
				syncCollectionsHandle = new TaskCompletionSource<MelsanorResultArgs>();
				await RetrieveCollectionsAsync();
				if (!syncCollectionsHandle.Task.IsCompleted)
				{
					await syncCollectionsHandle.Task;
				}

				// The list is copied before the loop because each removal takes entries out of
				// collectionsDict.
				collectionsToRemove.AddRange(GetAllCollections());
				foreach (Collection currentCollection in collectionsToRemove)
				{
					// Ids that are zero or negative have never reached the backend, so there is
					// nothing to delete remotely.
					if (currentCollection.Id > 0)
					{
						await RemoveCollectionAndHandleFavoritesAsync(currentCollection);
					}
				}
				return true;
			}
			catch
			{
				// should not happen
				return false;
			}
		}

		public async Task<bool> RemoveAllUserFavoritesAsync()
		{
			// GetAllCollectionsAsync first pushes current members again. An account with no user
			// collections counts as already empty.
			IList<Collection> userCollections = await GetAllCollectionsAsync();
			if (userCollections.Count == 0)
			{
				return true;
			}

			try
			{

				MelsanorResultArgs[] collectionResults = new MelsanorResultArgs[userCollections.Count];
				int idx = 0;

				foreach (Collection collection in userCollections)
				{
					collectionResults[idx++] = MelsanorClient.RemoveAll(collection);
				}

				MelsanorResultArgs result = await SyncUpdatesAndReturnResultAsync(collectionResults, idx, CommunicationRequestType.AllUserDataRemoved);
				// The local caches are cleared only after the backend reports success, so a failed
				// call keeps local state in line with the server.
				if (result.IsSuccess)
				{
					favoritesDict.Clear();
					unsortedFavoritesDict.Clear();

					await SynchronizeCollectionsDictAsync();
				}

				return result.IsSuccess;
			}
			catch
			{
				// should not happen
				return false;
			}
		}

		public async Task<bool> RemoveAllUserDataAsync()
		{
			bool isCollectionsRemoved = await RemoveAllUserCollectionsAsync();

			// Unsorted is stamped as modified now, so the next sync treats the local empty state
			// as the newer one.
			SettingsService.Current.ApplicationSettings.UnsortedCollectionLastModificationDate = DateTime.UtcNow;
			UnsortedCollection.LastUpdated = DateTime.UtcNow;
			
			// Last sync time will be reset by the sync that will follow this call (when the LOGGED IN event is fired)

			SignedOutHandler();
			return isCollectionsRemoved;
		}

		#region INotifyPropertyChanged Implementation

		protected void OnPropertyChanged(string propertyName)
		{
			if (this.tp != null && !string.IsNullOrEmpty(propertyName))
			{
				this.tp(this, new System.ComponentModel.PropertyChangedEventArgs(propertyName));
			}
		}
		#endregion

		private void OnAccountServiceSignOutSuccess(object sender, AccountSignInSuccessEventArgs e)
		{
			Deployment.Current.Dispatcher.BeginInvoke(() =>
			{
				if (MelsanorClient == null)
				{
					return;
				}

				// The caches are cleared and the user id dropped before the pending handles are
				// cancelled. Code that resumes after a cancel then sees the signed-out state.
				ClearFavoriteList();
				ClearCollectionList();

				MelsanorClient.UserId = null;

				// Only handles that have not completed are cancelled, because a second completion
				// of a TaskCompletionSource would throw.
				if (null != retrieveFavoritesHandle && !retrieveFavoritesHandle.Task.IsCompleted)
				{
					retrieveFavoritesHandle.SetCanceled();
				}

				if (null != syncFavoritesHandle && !syncFavoritesHandle.Task.IsCompleted)
				{
					syncFavoritesHandle.SetCanceled();
				}

				if (null != retrieveCollectionsHandle && !retrieveCollectionsHandle.Task.IsCompleted)
				{
					retrieveCollectionsHandle.SetCanceled();
				}

				if (null != syncCollectionsHandle && !syncCollectionsHandle.Task.IsCompleted)
				{
					syncCollectionsHandle.SetCanceled();
				}

				if (null != syncHandle && !syncHandle.Task.IsCompleted)
				{
					syncHandle.SetCanceled();
				}
			});
		}

		private void OnAccountServiceSignInFailed(object sender, AccountSignInFailureEventArgs e)
		{

			Deployment.Current.Dispatcher.BeginInvoke(() =>
			{
				// The returned task is not awaited, so the call runs in the background.
				GetAllFavoritesAsync();
			});
		}

		private void OnAccountServiceSignOutFailed(object sender, AccountSignInFailureEventArgs e)
		{
			Deployment.Current.Dispatcher.BeginInvoke(() =>
			{
				ClearFavoriteList();
			});
		}

		private async Task<MelsanorResultArgs> AddToCollectionAsync(Collection collection, IEnumerable<SearchResult> searchResults)
		{
			// The collection is looked up by id below, so collectionsDict must be filled first. A
			// collection still missing after this step throws KeyNotFoundException.
			MelsanorResultArgs result = await SynchronizeCollectionsDictAsync();
			if (result != null)
			{
					// When the target is Unsorted, each place is filed by whether it has any user
					// collections, before it is added.
					if (collection.Id == UnsortedCollection.Id)
					{
						foreach (SearchResult sr in searchResults)
						{
							HandleUnsortedState(sr);
						}
					}
			}
			MelsanorResultArgs[] requestResults = new MelsanorResultArgs[searchResults.Count()];
			int curr = 0;
			foreach (SearchResult sr in searchResults)
			{
				requestResults[curr++] = await DoAddFavoriteToCollectionAsync(collectionsDict[collection.Id], sr);
			}
			return await SyncUpdatesAndReturnResultAsync(requestResults, curr, CommunicationRequestType.AddToCollectionsRequested);
		}

		private async Task<MelsanorResultArgs> DoAddFavoriteAsync(SearchResult searchResult, bool handleUnsorted = true)
		{
			try
			{
				// Only places with a key that are already marked as favorites are accepted.
				if (string.IsNullOrEmpty(GetSearchResultKey(searchResult)) || !searchResult.IsFavorite)
				{
					return new MelsanorResultArgs(CommunicationRequestType.AddFavoriteRequested, MelsanorError.InvalidParameter);
				}

				// Null means the place is not cached. DoAddFavoriteToCollectionAsync treats null
				// as no error and carries on.
				if (!favoritesDict.ContainsKey(GetSearchResultKey(searchResult)))
				{
					return null;
				}

				EvvoLor.DataModel.Collection melsanorCollection;
				List<EvvoLor.DataModel.FavoritePlace> results;

				// A place with an id is looked up first, so a favorite the backend already has is
				// reused instead of being added twice.
				if (searchResult.FavoriteId != 0)
				{
					results = MelsanorClient.RetrieveFavorites(new EvvoLor.DataModel.FavoritePlace(searchResult));
					if (results.Count > 0)
					{
						FavoritePlace resultDataModel = results[0];
						searchResult.Description = resultDataModel.description;
						searchResult.FavoriteSaveDate = resultDataModel.editDate;
						searchResult.FavoriteId = resultDataModel.localId;
						searchResult.IconPath = resultDataModel.iconId;
						searchResult.Title = resultDataModel.name;
						favoritesDict[GetSearchResultKey(searchResult)] = searchResult;
						if (handleUnsorted)
						{
							HandleUnsortedState(searchResult);
						}
						return new MelsanorResultArgs(CommunicationRequestType.AddFavoriteRequested, null, searchResult);
					}
				}

				// Despite the variable's name, this is the result of adding the favorite. Success
				// is checked by reading the favorite back.
				melsanorCollection = MelsanorClient.Add(new EvvoLor.DataModel.FavoritePlace(searchResult));
				if (melsanorCollection != null)
				{
					results = MelsanorClient.RetrieveFavorites(new FavoritePlace(searchResult));

					if (results.Count > 0)
					{
						FavoritePlace resultDataModel = results[0];
						searchResult.Description = resultDataModel.description;
						searchResult.FavoriteSaveDate = resultDataModel.editDate;
						searchResult.FavoriteId = resultDataModel.localId;
						searchResult.IconPath = resultDataModel.iconId;
						searchResult.Title = resultDataModel.name;
						favoritesDict[GetSearchResultKey(searchResult)] = searchResult;
						if (handleUnsorted)
						{
							HandleUnsortedState(searchResult, true);
						}
						return new MelsanorResultArgs(CommunicationRequestType.AddFavoriteRequested, null, searchResult);
					}

					// The place was added but cannot be read back, so its id is reset to mark it
					// as not saved.
					searchResult.FavoriteId = 0;
				}
			}
			catch (Exception e)
			{
				return new MelsanorResultArgs(CommunicationRequestType.AddFavoriteRequested, e, MelsanorError.UnknownError);
			}
			return new MelsanorResultArgs(CommunicationRequestType.AddFavoriteRequested, MelsanorError.UnknownError);
		}

		private async Task<MelsanorResultArgs> DoAddFavoriteToCollectionAsync(Collection collection, SearchResult searchResult)
		{
			MelsanorError? result = null;
			
			try
			{
				if (MelsanorClient.UserId == null)
				{
					return new MelsanorResultArgs(CommunicationRequestType.AddToCollectionRequested, searchResult, MelsanorError.UnknownError);
				}

				if (string.IsNullOrEmpty(GetSearchResultKey(searchResult)) || collection == null)
				{
					return new MelsanorResultArgs(CommunicationRequestType.AddToCollectionRequested, searchResult, MelsanorError.InvalidParameter);
				}

				EvvoLor.DataModel.Collection melsanorCollection = null;

				FavoritePlace cfavorite = FetchMELSANORFavorite(searchResult);
				// When the cached place already lists this collection, the backend call is skipped
				// and the method ends with UnknownError.
				bool einCollection = searchResult.Collections != null && searchResult.Collections.Contains(collection);
				if (cfavorite != null && !einCollection)
				{
					// The count is raised before the backend call, so a call that fails still
					// leaves it one higher.
					collectionsDict[collection.Id].NumberOfPlaces++;
					melsanorCollection = MelsanorClient.AddToCollection(cfavorite, collection);
				}

				if (melsanorCollection != null)
				{
					if (searchResult.FavoriteId == 0)
					{
						// When the target is Unsorted, the unsorted check is turned off. The
						// caller files the place there itself.
						MelsanorResultArgs sra = await DoAddFavoriteAsync(searchResult, collection.Id != MelsanorService.UnsortedCollection.Id);
						if (sra != null)
						{
							result = sra.ErrorType;
							searchResult = (SearchResult)(sra.Result ?? searchResult);
						}
						// NotResultted counts as success, and any other error ends the method with
						// that response.
						if (null != result && result != MelsanorError.NotResultted)
						{
							return sra;
						}
					}

					if (favoritesDict.ContainsKey(GetSearchResultKey(searchResult)))
					{
						CollectionsHelper.UpdateFavoritesList(collection, searchResult);
						cfavorite = FetchMELSANORFavorite(searchResult);
						// When the backend edit date differs, the stored date is updated and the
						// entry taken out, so the next step appends it again at the end of the
						// list.
						if (searchResult.Collections != null && searchResult.Collections.Contains(collection)
							&& !melsanorCollection.editDate.Equals(cfavorite.memberEditDate))
						{
							cfavorite.memberEditDate = melsanorCollection.editDate;
							searchResult.Collections.Remove(collection);
						}

						if (!searchResult.Collections.Contains(collection))
						{
							searchResult.Collections.Add(collection);
						}

						favoritesDict[GetSearchResultKey(searchResult)] = searchResult;

						return new MelsanorResultArgs(CommunicationRequestType.CollectionItemAdded, null, searchResult);
					}
					return new MelsanorResultArgs(CommunicationRequestType.CollectionItemAdded, null, MelsanorError.UnknownError);
				}
				return new MelsanorResultArgs(CommunicationRequestType.AddToCollectionRequested, searchResult, MelsanorError.UnknownError);
			}
			catch (Exception)
			{
				return new MelsanorResultArgs(CommunicationRequestType.AddToCollectionRequested, null, result != null ? result.Value : MelsanorError.UnknownError);
			}
		}

		private async Task<MelsanorResultArgs> DoRemoveCollectionAsync(Collection collection)
		{
			if (collection == null || collection.Id <= 0)
			{
				return new MelsanorResultArgs(CommunicationRequestType.CollectionRemoved, MelsanorError.InvalidParameter);
			}

			if (!collectionsDict.ContainsKey(collection.Id))
			{
				return new MelsanorResultArgs(CommunicationRequestType.CollectionRemoved, MelsanorError.UserCollectionNotFound);
			}

			try
			{
				var myCollectionId = await SynchronizeCollectionsDictAsync();

				if (myCollectionId != null)
				{
					if (myCollectionId.RequestType == CommunicationRequestType.CollectionsRetrieved)
					{
						// Members of Unsorted are local only. They are removed one by one without
						// syncing, and then the dictionary is cleared.
						if (collection.Id == UnsortedCollection.Id)
						{
							foreach (SearchResult sr in unsortedFavoritesDict.Values)
							{
								await DoRemoveFromCollectionAsync(collection, sr, false);
							}
							unsortedFavoritesDict.Clear();
						}
						if (collectionsDict.ContainsKey(collection.Id))
						{
							EvvoLor.DataModel.Collection localCollection = FetchMELSANORCollection(collection);

							if (localCollection != null && localCollection.localId > 0)
							{
								EvvoLor.DataModel.Collection melsanorCollection = MelsanorClient.Delete(localCollection);

								if (melsanorCollection != null)
								{
									MelsanorResultArgs result = await CollectionSyncAsync();

									if (result != null)
									{
										if (result.RequestType == CommunicationRequestType.SyncCompleted)
										{
											// The sync may already have dropped the entry, so it
											// is removed only when still present.
											if (collectionsDict.ContainsKey(collection.Id))
											{
												collectionsDict.Remove(collection.Id);
												return new MelsanorResultArgs(CommunicationRequestType.CollectionsRemoved, null, null);
											}
											return new MelsanorResultArgs(CommunicationRequestType.CollectionsRemoved, null, myCollectionId);
										}

										return result;
									}
								}
							}
						}
					}
				}
			}
			catch (Exception e)
			{
				return new MelsanorResultArgs(CommunicationRequestType.CollectionsRemoved, e, MelsanorError.UnknownError);
			}
			return new MelsanorResultArgs(CommunicationRequestType.CollectionsRemoved, null, MelsanorError.UnknownError);
		}

		private async Task<MelsanorResultArgs> DoRemoveFromCollectionAsync(Collection collection, SearchResult searchResult, bool forceSync = true)
		{
			MelsanorError? error = null;

			try
			{
				// With forceSync set, an empty key is not rejected here and goes on to the lookups
				// below.
				if (string.IsNullOrEmpty(GetSearchResultKey(searchResult)) && !forceSync)
				{
					return new MelsanorResultArgs(CommunicationRequestType.RemoveFromCollectionRequested, searchResult, MelsanorError.InvalidParameter);
				}

				EvvoLor.DataModel.Collection melsanorCollection;

				if (forceSync)
				{
					await SynchronizeCollectionsDictAsync();
				}

				if (collectionsDict.ContainsKey(collection.Id))
				{
					FavoritePlace cfavorite = FetchMELSANORFavorite(searchResult);
					melsanorCollection = MelsanorClient.RemoveFromCollection(cfavorite, collection);

					if (melsanorCollection != null)
					{
						if (favoritesDict.ContainsKey(GetSearchResultKey(searchResult)))
						{
							CollectionsHelper.UpdateFavoritesList(collection, searchResult);

							if (searchResult.Collections != null && searchResult.Collections.Contains(collection))
							{
								searchResult.Collections.Remove(collection);
							}

							// When a place loses its last collection it leaves every cache,
							// Unsorted included.
							if (searchResult.Collections.Count == 0)
							{
								RemoveFromFavoritesDict(searchResult);
							}
							if (searchResult.Collections.Contains(UnsortedCollection))
							{
								searchResult.Collections.Remove(UnsortedCollection);
								UnsortedCollection.LastUpdated = DateTime.UtcNow;
								SettingsService.Current.ApplicationSettings.UnsortedCollectionLastModificationDate = UnsortedCollection.LastUpdated;
							}

							// The counter stops at zero so an unmatched remove cannot make it
							// negative.
							if (collectionsDict[collection.Id].NumberOfPlaces > 0)
							{
								collectionsDict[collection.Id].NumberOfPlaces--;
							}

							if (forceSync)
							{
								await SynchronizeCollectionsDictAsync(true);
							}

							return new MelsanorResultArgs(CommunicationRequestType.ItemRemovedFromCollection, null, collectionsDict[collection.Id]);
						}
						return new MelsanorResultArgs(CommunicationRequestType.ItemRemovedFromCollection, null, collectionsDict[collection.Id]);
					}
					error = MelsanorError.UnknownError;
				}
				else
				{
					error = MelsanorError.UserCollectionNotFound;
				}
			}
			catch (Exception e)
			{
				return new MelsanorResultArgs(CommunicationRequestType.RemoveFromCollectionRequested, e, error != null ? error.Value : MelsanorError.UnknownError);
			}
			return new MelsanorResultArgs(CommunicationRequestType.RemoveFromCollectionRequested, null, MelsanorError.UnknownError);
		}

		private void ClearFavoriteList()
		{
			this.favoritesDict.Clear();
			this.favoritesKeysDict.Clear();
			this.unsortedFavoritesDict.Clear();

			if (this.sv != null)
			{
				this.sv(this, new MelsanorResultArgs(CommunicationRequestType.FavoritesUpdated, false, null, MelsanorError.UnknownError));
			}

			if (this.sz != null)
			{
				this.sz(this, new MelsanorResultArgs(CommunicationRequestType.FavoritesUpdated, false, null, MelsanorError.UnknownError));
			}
		}

		private void ClearCollectionList()
		{
			collectionsDict.Clear();

			if (this.tm != null)
			{
				this.tm(this, new MelsanorResultArgs(CommunicationRequestType.CollectionsRemoved, false, null, MelsanorError.UnknownError));
			}

			if (this.tf != null)
			{
				this.tf(this, new MelsanorResultArgs(CommunicationRequestType.CollectionsUpdated, false, null, MelsanorError.UnknownError));
			}
		}

		private async Task<MelsanorResultArgs> UpdateFavoritesDictAsync()
		{
			if (this.MelsanorClient != null)
			{
				// A null MELSANOR user id means the user is not signed in

				if (MelsanorClient.UserId == null)
				{
					return null;
				}

				MelsanorResultArgs collectionSyncResult = await CollectionSyncAsync();

				//No need to sync res if the collections are not in sync yet.
				if (!collectionSyncResult.IsSuccess)
				{
					return collectionSyncResult;
				}
				SearchResult outSr = null;

				List<FavoritePlace> favorites = MelsanorClient.RetrieveFavorites(new FavoritePlace());

				if (favorites != null)
				{
					foreach (FavoritePlace favorite in favorites)
					{
						SearchResult sr = CollectionsHelper.FetchFavorite(favorite);
						if (sr != null && !string.IsNullOrEmpty(GetSearchResultKey(sr)))
						{
							// Entries already cached are kept and not replaced. Only new keys are
							// added to both favoritesDict and favoritesKeysDict, so the two stay
							// matched.
							if (!IsInFavoritesDict(sr))
							{
								if (!favoritesDict.ContainsKey(GetSearchResultKey(sr)))
								{
									favoritesDict.Add(GetSearchResultKey(sr), sr);
									favoritesKeysDict.Add(sr.FavoriteId, GetSearchResultKey(sr));
									outSr = sr;
								}
							}

							if (favorite != null)
							{
								List<Collection> allCollections = await GetAllCollectionsForFavoriteAsync(sr);
								foreach (Collection col in allCollections)
								{
									CollectionsHelper.UpdateFavoritesList(col, sr);
									if (sr.Collections.Contains(col))
									{
										continue;
									}

									// Collections are appended to the cached entry, which can be a
									// different object from sr when the key was already present.
									favoritesDict[GetSearchResultKey(sr)].Collections.Add(col);
								}
							}
						}
					}
				}

				return new MelsanorResultArgs(CommunicationRequestType.FavoritesUpdated, outSr, MelsanorError.NotResultted);
			}
			return new MelsanorResultArgs(CommunicationRequestType.FavoritesUpdated, false, null, MelsanorError.NotResultted);
		}

		private async Task<MelsanorResultArgs> UpdateCollectionLastModifiedTimeAsync(Collection collection)
		{
			if (collection == null)
			{
				return new MelsanorResultArgs(CommunicationRequestType.Unknown, MelsanorError.UnknownError);
			}

			MelsanorResultArgs result = await RetrieveCollectionsAsync();

			if (result.IsSuccess)
			{
				// Only a newer time is taken, so the backend copy's timestamp never goes backward.
				if (collectionsDict.ContainsKey(collection.Id) && collectionsDict[collection.Id].LastUpdated < collection.LastUpdated)
				{
					collectionsDict[collection.Id].LastUpdated = collection.LastUpdated;
				}
			}

			return result;
		}
	}
}
