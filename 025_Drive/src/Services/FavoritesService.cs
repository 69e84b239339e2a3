/*
 * Keeps an in-memory, title-ordered collection of favorite destinations in step with a Melsanor
 * client store, converting between the app's Destination type and the FavoritePlace data model in
 * both directions. Add, Update, Remove and RemoveAll work on the local store through the client
 * with OperationScope.LocalScope and patch the observable collection, mostly from completion
 * callbacks. RetrieveFavorites rebuilds the collection from the whole local store. Syncronize
 * hands the NoA account's id, token and country to the client, starts a synchronization and waits
 * on a shared TaskCompletionSource that OnLocalSyncDone completes, reloading favorites on success.
 * The constructor runs SetupAccount once, and sign-in, failed sign-in and sign-out events rerun it
 * on the UI thread to pick the user id and reload.
 */
#region using

using System;
using System.Collections.Generic;
using System.Device.Location;
using System.Linq;
using System.Threading.Tasks;
using Drive.Entities;
using Drive.NoA;
using Drive.Services.Interfaces;
using Drive.Utils;
using EvvoLor;
using EvvoLor.DataModel;
using Nokia.Noa.Sdk.Interface;
using System.Collections.ObjectModel;
using Drive.FrameworkExtensions;
#endregion

namespace Drive.Services
{
    /// <summary>
    /// A service for managing favorite Destinations using the user's account
    /// </summary>
    public class FavoritesService : IFavoritesService
    {
        #region Constants

        /// <summary>
        /// Environment passed to the MelsanorClient built by the parameterless constructor; the
        /// injecting constructor does not use it.
        /// </summary>
        const MelsanorEnvironment MelsanorEnv = MelsanorEnvironment.ExternalTestingEnvironment;

        #endregion Constants

        #region Private fields

        readonly IMelsanorClient melsanorClient;
        readonly IAnalyticsService analytics;
        readonly INoAService noaService;
        readonly IAppSettingsService appSettings;
        /// <summary>
        /// Non-null exactly while a synchronization started by Syncronize is pending:
        /// IsSynchronizing reads it, later callers await its task, and OnLocalSyncDone completes
        /// it.
        /// </summary>
        TaskCompletionSource<FavoriteSyncronizedResponse> synchronizationTaskSource = null;
        #endregion

        #region Public properties and events

        // Properties
        public IEnumerable<Destination> Favorites
        {
            // Returns the live observable collection, so holders of this reference see the
            // inserts, replacements and removals made later by the client callbacks.
            get { return favorites; }
        }

        #endregion Public properties and events
        // Constructor
        public FavoritesService()
            : this(new MelsanorClient(MelsanorEnv), ApplicationContext.Services.Analytics, ApplicationContext.Services.NoAService, ApplicationContext.Services.AppSettings)
        {
            
        }


        // Private members
        private readonly ObservableCollection<Destination> favorites = new ObservableCollection<Destination>();


        /// <summary>
        /// Constructor. Initializes the MELSANOR client, instantiate the dependencies, hooks up NoA events.
        /// </summary>
        /// <param name="melsanorClient">The MELSANOR client</param>
        /// <param name="analytics">The Analytics service</param>
        /// <param name="noaService">The NoA service</param>
        /// <param name="appSettings">The application settings service</param>
        public FavoritesService(IMelsanorClient melsanorClient, IAnalyticsService analytics, INoAService noaService, IAppSettingsService appSettings)
        {
            this.analytics = analytics;
            this.noaService = noaService;
            this.appSettings = appSettings;
            this.melsanorClient = melsanorClient;

            // Each account event ignores its argument and reruns SetupAccount through the UI
            // thread helper, so the user id is chosen again and the collection reloaded after
            // sign-in, failed sign-in or sign-out.
            noaService.SignInSucceeded += account => FwUtils.RunInUiThread(SetupAccount);
            noaService.SignInFailed += error => FwUtils.RunInUiThread(SetupAccount);
            noaService.SignOutResponseEvent += error => FwUtils.RunInUiThread(SetupAccount);

            // Runs once at construction, on the caller's thread, so favorites are requested
            // without waiting for an account event.
            SetupAccount();
        }

