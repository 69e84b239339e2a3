/*
 * Keeps the My Route component's places and commutes in step with the user's favourite
 * destinations and the signed-in account. Each My Route place stores a favourite id (see
 * FavouriteIdOf), and that id links the two sides for lookups, renames and deletions. Favourite
 * changes reach places through OnFavoritesChanged, and commutes that My Route creates itself get
 * favourites through OnCommuteCreated. CreateCommuteAsync adds any missing favourites and places
 * before asking My Route for a commute, and undoes those additions if creation fails or is
 * cancelled. SynchronizeAsync pulls, syncs favourites, prunes orphan places and pushes;
 * AutomaticSync runs it once a day has passed since the last successful sync.
 */
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Diagnostics;
using System.Device.Location;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Drive.NoA;
using Drive.Entities;
using Drive.Feedback;
using Drive.FrameworkExtensions;
using Drive.Services;
using Drive.Services.Interfaces;
using Drive.Utils;
using Nokia.NMAA;
using Nokia.Noa.Sdk.Interface;

namespace Drive.Services
{
    public class MyRouteStorageService : IMyRouteStorageService
    {
        /// <summary>
        /// Retry delay for AutomaticSync in milliseconds: 2 * 60 * 1000 = 120000, which is two
        /// minutes.
        /// </summary>
        public const int SYNC_DELAY_TIME = 2 * 60 * 1000;

        private readonly IFavoritesService favorites;
        private readonly IMyRoute myRoute;
        private readonly INoAService noaService;
        private readonly IAppSettingsService appSettings;
        private readonly IAnalyticsService analytics;

        public bool IsSynchronizing { get; private set; }
        /// <summary>
        /// Set by CancelCommuteCreation and read by CreateCommuteAsync after each await, so a
        /// cancel that arrives while My Route is working still triggers the rollback.
        /// </summary>
        private bool cancelCommuteCreation;

        public MyRouteStorageService()
            : this(
                Drive.ApplicationContext.Services.FavoritesService,
                Drive.ApplicationContext.Nmaa.GetMyRoute(),
                Drive.ApplicationContext.Services.NoAService,
                Drive.ApplicationContext.Services.AppSettings,
                ApplicationContext.Services.Analytics)
        {
        }

        public MyRouteStorageService(IFavoritesService favorites,
            IMyRoute myRoute, INoAService noaService, IAppSettingsService appSettings, IAnalyticsService analytics)
        {
            this.favorites = favorites;
            this.myRoute = myRoute;
            this.noaService = noaService;
            this.appSettings = appSettings;
            this.analytics = analytics;
            // Sync starts out allowed; AutomaticSync checks this flag along with its other
            // conditions.
            this.IsSyncAllowed = true;

            myRoute.CommuteCreatedEvent += OnCommuteCreated;

            // Sign-in, sign-out and a failed sign-in all re-run SetupAccount on the UI thread, so
            // the My Route credentials and saved account id always follow the current account
            // state.
            noaService.SignInSucceeded += account => FwUtils.RunInUiThread(SetupAccount);
            noaService.SignOutResponseEvent += error => FwUtils.RunInUiThread(SetupAccount);
            noaService.SignInFailed += error => FwUtils.RunInUiThread(SetupAccount);

            // When no one is signed in, only the options are set, so a previously saved account id
            // is neither compared nor replaced.
            if (noaService.IsSignedIn)
                SetupAccount();
            else
                SetMelsanorOptions();

            // Place syncing only happens if the favourites collection raises change notifications;
            // otherwise OnFavoritesChanged is never attached.
            var favoriteStorage = favorites.Favorites as INotifyCollectionChanged;
            if (favoriteStorage != null)
                favoriteStorage.CollectionChanged += OnFavoritesChanged;
        }

