/*
 * Keeps the user's place collections and favorites in sync between in-memory dictionaries, a
 * remote client and isolated storage. The collection lists come from collectionsDict, and a
 * favorite's collections are found by asking MelsanorClient and keeping only entries whose localId
 * is already cached. The time of the last successful sync is held in lastSuccessfulSync and stored
 * as JSON in a file. A sign-in event is queued onto the UI dispatcher, which starts a sync only
 * when the device is online, auto-sync is enabled and the user is signed in.
 */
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
	public partial class MelsanorService : IApplicationService, System.ComponentModel.INotifyPropertyChanged, IMelsanorManager
	{

		// Returns a read-only list of all user collections
		public IList<Collection> GetAllCollections()
		{
			// ToList copies the values into a new list before wrapping it, so later changes to
			// collectionsDict do not show up in the returned list.
			return collectionsDict.Values.ToList().AsReadOnly();
		}

		// Get all user collections the favorite belongs to
		public List<Collection> GetAllCollectionsForFavorite(SearchResult searchResult)
		{
			// A place that is not a favorite gets an empty list, never null.
			if (!searchResult.IsFavorite)
			{
				return new List<Collection>();
			}
			List<Collection> excl = new List<Collection>();
			FavoritePlace favorite = FetchMELSANORFavorite(searchResult);
			if (favorite != null)
			{
				List<EvvoLor.DataModel.Collection> result = MelsanorClient.RetrieveCollections(favorite);
				foreach (EvvoLor.DataModel.Collection coll in result)
				{
					Collection collection;
					// Collections returned by the client whose localId is not in collectionsDict
					// are dropped without notice.
					if (collectionsDict.TryGetValue(coll.localId, out collection))
					{
						excl.Add(collection);
					}
				}
			}
			return excl;
		}

		public DateTime GetLastSuccessfulSyncTime()
		{
			// DateTime.MinValue means "not known yet". A value read from the file is not stored in
			// the field, so the file is read again on each call until SaveLastSuccessfulSync sets
			// the field.
			if (this.lastSuccessfulSync != DateTime.MinValue)
			{
				return this.lastSuccessfulSync;
			}

			string strVal = string.Empty;
			using (IsolatedStorageFile isoStore = IsolatedStorageFile.GetUserStoreForApplication())
			{
				if (isoStore.FileExists(MelsanorService.LastSuccessfulSyncFile))
				{
					using (IsolatedStorageFileStream isoStream = isoStore.OpenFile(MelsanorService.LastSuccessfulSyncFile, System.IO.FileMode.Open))
					{
						using (var reader = new System.IO.StreamReader(isoStream))
						{
							strVal = reader.ReadToEnd();
						}
					}
				}
			}

			if (!string.IsNullOrEmpty(strVal))
			{
				System.Runtime.Serialization.Json.DataContractJsonSerializer ser = new System.Runtime.Serialization.Json.DataContractJsonSerializer(typeof(DateTime));
				// A corrupt or unparsable file is ignored and the method falls through to
				// MinValue.
				try
				{
					DateTime time = (DateTime)ser.ReadObject(new System.IO.MemoryStream(System.Text.Encoding.UTF8.GetBytes(strVal)));
					return time;
				}
				catch (Exception)
				{
					//deserialization went wrong
				}
			}

			// Callers get MinValue both when no sync has ever happened and when the stored value
			// could not be read.
			return DateTime.MinValue;
		}

		/// <summary>
		/// Calls to this method are removed at compile time unless MELSANOR_LOGGING is defined, so its
		/// arguments are not evaluated either.
		/// </summary>
		[Conditional("MELSANOR_LOGGING")]
		internal static void LogMelsanorEvent(string message, params object[] args)
		{
		}


		private void SaveLastSuccessfulSync(DateTime time)
		{
			// The field is set before the file is written, so the in-memory value is updated even
			// if the write fails.
			this.lastSuccessfulSync = time;

			using (var iso = IsolatedStorageFile.GetUserStoreForApplication())
			{
				// The old file is removed so the new JSON value starts from an empty file.
				if (iso.FileExists(LastSuccessfulSyncFile))
				{
					iso.DeleteFile(LastSuccessfulSyncFile);
				}

				using (IsolatedStorageFileStream isoStream = iso.CreateFile(LastSuccessfulSyncFile))
				{
					System.Runtime.Serialization.Json.DataContractJsonSerializer ser = new System.Runtime.Serialization.Json.DataContractJsonSerializer(typeof(DateTime));
					ser.WriteObject(isoStream, time);
				}
			}
		}

		private void HandleSignInAndSync()
		{
			// When offline nothing happens, and this method does not schedule a retry.
			if (NetworkConnectivityService.Current.CurrentNetworkMode == NetworkConnectivityService.NetworkMode.Offline)
			{
				return;
			}

			if (SettingsService.Current.ApplicationSettings.AutoSyncFavoritesEnabled && AccountService.Current.IsSignedIn)
			{
				SyncWhenReady(false);
			}
		}

		private void OnAccountServiceSignInSuccess(object sender, AccountSignInSuccessEventArgs e)
		{
			// The handler queues the work onto the UI dispatcher and returns at once.
			Deployment.Current.Dispatcher.BeginInvoke(() =>
			{
				HandleSignInAndSync();
			});
		}

		private void HandleUnsortedState(SearchResult sr, bool updateTimestamp = false)
		{
			// Example: a favorite in the unsorted set that has gained a collection is removed. A
			// favorite with no collections that is not yet in the set is added, and the timestamp
			// is updated only when updateTimestamp is true. A favorite with no collections that is
			// already in the set is left alone, and the timestamp stays unchanged.
			string key = GetSearchResultKey(sr);

			// Remove a place from the Unsorted dictionary if it's assigned to atleast one user collection
			if (unsortedFavoritesDict.ContainsKey(key) && null != sr.Collections && sr.Collections.Any())
			{
				unsortedFavoritesDict.Remove(key);
			}

			// Add a place to the Unsorted dictionary if it has no user collections
			if (!unsortedFavoritesDict.ContainsKey(key))
			{
				if (sr.Collections == null || sr.Collections.Count == 0)
				{
					unsortedFavoritesDict.Add(key, sr);

					if (updateTimestamp)
					{
						UpdateUnsortedCollectionLastModifiedDate();
					}
				}
			}
		}

		private async Task<MelsanorResultArgs> SynchronizeCollectionsDictAsync(bool forceUpdate = false)
		{
			// forceUpdate always fetches again. Otherwise a fetch happens only when the cache is
			// empty and the user is signed in, and in every other case a NotResultted result comes
			// back.
			if (forceUpdate)
			{
				return await RetrieveAllCollectionsAsync();
			}
			if (collectionsDict.Count == 0 && AccountService.Current.IsSignedIn)
			{
				MelsanorResultArgs retrieveCollectionsResult = await RetrieveAllCollectionsAsync();
				return retrieveCollectionsResult;
			}
			return new MelsanorResultArgs(CommunicationRequestType.SyncCompleted, null, MelsanorError.NotResultted);
		}

		private async Task<MelsanorResultArgs> UpdateCollectionsDictAsync()
		{
			Collection unsortedFavs = new Collection(UnsortedCollectionName, "#", DateTime.UtcNow);
			unsortedFavs.NumberOfPlaces = unsortedFavoritesDict.Count;
			IList<Collection> unsortedPlaces = GetAllCollections();
			// This makes one client lookup per unsorted favorite through
			// GetAllCollectionsForFavorite.
			foreach (SearchResult sr in unsortedFavoritesDict.Values)
			{
				List<Collection> allCollections = GetAllCollectionsForFavorite(sr);
				if (allCollections == null || allCollections.Count == 0)
				{
					continue;
				}
				foreach (Collection col in allCollections)
				{
					if ((sr.Collections == null || !sr.Collections.Contains(col)) && !unsortedPlaces.Contains(col))
					{
						CollectionsHelper.UpdateFavoritesList(col, sr);
						continue;
					}
				}
			}
			return new MelsanorResultArgs(CommunicationRequestType.FavoritesUpdated, null, MelsanorError.NotResultted);
		}

		private void UpdateUnsortedCollectionLastModifiedDate()
		{
			// The UTC timestamp is copied into application settings so it is kept beyond this
			// object.
			UnsortedCollection.LastUpdated = DateTime.UtcNow;
			SettingsService.Current.ApplicationSettings.UnsortedCollectionLastModificationDate = UnsortedCollection.LastUpdated;
		}

		private bool IsInFavoritesDict(SearchResult sr, int? favoriteId = null)
		{
			// A null key gives false. When favoriteId is given, the stored entry must also carry
			// that id.
			return GetSearchResultKey(sr) != null &&
				favoritesDict.ContainsKey(GetSearchResultKey(sr)) &&
				(favoriteId.HasValue ? favoritesDict[GetSearchResultKey(sr)].FavoriteId == favoriteId : true);
		}

		private bool IsInFavoritesDict(FavoritePlace favorite)
		{
			// A localId of zero or below is treated as never stored.
			return ((favorite.localId > 0) && favoritesKeysDict.ContainsKey(favorite.localId));
		}

		private string GetFavoritePlaceKey(FavoritePlace favorite)
		{
			// An unknown favorite gives an empty string rather than null.
			return IsInFavoritesDict(favorite) ? favoritesKeysDict[favorite.localId] : string.Empty;
		}
		
		private void RemoveFromFavoritesDict(SearchResult sr)
		{
			string key = GetSearchResultKey(sr);
			// favoritesKeysDict is keyed by the favorite id, not by the search-result key, so the
			// entry is removed from all three dictionaries using both keys.
			favoritesDict.Remove(key);
			favoritesKeysDict.Remove(sr.FavoriteId);
			unsortedFavoritesDict.Remove(key);
		}
	}
}
