/*
 * Wraps movie-related service calls: paging through activity, fetching a random or specific clip,
 * liking, unliking, changing privacy, deleting, and resolving a source link. Each method finds or
 * receives an Operation and passes it to ProcessRequest with an optional request body and a lambda
 * that pulls the payload out of the response JSON. The returned query and value are then wrapped
 * in a response type. Cut-based actions look up their operation by name in the cut's own
 * Operations, so an action can run only when that cut lists it.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Threading.Tasks;
using Microsoft.Phone.Info;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Telnezo.Api.Model;
using Telnezo.Api.Request;
using Telnezo.Api.Response;

namespace Telnezo.Api
{
    public partial class TelnezoClient
    {
        /// <summary>
        /// Parses the results.activity object into the activity list plus paging operations. The
        /// tuple is ordered (activities, nextPage, prevPage), so ActivityResponse gets the next
        /// page as its second item.
        /// </summary>
        public async Task<ActivityResponse> GetActivityAsync(Operation op)
        {
            var wrapper = await ProcessRequest<Tuple<List<Activity>, Operation, Operation>>(
                op,
                null,
                json =>
                {
                    var activities = new List<Activity>();
                    Operation prevPage = null;
                    Operation nextPage = null;

                    var activityArray = (JArray)json["results"]["activity"]["data"];
                    foreach (var activityJson in activityArray.Children())
                    {
                        activities.Add(ObjectFactory.DeserializeJObject<Activity>((JObject)activityJson));
                    }

                    // prevPage is read whenever it is present, without regard to hasMore.
                    if (json["results"]["activity"]["operations"]["prevPage"] != null)
                    {
                        prevPage = json["results"]["activity"]["operations"]["prevPage"].ToObject<Operation>();
                    }

                    // nextPage is set only when hasMore is present and true. A missing or false
                    // flag leaves it null, which marks the last page.
                    if (json["results"]["activity"]["hasMore"] != null)
                    {
                        bool hasMore = json["results"]["activity"]["hasMore"].Value<bool>();
                        if (hasMore)
                        {
                            nextPage = json["results"]["activity"]["operations"]["nextPage"].ToObject<Operation>();
                        }
                    }
                    return Tuple.Create(activities, nextPage, prevPage);
                });

            return new ActivityResponse(wrapper.Query, wrapper.Value);
        }

        public async Task<MovieInfoResponse> GetRandomClipAsync(string id = null)
        {
            var movieOp = GetOperation("movie", null);
            // The URL suffix is added to a new Operation built from the looked-up one rather than
            // to the looked-up one itself.
            var op = new Operation(movieOp);
            StringBuilder urlBld = new StringBuilder("?");
            if (!String.IsNullOrWhiteSpace(id))
            {
                urlBld.AppendFormat("id={0}&", id);
            }
            // A new GUID makes each request URL distinct. With id "42" the suffix is
            // "?id=42&randomseed=<guid>", and without an id it is just "?randomseed=<guid>".
            urlBld.AppendFormat("randomseed={0}", Guid.NewGuid());
            op.Url += urlBld;
            var wrapper = await ProcessRequest<Cut>(
                op,
                null, 
                json => ObjectFactory.DeserializeJObject<Cut>((JObject) json["cut"]));
            return new MovieInfoResponse(wrapper.Query, wrapper.Value);
        }

        public async Task<MovieInfoResponse> GetMovieInfoAsync(Operation op)
        {
            var wrapper = await ProcessRequest<Cut>(op, null,
                json => ObjectFactory.DeserializeJObject<Cut>((JObject) json["cut"]),
                true);
            return new MovieInfoResponse(wrapper.Query, wrapper.Value);
        }

        public async Task<MovieInfoResponse> LikeMovieAsync(Cut cut)
        {
            var op = GetOperation("like", cut.Operations);
            // If the cut lists no "like" operation, the method returns null instead of a response,
            // so callers must check for null. The unlike, privacy and delete methods follow the
            // same pattern.
            if (op != null)
            {
                var wrapper = await ProcessRequest<Cut>(
                    op,
                    null,
                    json => ObjectFactory.DeserializeJObject<Cut>((JObject) json["cut"]));
                return new MovieInfoResponse(wrapper.Query, wrapper.Value);
            }
            return null;
        }

        public async Task<MovieInfoResponse> UnlikeMovieAsync(Cut cut)
        {
            var op = GetOperation("unlike", cut.Operations);
            if (op != null)
            {
                var wrapper = await ProcessRequest<Cut>(op, null,
                    json => ObjectFactory.DeserializeJObject<Cut>((JObject) json["cut"]),
                    true);
                return new MovieInfoResponse(wrapper.Query, wrapper.Value);
            }
            return null;
        }

        public async Task<MovieInfoResponse> ChangeMoviePrivacy(Cut cut, PrivacyLevel privacy)
        {
            var op = GetOperation("changeCutPrivacy", cut.Operations);
            if (op != null)
            {
                // The chosen privacy level is sent as the request body. The other calls in this
                // class send no body.
                var request = new ChangePrivacyRequest
                {
                    Privacy = privacy
                };

                var wrapper = await ProcessRequest<Cut>(op, request,
                    json => ObjectFactory.DeserializeJObject<Cut>((JObject)json["cut"]),
                    true);
                return new MovieInfoResponse(wrapper.Query, wrapper.Value);
            }
            return null;
        }

        public async Task<EmptyMovieResponse> DeleteMovieAsync(Cut cut)
        {
            var op = GetOperation("delete", cut.Operations);
            if (op != null)
            {
                // No parser is given, so the response keeps only the query.
                var wrapper = await ProcessRequest<object>(op, null);
                return new EmptyMovieResponse(wrapper.Query);
            }
            return null;
        }

        public async Task<Source> GetSourceLinkAsync(StartSource source)
        {
            StringBuilder urlBld;
            // The source's "get" operation is copied and sent, and the "source" object from the
            // reply is returned directly, without a response wrapper.
            Operation sourceOperation = GetOperation("get", source.Operations);
            Operation userSourceOperation = new Operation(sourceOperation);
            urlBld = new StringBuilder("?");
            userSourceOperation.Url = userSourceOperation.Url;
            var wrapper = await ProcessRequest<Source>(userSourceOperation, null,
                    json => ObjectFactory.DeserializeJObject<Source>((JObject) json["source"]),
                    true);
            return wrapper.Value;
        }

    }
}