        /// <summary>
        /// The toTime argument must have a value, because its .Value is read without a check. When
        /// backTime is given, a return commute from end to start is created after the outgoing one.
        /// </summary>
        public async Task<ICommuteCreatedArgs> CreateCommuteAsync(Destination startPoint, Destination endPoint, DateTime? toTime, DateTime? backTime)
        {
            cancelCommuteCreation = false;

            ICommute commute = null;
            IMyPlace startPlace = null, endPlace = null;

            // These record favourites that this call added itself, so the rollback removes only
            // what it created.
            Destination favouriteToRemove1 = null, favouriteToRemove2 = null;

            if (!favorites.IsFavorite(startPoint))
            {
                favorites.Add(startPoint);
                favouriteToRemove1 = startPoint;
            }
            else
            {
                // If a destination is already a favourite but its id fields do not identify it, it
                // is swapped for the stored favourite equal to it. The stored copy then supplies
                // the id that FindPlace and CreatePlace use. For example, a FavoriteId of 0, or a
                // FavoriteId of 5 with a RemoteId of "5", triggers the swap.
                if (startPoint.FavoriteId <= 0 || startPoint.FavoriteId.ToString() == startPoint.RemoteId)
                    startPoint = favorites.Favorites.FirstOrDefault(x => x.Equals(startPoint));
            }

            if (!favorites.IsFavorite(endPoint))
            {
                favorites.Add(endPoint);
                favouriteToRemove2 = endPoint;
            }
            else
            {
                if (endPoint.FavoriteId <= 0 || endPoint.FavoriteId.ToString() == endPoint.RemoteId)
                    endPoint = favorites.Favorites.FirstOrDefault(x => x.Equals(endPoint));
            }

            IMyPlace startPlaceOnMyRoute = null, endPlaceOnMyRoute = null;

            // An existing My Route place for this favourite is reused. Only a newly created place
            // is kept in startPlace, which marks it for deletion on rollback.
            var foundStartPlace = FindPlace(startPoint);

            if (foundStartPlace == null)
            {
                foundStartPlace = startPlace = CreatePlace(startPoint);
            }

            startPlaceOnMyRoute = foundStartPlace;

            var foundEndPlace = FindPlace(endPoint);

            if (foundEndPlace == null)
            {
                foundEndPlace = endPlace = CreatePlace(endPoint);
            }

            endPlaceOnMyRoute = foundEndPlace;

            // Only the outgoing commute's result is logged and returned unless the return commute
            // fails.
            var creationResult = await myRoute.CreateCommuteAsync(startPlaceOnMyRoute, endPlaceOnMyRoute, toTime.Value.ToUnixTimestamp());
            LogNacEvents(creationResult);

            if (creationResult.Error == 0 && !cancelCommuteCreation)
            {
                commute = creationResult.Commute;

                if (backTime != null)
                {
                    // Waits about 100 ms on a pool thread before the second My Route request.
                    await Task.Run(() => Thread.Sleep(100));
                    var result = await myRoute.CreateCommuteAsync(endPlaceOnMyRoute, startPlaceOnMyRoute, backTime.Value.ToUnixTimestamp());
                    LogNacEvents(result);
                    // A failed return commute replaces the result. Its non-zero Error then sends
                    // the rollback below through, even though the outgoing commute was made.
                    if (result.Error != 0)
                        creationResult = result;
                }
            }

            // Rollback runs on any error or on a cancel. A favourite this call added is removed,
            // which lets OnFavoritesChanged delete its place; clearing startPlace or endPlace
            // keeps that place from being deleted a second time. Whenever a favourite or place is
            // removed, commute is cleared. The commute itself is deleted explicitly only when both
            // endpoints already existed as favourites and places.
            if (creationResult.Error != 0 || cancelCommuteCreation)
            {
                if (favouriteToRemove1 != null)
                {
                    startPlace = null;
                    commute = null;
                    favorites.Remove(favouriteToRemove1);
                }

                if (favouriteToRemove2 != null)
                {
                    endPlace = null;
                    commute = null;
                    favorites.Remove(favouriteToRemove2);
                }

                if (startPlace != null)
                {
                    commute = null;
                    DeletePlace(startPlace);
                }

                if (endPlace != null)
                {
                    commute = null;
                    DeletePlace(endPlace);
                }

                if (commute != null)
                {
                    DeleteCommute(commute);
                }
            }

            return creationResult;
        }

        public void CancelCommuteCreation()
        {
            // Sets the local flag before forwarding, so CreateCommuteAsync still rolls back even
            // if My Route finishes the request anyway.
            cancelCommuteCreation = true;
            myRoute.CancelCommuteCreation();
        }

        /// <summary>
        /// Links both commute ends to their favourites and gives them the favourites' address
        /// titles. The helpers call My Route only when a value actually differs.
        /// </summary>
        public void AssociateFavourites(ICommute commute, Destination startPoint, Destination endPoint)
        {
            SetPlaceFavourite(commute.Start, FavouriteIdOf(startPoint));
            SetPlaceFavourite(commute.End, FavouriteIdOf(endPoint));
            RenamePlace(commute.Start, startPoint.AddressTitle);
            RenamePlace(commute.End, endPoint.AddressTitle);
        }