        public void Update(Destination destination)
        {
            // Only destinations FavoritesHelper reports as favorites are edited; any other
            // destination is ignored without notice. The local FavoritePlace is loaded by favorite
            // id, and its name and attribution are overwritten from CustomTitle and Type before
            // being written back locally.
            if (FavoritesHelper.IsFavorite(this, destination))
            {
                int favoriteId = FavoritesHelper.GetFavoriteId(this, destination);
                var melsanorObj = melsanorClient.LocalMelsanorObject<FavoritePlace>(favoriteId);
                melsanorObj.name = destination.CustomTitle;
                melsanorObj.attribution = destination.Type;
                melsanorClient.Update(
                    melsanorObj,
                    (response =>
                         {
                             if (response.Status == MelsanorResponseStatus.Completed)
                             {
                                 //Override the contents in the favorites collection
                                 int count = 0;
                                 // count is advanced before the id test, so it ends one past the
                                 // matching index: a match at the third element gives count 3 and
                                 // replaces favorites[2]. The passed destination takes over that
                                 // slot with the old RemoteId, and break leaves the loop right
                                 // after the assignment, so the enumerator is not advanced over
                                 // the changed collection.
                                 foreach (Destination favorite in favorites)
                                 {
                                     count++;
                                     if (favorite.FavoriteId == favoriteId)
                                     {
                                         destination.FavoriteId = favoriteId;
                                         destination.RemoteId = favorite.RemoteId;
                                         favorites[count - 1] = destination;
                                         break;
                                     }
                                 }
                             }
                         }),
                    OperationScope.LocalScope);
                // Logged when the update is issued, whether or not the callback later reports
                // completion.
                analytics.LogEvent("Fav_edited", "param", "menu setting");
            }
        }

        public void RemoveAll()
        {
            // Break enumeration for future modifications if using favorites collection directly
            List<Destination> destinations = favorites.ToList();
            foreach (Destination destination in destinations)
            {
                if (FavoritesHelper.IsFavorite(this, destination))
                {
                    // Each local record is deleted with no callback, and the entry leaves the
                    // collection at once without waiting for the delete outcome; one analytics
                    // event is logged per removed favorite.
                    FavoritePlace melsanorFavorite = melsanorClient.LocalMelsanorObject<FavoritePlace>(FavoritesHelper.GetFavoriteId(this, destination));
                    melsanorClient.Delete(melsanorFavorite, null, OperationScope.LocalScope);
                    favorites.Remove(destination);
                    analytics.LogEvent("Fav_deleted");
                }
            }
        }

        public void Remove(Destination destination)
        {
            if (FavoritesHelper.IsFavorite(this, destination))
            {
                // The helper's id is stored on the passed destination and used to load the local
                // record. The collection entry is removed only when the delete completes, matched
                // through Remove's equality test.
                destination.FavoriteId = FavoritesHelper.GetFavoriteId(this, destination);

                FavoritePlace melsanorFavorite = melsanorClient.LocalMelsanorObject<FavoritePlace>(destination.FavoriteId);
                melsanorClient.Delete(melsanorFavorite, response =>
                {
                    if (response.Status == MelsanorResponseStatus.Completed)
                    {
                        favorites.Remove(destination);
                    }
                }, OperationScope.LocalScope);
                // Logged as soon as the delete is issued, before its callback runs.
                analytics.LogEvent("Fav_deleted");
            }
        }


        /// <summary>
        /// Loads the locally stored favorites into the favorites collection
        /// </summary>
        public void RetrieveFavorites()
        {
            melsanorClient.RetrieveAll<FavoritePlace>(response =>
                                                      {
                                                          // A response that is not Completed leaves the
                                                          // collection untouched.
                                                          if (response.Status == MelsanorResponseStatus.Completed)
                                                          {
                                                             // Deleted places (the store keeps and lists them,
                                                             // so that the deletion goes to the service),
                                                             // places with no location, no position or an
                                                             // out-of-range coordinate pair are skipped before
                                                             // conversion, and the remaining list is ordered by
                                                             // AddressTitle to match the insert order used when
                                                             // registering.
                                                             var addedPlaces =
                                                                  from x in
                                                                      response.Data.Where(
                                                                          x => !x.deleted && (x.location != null) && (x.location.position != null)
                                                                               && GeoHelper.IsValidCoordinatePair(x.location.position.latitude, x.location.position.longitude))
                                                                      .Select(x => FavoritePlaceToDestination(x))
                                                                      .Where(x => x.Position != null)
                                                                 orderby x.AddressTitle
                                                                  select x;

                                                              //Look for elements to be deleted
                                                              var toBeRemoved = favorites.Except(addedPlaces).ToList();
                                                              // addedPlaces is a deferred LINQ query, so Except
                                                              // and the refill loop each evaluate it, converting
                                                              // the response data afresh each time.
                                                              foreach (var item in toBeRemoved)
                                                              {
                                                                  favorites.Remove(item);
                                                              }

                                                              // After the removals the collection is cleared and
                                                              // refilled from the query, so a completed retrieval
                                                              // rebuilds favorites entirely, raising change
                                                              // notifications for each removal, the reset and each
                                                              // add.
                                                              favorites.Clear();
                                                              foreach (Destination favorite in addedPlaces)
                                                              {
                                                                  favorites.Add(favorite);
                                                              }
                                                          }
                                                      }
                                                      ,OperationScope.LocalScope);
        }

