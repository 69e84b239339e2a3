using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Device.Location;
using System.Globalization;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using EvvoLor;
using EvvoLor.DataModel;
using Nokia.Maps.Services.Entities.Place;
using Collection = Nokia.Maps.Services.Entities.Collection;

namespace Nokia.Maps.Services
{
    /// <summary>
    /// The service's state and start: the sync client (106) and the local dictionaries of the user's favourites
    /// (by place key, and the key by favourite id) and collections (by id). A sign-in syncs them when automatic
    /// sync is on.
    /// </summary>
    public partial class MelsanorService
    {
        public const string UnsortedCollectionName = "Unsorted";
        internal const string LastSuccessfulSyncFile = "MelsanorLastSuccessfulSync.json";

        /// <summary>The places seen lately, kept on the phone only.</summary>
        public static readonly Collection RecentsCollection = new Collection("Recents", "#", DateTime.MinValue) { Id = -1 };

        /// <summary>The favourites in no collection of the user's, kept on the phone only.</summary>
        public static readonly Collection UnsortedCollection = new Collection(UnsortedCollectionName, "#", DateTime.MinValue) { Id = -2 };

        private readonly Dictionary<string, SearchResult> favoritesDict = new Dictionary<string, SearchResult>();
        private readonly Dictionary<int, string> favoritesKeysDict = new Dictionary<int, string>();
        private readonly Dictionary<string, SearchResult> unsortedFavoritesDict = new Dictionary<string, SearchResult>();
        private readonly Dictionary<int, Collection> collectionsDict = new Dictionary<int, Collection>();

        private readonly object retrieveFavoritesLock = new object();
        private readonly object retrieveCollectionsLock = new object();
        private readonly object syncFavoritesLock = new object();
        private readonly object syncCollectionsLock = new object();
        private readonly object syncLock = new object();

        private TaskCompletionSource<MelsanorResultArgs> retrieveFavoritesHandle;
        private TaskCompletionSource<MelsanorResultArgs> retrieveCollectionsHandle;
        private TaskCompletionSource<MelsanorResultArgs> syncFavoritesHandle;
        private TaskCompletionSource<MelsanorResultArgs> syncCollectionsHandle;
        private TaskCompletionSource<bool> syncHandle;

        private DateTime lastSuccessfulSync = DateTime.MinValue;

        public static MelsanorService Current { get; private set; }

        public event PropertyChangedEventHandler PropertyChanged;

        private event EventHandler<MelsanorResultArgs> favoritesUpdated;
        private event EventHandler<MelsanorResultArgs> collectionsUpdated;

        public event EventHandler<MelsanorResultArgs> FavoritesUpdated
        {
            add { favoritesUpdated += value; }
            remove { favoritesUpdated -= value; }
        }

        public event EventHandler<MelsanorResultArgs> CollectionsUpdated
        {
            add { collectionsUpdated += value; }
            remove { collectionsUpdated -= value; }
        }

        public event EventHandler<MelsanorResultArgs> CollectionsSyncComplete;
        public event EventHandler<MelsanorResultArgs> FavoritesSyncComplete;
        public event EventHandler<MelsanorResultArgs> FavoritesChanged;

        /// <summary>The sync service's client; its address comes from 106's environment (EVVOLOR_SERVICE_URL).</summary>
        public IMelsanorClient MelsanorClient { get; private set; }

        public bool IsSyncing { get; private set; }
        public bool IsRetrievingFavorites { get; private set; }
        public bool IsRetrievingCollections { get; private set; }
        public bool FavoritesFetched { get; private set; }
        public bool CollectionsFetched { get; private set; }

        public void StartService(ApplicationServiceContext context)
        {
            Current = this;
            MelsanorClient = new MelsanorClient(MelsanorEnvironment.ExternalProductionEnvironment);
            if (AccountService.Current != null)
            {
                AccountService.Current.SignInSuccess += OnAccountServiceSignInSuccess;
            }
        }

        public void StopService()
        {
            if (AccountService.Current != null)
            {
                AccountService.Current.SignInSuccess -= OnAccountServiceSignInSuccess;
            }
        }

        /// <summary>The user's favourites as places.</summary>
        public IList<SearchResult> GetAllFavorites()
        {
            return favoritesDict.Values.ToList();
        }

        /// <summary>The user's favourite that is the same place as the result; null when it is none.</summary>
        public SearchResult FindFavorite(SearchResult result)
        {
            string key = GetSearchResultKey(result);
            SearchResult favorite;
            return key != null && favoritesDict.TryGetValue(key, out favorite) ? favorite : null;
        }

        /// <summary>Syncs in the background (once the service is free; a running sync is joined).</summary>
        private async void SyncWhenReady(bool forceListUpdate)
        {
            await ((IMelsanorManager)this).WaitSync(forceListUpdate);
        }

        /// <summary>A place's key: its places id, else its position.</summary>
        private string GetSearchResultKey(SearchResult result)
        {
            if (result == null)
            {
                return null;
            }
            if (!string.IsNullOrEmpty(result.Id))
            {
                return result.Id;
            }
            return result.Location != null && !result.Location.IsUnknown
                ? string.Format(CultureInfo.InvariantCulture, "{0:0.######},{1:0.######}", result.Location.Latitude, result.Location.Longitude)
                : null;
        }

        /// <summary>The sync client's stored favourite of the place; null when it is not one.</summary>
        private FavoritePlace FetchMELSANORFavorite(SearchResult result)
        {
            return result != null && result.FavoriteId > 0 ? MelsanorClient.LocalMelsanorObject<FavoritePlace>(result.FavoriteId) : null;
        }

        /// <summary>The sync client's stored collection of the user's collection.</summary>
        private EvvoLor.DataModel.Collection FetchMELSANORCollection(Collection collection)
        {
            return MelsanorClient.LocalMelsanorObject<EvvoLor.DataModel.Collection>(collection.Id);
        }

        /// <summary>A stored favourite as a place; null when it is deleted or has no position.</summary>
        private SearchResult ToSearchResult(FavoritePlace favorite)
        {
            if (favorite == null || favorite.deleted || favorite.location == null || favorite.location.position == null)
            {
                return null;
            }
            var result = new SearchResult
            {
                Id = favorite.placesId,
                Title = favorite.name,
                FavoriteTitle = favorite.name,
                FavoriteId = favorite.localId,
                Location = new System.Device.Location.GeoCoordinate(favorite.location.position.latitude, favorite.location.position.longitude)
            };
            if (favorite.location.address != null)
            {
                EvvoLor.DataModel.Address address = favorite.location.address;
                result.Address = new Nokia.Maps.Services.Entities.Place.Address { Street = address.street, House = address.house, PostalCode = address.postalCode, City = address.city, Country = address.country, CountryCode = address.countryCode };
            }
            return result;
        }
    }

    public static class CollectionsHelper
    {
        /// <summary>The collection's list of favourites changed with the place's joining or leaving it.</summary>
        public static void UpdateFavoritesList(Collection collection, SearchResult searchResult)
        {
            collection.LastUpdated = DateTime.UtcNow;
        }
    }

    public static class MelsanorCollectionExtensions
    {
        /// <summary>The sync service's collection as the app's.</summary>
        public static Collection ToMapsCollection(this EvvoLor.DataModel.Collection collection)
        {
            return new Collection(collection.name, "#", new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc).AddMilliseconds(collection.lastModified))
            {
                Id = collection.localId
            };
        }
    }
}