        public bool DeleteCommute(ICommute commute)
        {
            var deleted = myRoute.DeleteCommute(commute);
            // Logged as a manual deletion whatever My Route returned. The logged count is read
            // after the delete.
            LogNACCommuteDeletedEvent(true);
            return deleted;
        }

        public IList<ICommute> GetAllCommutes()
        {
            return myRoute.Commutes;
        }

        public IList<ICommute> GetCommutesAround(GeoCoordinate geoCoordinate)
        {
            // My Route takes its own coordinate type, so the framework coordinate is converted
            // before the query.
            var coordinate = GeoHelper.ToNMAACoordinates(geoCoordinate);

            return myRoute.GetCommutesStartingNear(coordinate);
        }

        public ICommute GetCommuteById(uint commuteId)
        {
            return myRoute.GetCommuteById(commuteId);
        }

        public async Task<MyRouteError> SynchronizeAsync()
        {
            // The start time is used only for the duration reported to analytics.
            var start = DateTime.Now;
            var error = MyRouteError.InternalError;
            // A call made while a sync is running does no work and returns InternalError, but
            // still logs an analytics event.
            if (!IsSynchronizing)
            {
                IsSynchronizing = true;
                try
                {
                // The steps run in a fixed order: pull from My Route, sync favourites, delete
                // places whose favourites are gone, then push. The push runs only after the first
                // two steps succeed, so pruned places are included in what gets pushed.
                error = await myRoute.PullAsync();

                if (error == MyRouteError.NoError)
                {
                    var response = await favorites.Syncronize();
                    if (response.Succeeded)
                    {
                        RemoveOrphanCommutes();
                        error = await myRoute.PushAsync();
                    }
                    else
                        error = MyRouteError.FavoriteOperationsFail;
                }
                }
                finally
                {
                // Reset in a finally block, so an exception from any await does not leave
                // IsSynchronizing set.
                IsSynchronizing = false;
                }

            }

            // Logged for every call, including skipped and failed ones, with the error name and
            // the elapsed TimeSpan.
            analytics.LogEvent("MC_sync", new Dictionary<string, string>
            {
                { "Error", error.ToString() },
                { "Time", (DateTime.Now-start).ToString() }
            });
            return error;
        }

        public async Task<MyRouteError> CancelSynchronizeAsync()
        {
            return await myRoute.CancelSynchronizeAsync();
        }

        public bool IsSyncAllowed
        {
            get;
            set;
        }

        public Destination GetDestinationForPlace(IMyPlace place)
        {
            // Matches on the same id that places store, so a favourite whose RemoteId is set is
            // matched by RemoteId, never by its local id.
            var destination = favorites.Favorites.FirstOrDefault(x => FavouriteIdOf(x) == place.FavouriteId);
            return destination;
        }

        public async Task<MyRouteError> DeleteUserDataAsync()
        {
            var remoteResult = MyRouteError.NoError;

            // Signed-out users have no remote data, so the remote delete is skipped and the result
            // stays NoError.
            if (noaService.IsSignedIn)
                remoteResult = await myRoute.DeleteRemoteDataAsync();

            // Local data is kept if the remote delete fails, so the returned error leaves both
            // sides unchanged.
            if (remoteResult == MyRouteError.NoError)
                DeleteLocalData();

            return remoteResult;

        }

        /// <summary>
        /// A place with an empty FavouriteId is never treated as an orphan. Only places that name a
        /// favourite that no longer exists are deleted.
        /// </summary>
        private void RemoveOrphanCommutes()
        {
            // get places in 'My route' whose favorites no longer exist
            var placesWithFavorites = myRoute.GetPlaces().Where(place => !string.IsNullOrEmpty(place.FavouriteId) && !favorites.Favorites.Any(favorite => FavouriteIdOf(favorite) == place.FavouriteId));

            // delete places which were removed from favorites
            foreach (var place in placesWithFavorites)
            {
                DeletePlace(place);
            }
        }

        private void RenamePlace(IMyPlace place, string name)
        {
            // Calls My Route only on a real change, which avoids redundant writes.
            if (place.Name != name)
            {
                myRoute.RenamePlace(place, name);
            }
        }

        private void SetPlaceFavourite(IMyPlace place, string favouriteId)
        {
            if (place.FavouriteId != favouriteId)
            {
                myRoute.SetPlaceFavourite(place, favouriteId);
            }
        }

        private void OnCommuteCreated(object sender, ICommuteCreatedArgs e)
        {
            // Only commutes My Route created by itself are handled here. User-created ones are
            // already linked by CreateCommuteAsync and AssociateFavourites.
            if (!e.UserCreatedCommute)
            {
                if (e.Error == MyRouteError.NoError)
                {
                    HandleAutomaticallyCommuteCreation(e.Commute);
                    LogNacEvents(e);
                }
            }
        }

