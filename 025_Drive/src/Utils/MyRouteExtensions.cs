/*
 * Turns the event-driven IMyRoute operations into awaitable tasks and converts NMAA place and
 * address objects into the app's Destination and Address entities. Each async method passes
 * AsyncHelper.ExecuteAsync three things: a predicate over the completion event's value, the call
 * that starts the operation, and actions that subscribe and unsubscribe the completion handler.
 * The awaited result is that event's error value, or its arguments for commute creation. Pull,
 * push, delete and cancel all listen on the same Synchronized event.
 */
using Drive.Common.Assets.i18n;
using Drive.Common.Entities;
using System;
using System.Threading.Tasks;
using Nokia.NMAA;
using Drive.Entities;

namespace Drive.Utils
{
    public static class MyRouteExtensions
    {
        public static async Task<MyRouteError> PullAsync(this IMyRoute myRoute)
        {
            MyRouteError error;
            // The add and remove lambdas let the helper attach its own handler to Synchronized and
            // detach it afterwards.
            error = await AsyncHelper.ExecuteAsync<MyRouteError>(
                CheckPullRequestError,
                () => myRoute.Pull(),
                (handler) => myRoute.Synchronized += handler,
                (handler) => myRoute.Synchronized -= handler
                );
            return error;
        }

        public static async Task<MyRouteError> PushAsync(this IMyRoute myRoute)
        {
            MyRouteError error;
            error = await AsyncHelper.ExecuteAsync<MyRouteError>(
                CheckPushRequestError,
                () => myRoute.Push(),
                (handler) => myRoute.Synchronized += handler,
                (handler) => myRoute.Synchronized -= handler
                );
            return error;
        }

        public static async Task<MyRouteError> DeleteRemoteDataAsync(this IMyRoute myRoute)
        {
            MyRouteError error;
            error = await AsyncHelper.ExecuteAsync<MyRouteError>(
                CheckDeleteRemoteDataError,
                () => myRoute.DeleteRemoteData(),
                (handler) => myRoute.Synchronized += handler,
                (handler) => myRoute.Synchronized -= handler
                );
            return error;
        }

        public static async Task<MyRouteError> CancelSynchronizeAsync(this IMyRoute myRoute)
        {
            MyRouteError error;
            error = await AsyncHelper.ExecuteAsync<MyRouteError>(
                CheckCancelSynchronizeError,
                () => myRoute.CancelSync(),
                (handler) => myRoute.Synchronized += handler,
                (handler) => myRoute.Synchronized -= handler
                );
            return error;
        }

        /// <summary>
        /// The predicate reads UserCreatedCommute from the CommuteCreated arguments, and the whole
        /// arguments object is returned rather than just the commute.
        /// </summary>
        public static async Task<ICommuteCreatedArgs> CreateCommuteAsync(this IMyRoute myRoute, IMyPlace startPlace, IMyPlace endPlace, long startTime)
        {
            var result = await AsyncHelper.ExecuteAsync<ICommuteCreatedArgs>(
                args => args.UserCreatedCommute,
                () => myRoute.CreateCommute(startPlace, endPlace, startTime),
                handler => myRoute.CommuteCreated += handler,
                handler => myRoute.CommuteCreated -= handler);
            return result;
        }

        public static Address ToDriveAddress(this IAddress input)
        {

            // Several field names differ between the two types: House becomes HouseNumber,
            // PostalCode becomes PostCode, Street becomes StreetName and Neighborhood becomes
            // Township. An empty CountryCode becomes null, while other empty strings are copied as
            // they are.
            var result = new Address
            {
                City = input.City,
                Country = input.Country,
                CountryCode = string.IsNullOrEmpty(input.CountryCode)?null: input.CountryCode
                ,County = input.County,
                District = input.District,
                HouseNumber = input.House,
                PostCode = input.PostalCode, 
                StateCode = input.StateCode,
                StreetName = input.Street,
                Township = input.Neighborhood
            };
            return result;
        }

        public static Destination ToDriveDestination(this IMyPlace iMyPlace)
        {
            var result = new Destination();
            result.Position = GeoHelper.ToSystemCoordinates(iMyPlace.Coordinates);
            result.Address = iMyPlace.Address.ToDriveAddress();

            // A null or empty name gets a generated undefined-favourite title from the favourites
            // service and Type "Unknown"; named places leave Type unset.
            var namelessResults = string.IsNullOrEmpty(iMyPlace.Name);
            result.CustomTitle = namelessResults ? FavoritesHelper.GetUndefinedFavoriteTitle(ApplicationContext.Services.FavoritesService) : iMyPlace.Name;
            if (namelessResults)
            {
                // This will make sure the user edited custom icon will not get overriden by location provider icons.
                result.Type = "Unknown";
            }

            return result;
        }

        private static bool CheckPullRequestError(MyRouteError error)
        {
            // Predicate for Pull; true only for MyRouteError.None.
            return error == MyRouteError.None;
        }

        private static bool CheckPushRequestError(MyRouteError error)
        {
            // Predicate for Push; true only for MyRouteError.None.
            return error == MyRouteError.None;
        }

        private static bool CheckDeleteRemoteDataError(MyRouteError error)
        {
            // Predicate for DeleteRemoteData; true only for MyRouteError.None.
            return error == MyRouteError.None;
        }

        private static bool CheckCancelSynchronizeError(MyRouteError error)
        {
            // Inverted compared with the other three predicates: true for any value except
            // MyRouteError.None.
            return error != MyRouteError.None;
        }
    }
}
