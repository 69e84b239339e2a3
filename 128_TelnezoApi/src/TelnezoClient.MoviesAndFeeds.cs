/*
 * Fetches paginated movie, like, feed and followee lists for a user. Each entry point that takes a
 * user card looks up a named operation in the card's operations, wraps it in a new Operation,
 * appends query parameters to its Url, and passes it on. The movie, like and feed requests go to
 * ProcessRequest with a lambda that parses the JSON. Those parsers read the item array under
 * results, turn each element into a model through ObjectFactory, and pair the list with the
 * server's nextPage operation when hasMore is true, or with null otherwise. That returned
 * Operation can be passed back to the Operation-taking overloads to fetch the following page.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Linq.Expressions;
using System.Threading.Tasks;

using Newtonsoft.Json.Linq;

using GalaSoft.MvvmLight.Command;

using Telnezo.Api.Request;
using Telnezo.Api.Response;
using Telnezo.Api.Model;

namespace Telnezo.Api {
    public partial class TelnezoClient : AbstractClient {
        
        public async Task<MoviesResponse> GetMovies(UserCard user, MovieKind? kind = null, bool? contributor = null, bool byEvent = false, int start = 0, int limit = 10) {
            // Each optional parameter ends with '&' and limit comes last, so the string never ends
            // in '&'. Booleans format as True or False, so kind null, contributor true and the
            // defaults give ?contributor=True&byevent=False&start=0&limit=10.
            var paramStr = new StringBuilder("?");
            
            if(kind != null)
                paramStr.AppendFormat("kind={0}&", kind.Value);
            
            if (contributor != null)
                paramStr.AppendFormat("contributor={0}&", contributor.Value);
            
            paramStr.AppendFormat("byevent={0}&", byEvent);
            paramStr.AppendFormat("start={0}&", start);
            paramStr.AppendFormat("limit={0}", limit);
            
            var operation = new Operation(GetOperation("movies", user.Operations));
            operation.Url = operation.Url + paramStr.ToString();
            
            var request = await ProcessRequest<Tuple<List<Cut>, Operation>>(operation, action: (json) => {
                
                var movies = new List<Cut>();
                Operation nextOp = null;

                var jMovies = (JArray) json["results"]["cuts"]["data"];

                foreach (var jMovie in jMovies.Children())
                    movies.Add(ObjectFactory.DeserializeJObject<Cut>((JObject)jMovie));
                

                // A missing hasMore leaves nextOp null, the same as hasMore false. When hasMore is
                // true, the nextPage operation under cuts.operations is deserialized into nextOp.
                if (json["results"]["cuts"]["hasMore"] != null) {
                    var hasMore = json["results"]["cuts"]["hasMore"].Value<bool>();

                    if (hasMore)
                        nextOp = json["results"]["cuts"]["operations"]["nextPage"].ToObject<Operation>();
                }

                return Tuple.Create(movies, nextOp);
            });

            return new MoviesResponse(request.Query, request.Value);
        }




        public async Task<MoviesResponse> GetMyLikes(UserCard user, int limit = 10) {
            var operation = GetOperation("likes", user.Operations);

            var paginatedOp = new Operation(operation);
            var param = new StringBuilder("?");
            param.AppendFormat("limit={0}", limit);
            // The query is appended to the looked-up operation's Url, so limit 10 gives ?limit=10.
            paginatedOp.Url = operation.Url + param;

            var response = await GetMyLikes(paginatedOp);

            return response;
        }

        public async Task<MoviesResponse> GetMyLikes(Operation operation = null)
        {
            // A null operation yields null instead of a request. This lets the null next operation
            // of a last page be passed straight in.
            if (operation == null)
                return null;

            var request = await ProcessRequest<Tuple<List<Cut>, Operation>>(operation, action: (json) =>
            {
                var movies = new List<Cut>();
                Operation next = null;

                var jMovies = (JArray)json["results"]["cuts"]["data"];

                foreach (var jMovie in jMovies.Children())
                    movies.Add(ObjectFactory.DeserializeJObject<Cut>((JObject)jMovie));

                if (json["results"]["cuts"]["hasMore"] != null)
                {
                    var hasMore = json["results"]["cuts"]["hasMore"].Value<bool>();

                    if (hasMore)
                        next = json["results"]["cuts"]["operations"]["nextPage"].ToObject<Operation>();
                }

                return Tuple.Create(movies, next);
            });

            return new MoviesResponse(request.Query, request.Value);
        }

        public async Task<FeedsResponse> GetFeedMovies(UserCard user)
        {
            var operation = GetOperation("feed", user.Operations);

            var paginatedOp = new Operation(operation);
            var param = new StringBuilder("?");
            // A fresh GUID on every call makes each first-page feed URL different. Later pages use
            // the server's nextPage operation as returned, with no new seed added.
            param.AppendFormat("randomseed={0}", Guid.NewGuid().ToString());
            paginatedOp.Url = paginatedOp.Url + param;

            var response = await GetFeedMovies(paginatedOp);

            return response;
        }

        public async Task<FeedsResponse> GetFeedMovies(Operation op) {
            var request = await ProcessRequest<Tuple<List<Feed>, Operation>>(op, action: (json) => {
                
                var movies = new List<Feed>();
                Operation next = null;

                var jMovies = (JArray) json["results"]["activity"]["data"];

                foreach (var jMovie in jMovies.Children())
                    movies.Add(ObjectFactory.DeserializeJObject<Feed>((JObject) jMovie));

                if (json["results"]["activity"]["hasMore"] != null)
                {
                    var hasMore = json["results"]["activity"]["hasMore"].Value<bool>();

                    if (hasMore)
                    {
                        // Unlike the movie parsers, this also checks that nextPage is present. If
                        // hasMore is true but there is no nextPage, the next operation stays null.
                        if (json["results"]["activity"]["operations"]["nextPage"] != null)
                        {
                            next = json["results"]["activity"]["operations"]["nextPage"].ToObject<Operation>();
                        }
                    }
                }

                return Tuple.Create(movies, next);
            });

            return new FeedsResponse(request.Query, request.Value);
        }

        public async Task<FolloweesResponse> GetFollowees(UserCard userCard, int limit = 10) {
            var operation = GetOperation("followees", userCard.Operations);
            
            var paginatedOp = new Operation(operation);
            var param = new StringBuilder("?");
            // Here limit keeps a trailing '&', so limit 10 produces ?limit=10& before the
            // Operation overload runs.
            param.AppendFormat("limit={0}&", limit);
            paginatedOp.Url = paginatedOp.Url + param;
                    
            var response = await GetFollowees(paginatedOp);

            return response;
        }
        
        
    }
    
}