        private void HandleAutomaticallyCommuteCreation(ICommute commute)
        {
            // Each end gets a favourite in order of preference: one already linked by id, then the
            // nearest favourite within 100 m, and as a last resort a new favourite built from the
            // place.
            var from = GetDestinationForPlace(commute.Start) // Possible case: create commute twice
                       ?? FindClosestFavoriteToPlace(commute.Start)
                       ?? CreateFavoriteForPlace(commute.Start);

            var to = GetDestinationForPlace(commute.End) // Possible case: create commute twice
                     ?? FindClosestFavoriteToPlace(commute.End)
                     ?? CreateFavoriteForPlace(commute.End);

            AssociateFavourites(commute, from, to);
        }

        private Destination FindClosestFavoriteToPlace(IMyPlace place)
        {
            var geo = place.Coordinates.ToSystemCoordinates();

            // Sorts every favourite by distance to the place and takes the nearest.
            // GeoCoordinate.GetDistanceTo measures in metres.
            var closest = favorites.Favorites.OrderBy(x => x.Position.GetDistanceTo(geo)).FirstOrDefault();

            // A nearest favourite more than 100 m away is rejected. For example, one 150 m off
            // gives null, so the caller falls back to creating a favourite.
            if (closest == null || geo.GetDistanceTo(closest.Position) > 100d)
                closest = null;

            return closest;
        }

        private Destination CreateFavoriteForPlace(IMyPlace place)
        {
            Destination destination = place.ToDriveDestination();
            // Adding the favourite raises an Add notification. OnFavoritesChanged then renames any
            // place already linked to this id.
            favorites.Add(destination);
            return destination;
        }

        // Find place in MyRoute by favourite
        private IMyPlace FindPlace(Destination destination)
        {
            // Returns the first place linked to the favourite, or null when none exists.
            IMyPlace place = myRoute.GetPlaces()
                .FirstOrDefault(x => x.FavouriteId == FavouriteIdOf(destination));

            return place;
        }

        /// <summary>
        /// The id that a place keeps of its favourite: the account's id, else (a favourite not yet
        /// synced has none) its local id, which OnFavoritesChanged moves to the account's id once
        /// the sync gives it one.
        /// </summary>
        private static string FavouriteIdOf(Destination destination)
        {
            // For example, a favourite with RemoteId "abc" gives "abc"; one with no RemoteId and
            // FavoriteId 7 gives "7".
            return destination.RemoteId ?? destination.FavoriteId.ToString();
        }

        private IMyPlace CreatePlace(Destination destination)
        {
            var coordinates = destination.Position.ToNMAACoordinates();

            // Created new myroute place
            IMyPlace myRoutePlace;
            // The new place stores the favourite's current id. If that is a local id, it is
            // replaced later in OnFavoritesChanged.
            myRoute.CreatePlace(coordinates, destination.AddressTitle, FavouriteIdOf(destination), out myRoutePlace);
            return myRoutePlace;
        }

        private void OnFavoritesChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            switch (e.Action)
            {
                case NotifyCollectionChangedAction.Replace:
                case NotifyCollectionChangedAction.Add:
                    // The places are read once per notification and reused for every new item.
                    var places = myRoute.GetPlaces();

                    foreach (var destination in e.NewItems.Cast<Destination>())
                    {
                        var localId = destination.FavoriteId.ToString();
                        // Rename favourite to updated remote for myRoute places
                        if (destination.RemoteId != null && localId != destination.RemoteId)
                        {
                            foreach (
                                var place in
                                    places.Where(x =>
                                        x.FavouriteId == localId && x.FavouriteId != destination.RemoteId))
                            {
                                SetPlaceFavourite(place, destination.RemoteId);
                            }
                        }

                        // Change addresses
                        foreach (var place in places.Where(x => x.FavouriteId == FavouriteIdOf(destination)))
                        {
                            RenamePlace(place, destination.AddressTitle);
                        }
                    }
                    break;
                case NotifyCollectionChangedAction.Remove:
                    // Removals during a favourites sync that this service did not start are
                    // ignored, which keeps their places. Removals during this service's own sync,
                    // or outside any sync, delete the places.
                    if (favorites.IsSynchronizing && !IsSynchronizing)
                        return;

                    var orphanDeleted = false;

                    // Delete myRoute places corresponding to removed destinations
                    foreach (var destination in e.OldItems.Cast<Destination>())
                    {
                        // Only the first linked place per removed favourite is deleted here.
                        var routePlace =
                            myRoute.GetPlaces().FirstOrDefault(place => place.FavouriteId == FavouriteIdOf(destination));
                        if (routePlace != null)
                        {
                            DeletePlace(routePlace);
                            orphanDeleted = true;
                        }
                    }

                    // One non-manual deletion event per notification, and only if at least one
                    // place was deleted.
                    if (orphanDeleted)
                        LogNACCommuteDeletedEvent(false);
                    break;
            }
        }

