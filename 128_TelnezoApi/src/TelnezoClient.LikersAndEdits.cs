namespace Telnezo.Api
{
    using GalaSoft.MvvmLight.Messaging;
    using Newtonsoft.Json;
    using Newtonsoft.Json.Linq;
    using System;
    using System.Collections.Generic;
    using System.Globalization;
    using System.Text;
    using System.Threading.Tasks;
    using Telnezo.Api.Model;
    using Telnezo.Api.Model.Messages;
    using Telnezo.Api.Request;
    using Telnezo.Api.Response;

    public partial class TelnezoClient
    {
        /// <summary>
        /// Gets the users that liked a particular cut.
        /// </summary>
        /// <param name="cut">The cut to get likers for.</param>
        public async Task<Response.LikersResponse> GetLikersAsync(Cut cut)
        {
            var op = GetOperation("likers", cut.Operations);
            return await GetLikers(op);
        }

        /// <summary>
        /// Retrieves a list of users that liked a cut.
        /// </summary>
        /// <param name="op">The likers operation.</param>
        public async Task<Response.LikersResponse> GetLikers(Operation op)
        {
            // A null operation, as when the cut offers no likers operation, yields a null response
            // instead of a request.
            if (op != null)
            {
                // The parsed result pairs this page of users with the operation for the next page,
                // so callers can page by passing that operation back to GetLikers.
                var response = await ProcessRequest<Tuple<List<UserCard>, Operation>>(
                    op,
                    null,
                    json =>
                    {
                        var users = new List<UserCard>();
                        Operation nextOp = null;

                        // The response must hold results.users.data as an array; a missing node or
                        // another JSON type throws here rather than giving an empty list.
                        var values = (JArray)json["results"]["users"]["data"];
                        foreach (var val in values.Children())
                        {
                            users.Add(ObjectFactory.DeserializeJObject<UserCard>((JObject)val));
                        }

                        var hasMore = (bool)json["results"]["users"]["hasMore"];
                        // A next-page operation is read only when hasMore is true; otherwise the
                        // second tuple item stays null, which marks the last page.
                        if (hasMore)
                        {
                            nextOp = ObjectFactory.DeserializeJObject<Operation>((JObject)json["results"]["users"]["operations"]["nextPage"]);
                        }
                        return new Tuple<List<UserCard>, Operation>(users, nextOp);
                    });

                // The tuple is passed on whole, so the response carries both the users and the
                // next-page operation.
                return new Response.LikersResponse(response.Query, response.Value);
            }

            return null;
        }

        /// <summary>
        /// Gets a list of filters that can be applied to the video.
        /// </summary>
        public async Task<Response.VideoFiltersResponse> GetVideoFiltersAsync()
        {
            // Only the operation part of the created pair is used here.
            var operation = CreateOperation("GET", "filters").Item2;
            if (operation != null)
            {
                return await GetVideoFilters(operation);
            }

            return null;
        }

        /// <summary>
        /// Retrieves the video filters that can be applied.
        /// </summary>
        /// <param name="op">The video filters operation.</param>
        public async Task<Response.VideoFiltersResponse> GetVideoFilters(Operation op)
        {
            if (op != null)
            {
                var response = await ProcessRequest<List<VideoFilter>>(
                    op,
                    null,
                    json =>
                    {
                        var list = new List<VideoFilter>();
                        // An absent "filters" key makes this cast null and the loop throw, so the
                        // server must always return the array.
                        var values = (JArray)json["filters"];
                        foreach (var val in values.Children())
                        {
                            list.Add(ObjectFactory.DeserializeJObject<VideoFilter>((JObject)val));
                        }
                        return list;
                    });

                return new VideoFiltersResponse(response.Query, response.Value);
            }

            return null;
        }

        /// <summary>
        /// Gets the detailed edit data for a cut request.
        /// </summary>
        /// <param name="cut">The cut to get edit data for.</param>
        public async Task<GetEditDataResponse> GetEditDataAsync(Cut cut)
        {
            var op = GetOperation("editData", cut.Operations);
            // Unlike GetLikers, there is no null check on op here, so a cut without an editData
            // operation goes straight to ProcessRequest.
            var response = await ProcessRequest<EditData>(
                op,
                null,
                json => { return ObjectFactory.DeserializeJObject<EditData>(json); },
                true);

            return new GetEditDataResponse(response.Query, response.Value);
        }

        /// <summary>
        /// Creates an edit for a cut.
        /// </summary>
        /// <param name="editData">The edit data.</param>
        /// <param name="cutPoints">The list of cutpoints to edit.</param>
        /// <param name="visibility">Visibility of the edit.</param>
        /// <param name="comment">The comment associated with the edit.</param>
        public async Task<CreateCutEditResponse> CreateCutEditAsync(EditData editData, List<EditCutPoint> cutPoints, VisibilityLevel visibility, string comment)
        {
            var op = GetOperation("createCutEdit", editData.Operations);
            // The cut points are copied into a new collection, so later changes to the caller's
            // list do not alter the request.
            var request = new CreateCutEditRequest()
            {
                EditCutPoints = new System.Collections.ObjectModel.Collection<EditCutPoint>(cutPoints),
                Visibility = visibility,
                Comment = comment
            };
            var response = await ProcessRequest<Cut>(
                op,
                request,
                json => { return ObjectFactory.DeserializeJObject<Cut>(json); },
                true,
                true);

            return new CreateCutEditResponse(response.Query, response.Value);
        }

        /// <summary>
        /// Gets the user's client capabilities.
        /// </summary>
        /// <param name="userCard">User card containing the capabilities operation.</param>
        /// <param name="lat">The client's approx. latitude. Used to check geofence eligibility.</param>
        /// <param name="lng">The client's approx. longitude. Used to check geofence eligibility.</param>
        public async Task<UserCapabilitiesResponse> GetUserCapabilitiesAsync(UserCard userCard, float? lat, float? lng)
        {
            // The fetched operation is wrapped in a new one before its Url is appended to, so the
            // shared operation on the user card keeps its original Url across repeated calls.
            var op = new Operation(GetOperation("capabilities", userCard.Operations));

            var urlParams = new StringBuilder("?");
            // The random seed gives each request a unique query string, so a cached reply is not
            // reused; it also always makes "?" followed by a parameter, so lat and lng can safely
            // start with "&".
            urlParams.AppendFormat("randomseed={0}", Guid.NewGuid().ToString());
            // Latitude and longitude are added independently, so either can be sent without the
            // other; both null sends only the seed.
            if (lat.HasValue)
            {
                // Invariant culture keeps the decimal point a period on devices whose culture uses
                // a comma; 47.5 is sent as "lat=47.5", not "lat=47,5".
                urlParams.AppendFormat(CultureInfo.InvariantCulture, "&lat={0}", lat.Value);
            }
            if (lng.HasValue)
            {
                urlParams.AppendFormat(CultureInfo.InvariantCulture, "&lng={0}", lng.Value);
            }
            op.Url += urlParams;

            var response = await ProcessRequest<UserCapabilities>(
                op,
                null,
                json => { return ObjectFactory.DeserializeJObject<UserCapabilities>((JObject)json["capabilities"]); },
                true);

            return new UserCapabilitiesResponse(response.Query, response.Value);
        }


        ///<summary>
        /// Returns a list of cuts that geolocate to the provided latitude and longitude.
        /// </summary>
        /// <param name="value">The user card containing the nearby operation.</param>
        /// <param name="latitude">Geolocation latitude.</param>
        /// <param name="longitude">Geolocation longitude.</param>
        /// <param name="kind">Kind of nearby cuts to retrieve.</param>
        public async Task<NearbyResponse> NearbyAsync(UserCard value, double latitude, double longitude, NearbyKind kind)
        {
            NearbyResponse response = null;
            // Coordinates are narrowed to float, keeping about seven significant digits.
            var nearbyReq = new NearbyRequest()
            {
                Latitude = (float)latitude,
                Longitude = (float)longitude,
                Kind = kind == NearbyKind.Ready ? "ready" : "recording"
            };
            // No parser is passed, so ProcessRequest alone decides how the reply becomes a Nearby
            // value.
            var res = await ProcessRequest<Nearby>(GetOperation("nearby", value.Operations), nearbyReq, null, true);
            response = new NearbyResponse(res.Query, res.Value);
            return response;
        }

    }
}