        /// <summary>
        /// Adds a destination to the favorites
        /// </summary>
        public void Add(Destination destination)
        {
            // A blank or whitespace CustomTitle falls back to AddressTitle, because
            // DestinationToFavoritePlace stores CustomTitle as the place name.
            if (string.IsNullOrWhiteSpace(destination.CustomTitle))
            {
                destination.CustomTitle = destination.AddressTitle;
            }
            RegisterDestination(destination);
            // Logged even when RegisterDestination returns early for an existing favorite or a
            // missing position.
            analytics.LogEvent("Fav_added");
        }

        /// <summary>
        /// Synchronizes all the places within favorites online and offline
        /// </summary>
        /// <returns></returns>
        public async Task<FavoriteSyncronizedResponse> Syncronize()
        {
            FavoriteSyncronizedResponse melsanorResponse;
            // A caller arriving during a pending sync awaits the same task and receives the same
            // response instance; only the caller that started the sync resets the source.
            if (IsSynchronizing)
            {
                melsanorResponse = await synchronizationTaskSource.Task;
            }
            else
            {
                synchronizationTaskSource = new TaskCompletionSource<FavoriteSyncronizedResponse>();
                // Credentials are copied from the NoA service at every start, so a sync uses the
                // account current at that moment rather than an id SetupAccount may have taken
                // from saved settings.
                melsanorClient.UserId = noaService.AccountId;
                melsanorClient.BearerToken = noaService.Token;
                melsanorClient.UserCountry = noaService.Country;

                melsanorClient.Synchronize<FavoritePlace>(OnLocalSyncDone);
                melsanorResponse = await synchronizationTaskSource.Task;
                // Between SetResult in OnLocalSyncDone and this line IsSynchronizing still reports
                // true, so a caller arriving in that gap awaits the already completed task and
                // gets the same result.
                synchronizationTaskSource = null;
            }

            return melsanorResponse;
        }

        public bool IsSynchronizing
        {
            get { return synchronizationTaskSource != null; }
        }

        /// <summary>
        /// Sends a request to MELSANOR to save a destination to the list of favorites
        /// </summary>
        /// <param name="destination">The destination to be saved</param>
        private void RegisterDestination(Destination destination)
        {
            // An existing favorite is not registered again; the passed destination just copies
            // FavoriteId and RemoteId from the equal entry in the collection.
            if (FavoritesHelper.IsFavorite(this, destination))
            {
                Destination original = Favorites.FirstOrDefault(x => x.Equals(destination));
                destination.FavoriteId = original.FavoriteId;
                destination.RemoteId = original.RemoteId;
                return;
            }
            if (destination.Position == null)
            {
                // no position => not favoribale
                return;
            }
            

            FavoritePlace melsanorFavorite = DestinationToFavoritePlace(destination);

            melsanorClient.Register(melsanorFavorite, delegate(MelsanorResponse<FavoritePlace> response)
            {
                if (response.Status == MelsanorResponseStatus.Completed)
                {
                    // The store's localId becomes FavoriteId; RemoteId is left as it was.
                    destination.FavoriteId = response.Data.localId;
                    // The insert index counts entries whose AddressTitle sorts at or before the
                    // new one, which keeps the list ordered like RetrieveFavorites. With titles
                    // Airport, Home and Work, a new Gym counts only Airport, so it goes to index
                    // 1; an equal title lands after the existing equal entries.
                    int index = favorites.Count(x => destination.AddressTitle.CompareTo(x.AddressTitle) >= 0);
                    favorites.Insert(index, destination);
                }
            }, OperationScope.LocalScope);
        }

        #region Statics methods

        /// <summary>
        /// Converts a destination object to the MELSANOR format (FavoritePlace)
        /// </summary>
        /// <param name="destination">The destination object to be converted</param>
        /// <returns>The favorite place corresponding to the destination converted</returns>
        private static FavoritePlace DestinationToFavoritePlace(Destination destination)
        {
            // CategoryId is written as its decimal string, so 12 becomes "12", which
            // FavoritePlaceToDestination parses back with Int32.TryParse. The location is always
            // created, and address and position are added only when the destination has them.
            var melsanorFavorite = new FavoritePlace
            {
                name = destination.CustomTitle,
                attribution = destination.Type,
                location = new Location(), 
                categories = new List<Category>()
                                 {
                                     new Category() {categoryId = destination.CategoryId.ToString()}
                                 }
            };

            if (destination.Address != null)
            {
                melsanorFavorite.location.address = new EvvoLor.DataModel.Address
                {
                    city = destination.Address.City,
                    country = destination.Address.Country,
                    countryCode = destination.Address.CountryCode,
                    state = destination.Address.StateCode,
                    county = destination.Address.County,
                    district = destination.Address.District,
                    house = destination.Address.HouseNumber,
                    postalCode = destination.Address.PostCode,
                    street = destination.Address.StreetName
                };
            }
            if (destination.Position != null)
            {
                melsanorFavorite.location.position = new EvvoLor.DataModel.GeoCoordinate
                 {
                     latitude = destination.Position.Latitude,
                     longitude = destination.Position.Longitude
                 };
            }

            return melsanorFavorite;
        }