        private void DeletePlace(IMyPlace place)
        {
            try
            {
                // Errors from My Route are caught and not rethrown, so rollback and orphan pruning
                // continue past a place that fails to delete. An attached debugger is stopped.
                myRoute.DeletePlace(place);
            }
            catch (Exception ex)
            {
                Debugger.Break();
            }
        }

        private void DeleteLocalData()
        {
            myRoute.DeleteLocalData();
        }

        private void LogNACCommuteDeletedEvent(bool manualDeletion)
        {
            Dictionary<string, string> eventProps = new Dictionary<string, string>();
            eventProps["Manual"] = manualDeletion ? "Yes" : "No";
            // The count is the number of commutes left after the deletion.
            eventProps["Count"] = GetAllCommutes().Count.ToString();

            analytics.LogEvent("MC_commute_deleted", eventProps);
        }

        private void LogNacEvents(ICommuteCreatedArgs e)
        {
            var props = new Dictionary<string, string>
            {
                { "Manual", e.UserCreatedCommute ? "Yes" : "No" },
                { "Count", GetAllCommutes().Count.ToString() },
                { "Error", e.Error.ToString() }
            };

            analytics.LogEvent("MC_commute_created", props);
        }

        private void SetMelsanorOptions()
        {
            // Passes the current account id, defaulting to empty when there is none, along with
            // the token and a service address.
            myRoute.SetMelsanorOptions(noaService.AccountId ?? "", "Bearer " + noaService.Token ?? "",
                "https://melsanor.example/melsanor/v20/");
        }

        private void SetupAccount()
        {
            // A different account signing in clears the previous account's local My Route data.
            // For example, saved "A" and current "B" clears the data; an empty value on either
            // side does not.
            if (!string.IsNullOrEmpty(appSettings.SavedAccountId)
                && !string.IsNullOrEmpty(noaService.AccountId)
                && appSettings.SavedAccountId != noaService.AccountId)
            {
                DeleteLocalData();
            }
            // Credentials are set after any data is cleared and before the new id is saved, so a
            // later call compares against the new account.
            SetMelsanorOptions();
            if (!string.IsNullOrEmpty(noaService.AccountId))
                appSettings.SavedAccountId = noaService.AccountId;
        }

        public static async void AutomaticSync()
        {
            var myRouteStorageService = Drive.ApplicationContext.Services.MyRouteStorage;
            var appSettings = Drive.ApplicationContext.Services.AppSettings;
            var networkInfoService = Drive.ApplicationContext.Services.NetworkInfo;
            var noaService = Drive.ApplicationContext.Services.NoAService;

            // Runs only if no sync has ever succeeded or a full day has passed since the last one.
            // If a sync happened within the last day, no retry is scheduled, so the chain stops
            // until AutomaticSync is called again.
            if (appSettings.LastCommuteSync == null || (DateTime.Now - appSettings.LastCommuteSync.Value) >= TimeSpan.FromDays(1))
            {
                // Every condition must hold: the user and auto-sync settings, the IsSyncAllowed
                // flag, being signed in, online mode, a connection, and either no roaming or
                // Wi-Fi. Otherwise a retry is scheduled two minutes later.
                if (appSettings.MyRouteUserEnabled && appSettings.IsAutoSyncEnabled && myRouteStorageService.IsSyncAllowed && noaService.IsSignedIn
                    && appSettings.Online && networkInfoService.IsConnectionAvaliable() &&
                    (!networkInfoService.IsRoaming() || networkInfoService.HasWifiConnection()))
                {
                    var error = await myRouteStorageService.SynchronizeAsync();

                    if (error == MyRouteError.NoError)
                    {
                        // Only a successful sync records the time, which resets the one-day
                        // window. A failure reschedules instead.
                        appSettings.LastCommuteSync = DateTime.Now;
                    }
                    else
                        Deferred.Execute(AutomaticSync, SYNC_DELAY_TIME);
                }
                else
                    Deferred.Execute(AutomaticSync, SYNC_DELAY_TIME);
            }
        }
    }
}