        /// <summary>
        /// Converts a favorite place object to the destination format
        /// </summary>
        /// <param name="favoritePlace">The favorite place to be converted</param>
        /// <returns>The destination corresponding to the favorite place converted</returns>
        private static Destination FavoritePlaceToDestination(FavoritePlace favoritePlace)
        {
            // Title and CustomTitle both take the stored name; localId maps to FavoriteId,
            // placesId to PlaceId and id to RemoteId.
            Destination destination = new Destination
            {
                CustomTitle = favoritePlace.name,
                Title = favoritePlace.name, 
                Type = favoritePlace.attribution,
                FavoriteId = favoritePlace.localId, 
                PlaceId = favoritePlace.placesId,
                RemoteId = favoritePlace.id
            };

            // Only the first category counts. "12" parses to 12, a non-numeric id goes through
            // ConvertNewToOldCategory, and a null or empty category list gives -1.
            if (favoritePlace.categories != null && favoritePlace.categories.Any())
            {
                string catIdString = favoritePlace.categories.First().categoryId;
                int catId;
                if (Int32.TryParse(catIdString, out catId))
                {
                    destination.CategoryId = catId;
                }
                else
                {
                    destination.CategoryId = catIdString.ConvertNewToOldCategory();
                }
            }else
            {
                destination.CategoryId = -1;
            }
            
            // Address and Position stay unset when the stored location or its parts are missing.
            // RetrieveFavorites filters on the raw position before conversion and on Position
            // after it.
            if (favoritePlace.location != null)
            {
                if (favoritePlace.location.address != null)
                {
                    destination.Address = new Drive.Entities.Address
                    {
                        City = favoritePlace.location.address.city,
                        Country = favoritePlace.location.address.country,
                        CountryCode = favoritePlace.location.address.countryCode,
                        StateCode = favoritePlace.location.address.state,
                        County = favoritePlace.location.address.county,
                        District = favoritePlace.location.address.district,
                        HouseNumber = favoritePlace.location.address.house,
                        PostCode = favoritePlace.location.address.postalCode,
                        StreetName = favoritePlace.location.address.street
                    };
                }

                if (favoritePlace.location.position != null)
                {
                    destination.Position = new System.Device.Location.GeoCoordinate
                    {
                        Latitude = favoritePlace.location.position.latitude,
                        Longitude = favoritePlace.location.position.longitude
                    };
                }
            }


            return destination;
        }


        #endregion

        /// <summary>
        /// Set up the user for favorites
        /// </summary>
        private void SetupAccount()
        {
            // The signed-in account id is used when present; when AccountId is null the client
            // falls back to appSettings.SavedAccountId before the local favorites are loaded.
            melsanorClient.UserId = noaService.AccountId ?? appSettings.SavedAccountId;
            RetrieveFavorites();
        }

        private void OnLocalSyncDone(MelsanorSynchronizeResponse<FavoritePlace> melsanorResponse)
        {
            // A callback that arrives when no Syncronize call is pending is ignored.
            if (synchronizationTaskSource == null) { return; }
            // Succeeded is true for every status except Error, TimedOut and Aborted. Aborted gives
            // Succeeded false and Cancelled true, while Completed gives Succeeded true and
            // Cancelled false.
            var favoriteResponse = new FavoriteSyncronizedResponse
            {
                Succeeded = (melsanorResponse.Status != MelsanorResponseStatus.Error &&
                            melsanorResponse.Status != MelsanorResponseStatus.TimedOut &&
                            melsanorResponse.Status != MelsanorResponseStatus.Aborted),

                Cancelled = melsanorResponse.Status == MelsanorResponseStatus.Aborted
            };

            if (!favoriteResponse.Succeeded)
            {
                favoriteResponse.ErrorMessage = melsanorResponse.ErrorMessage;
            }
            else
            {
                // Only a successful sync reloads the collection. A failure keeps the current
                // favorites and passes on the client's error message.
                RetrieveFavorites();
            }

            // Completing the task resumes every Syncronize caller awaiting it, including the one
            // that started the sync.
            synchronizationTaskSource.SetResult(favoriteResponse);
        }
    }
}
