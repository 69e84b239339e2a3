/*
 * Runs follow, unfollow, follower and followee listing, and movie search by passing an Operation
 * to ProcessRequest with a lambda that pulls the payload out of the returned JSON. The overloads
 * that take a UserCard or search terms first look up a named operation with GetOperation, then
 * hand it to the Operation overload. The list calls return user cards along with next and previous
 * page operations, which can be passed back in to fetch another page. Each result is wrapped in a
 * typed response built from the query and the parsed value.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Newtonsoft.Json.Linq;
using Telnezo.Api.Model;
using Telnezo.Api.Response;

namespace Telnezo.Api
{
    public partial class TelnezoClient
    {
        /// <summary>
        /// Expects results.followees.data to be an array of objects, and each element is cast to
        /// JObject. The tuple is ordered (users, next page, previous page), so next comes before
        /// previous.
        /// </summary>
        public async Task<FolloweesResponse> GetFollowees(Operation op)
        {
            var response = await ProcessRequest(op, null,
                        json =>
                        {
                            List<UserCard> lClientResult = new List<UserCard>();
                            Operation lPrevPage = null;
                            Operation lNextPage = null;

                            JArray lJObjects = (JArray)json["results"]["followees"]["data"];
                            foreach (JToken lData in lJObjects.Children())
                            {
                                UserCard lUser = ObjectFactory.DeserializeJObject<UserCard>((JObject)lData);
                                lClientResult.Add(lUser);
                            }

                            // The operations object must be present, but prevPage and nextPage are
                            // optional. A missing one stays null, which means there is no page in
                            // that direction.
                            if (json["results"]["followees"]["operations"]["prevPage"] != null)
                            {
                                lPrevPage = json["results"]["followees"]["operations"]["prevPage"].ToObject<Operation>();
                            }
                            if (json["results"]["followees"]["operations"]["nextPage"] != null)
                            {
                                lNextPage = json["results"]["followees"]["operations"]["nextPage"].ToObject<Operation>();

                            }

                            return Tuple.Create(lClientResult, lNextPage, lPrevPage);
                        }, true, false, null);

            return new FolloweesResponse(response.Query, response.Value);
        }

        /// <summary>
        /// Appends a limit query to the card's "followers" operation URL, leaving a trailing
        /// ampersand. For example, ".../followers" with limit 20 becomes
        /// ".../followers?limit=20&amp;".
        /// </summary>
        public async Task<FollowersResponse> GetFollowers(UserCard userCard, int limit)
        {
            var baseFollowersOperation = GetOperation("followers", userCard.Operations);

            var request = new Operation(baseFollowersOperation);

            var urlAppend = new System.Text.StringBuilder("?");
            urlAppend.AppendFormat("limit={0}&", limit);
            request.Url += urlAppend;

            var response = await GetFollowers(request);

            return response;
        }

        /// <summary>
        /// Parses the same shape as GetFollowees, reading from results.followers instead.
        /// </summary>
        public async Task<FollowersResponse> GetFollowers(Operation op)
        {
            var response = await ProcessRequest(op, null,
                        json =>
                        {
                            List<UserCard> lClientResult = new List<UserCard>();
                            Operation lPrevPage = null;
                            Operation lNextPage = null;

                            JArray lJObjects = (JArray)json["results"]["followers"]["data"];
                            foreach (JToken lData in lJObjects.Children())
                            {
                                UserCard lUser = ObjectFactory.DeserializeJObject<UserCard>((JObject)lData);

                                lClientResult.Add(lUser);
                            }

                            if (json["results"]["followers"]["operations"]["prevPage"] != null)
                            {
                                lPrevPage = json["results"]["followers"]["operations"]["prevPage"].ToObject<Operation>();
                            }
                            if (json["results"]["followers"]["operations"]["nextPage"] != null)
                            {
                                lNextPage = json["results"]["followers"]["operations"]["nextPage"].ToObject<Operation>();

                            }

                            return Tuple.Create(lClientResult, lNextPage, lPrevPage);
                        }, true, false, null);

            return new FollowersResponse(response.Query, response.Value);
        }

        /// <summary>
        /// When the card carries no "follow" operation, the user is fetched again by id and the
        /// fresh card replaces it only if that call succeeds. Otherwise the lookup below runs on
        /// the original card's operations.
        /// </summary>
        public async Task<FollowResponse> Follow(UserCard user)
        {
            if (GetOperation("follow", user.Operations) == null)
            {
                var resp = await GetUserById(user.Id);
                if (resp.IsSuccess)
                {
                    user = resp.Value;
                }
            }

            var operation = GetOperation("follow", user.Operations);

            return await Follow(operation);
        }

        /// <summary>
        /// The response's "user" value is read with "as JObject", so a missing or non-object value
        /// gives null rather than an exception at the cast.
        /// </summary>
        public async Task<FollowResponse> Follow(Operation operation)
        {
            var response = await ProcessRequest(operation, null, (json) =>
            {
                return ObjectFactory.DeserializeJObject<UserCard>(json["user"] as JObject);
            }, false, false, null);


            return new FollowResponse(response.Query, response.Value);
        }

        /// <summary>
        /// Unlike Follow, this does not fetch the user again, so whatever GetOperation returns for
        /// "unfollow" is passed on as is.
        /// </summary>
        public async Task<FollowResponse> UnFollow(UserCard user)
        {
            var foundOperation = GetOperation("unfollow", user.Operations);

            return await UnFollow(foundOperation);
        }

        public async Task<FollowResponse> UnFollow(Operation operation)
        {
            var response = await ProcessRequest(operation, null, (json) =>
            {
                return ObjectFactory.DeserializeJObject<UserCard>(json["user"] as JObject);
            }, false, false, null);

            return new FollowResponse(response.Query, response.Value);
        }

        /// <summary>
        /// Builds the query as "?terms=" plus the escaped terms, or just "?" when the terms are
        /// blank or whitespace. For example, "star wars" becomes "?terms=star%20wars".
        /// </summary>
        public async Task<MoviesResponse> SearchMovies(Operation operation = null, string searchTerms = "", int skip = 0, int take = 10)
        {
            var args = "?";
            if (!string.IsNullOrWhiteSpace(searchTerms))
            {
                args += string.Format("terms={0}", Uri.EscapeDataString(searchTerms));
            }

            // Any query already on the operation's URL is cut off at the first "?" first. The new
            // terms then replace an earlier query rather than being added after it; for example,
            // ".../search?page=2" becomes ".../search?terms=...".
            var op = GetOperation("searchMovies", null);
            if (op.Url.Contains("?"))
            {
                op.Url = op.Url.Substring(0, op.Url.IndexOf("?"));
            }
            op.Url += args;

            return await SearchMovies(op);
        }

        /// <summary>
        /// Reads results.operations as an OperationList and results.cuts as an array of Cut
        /// objects. Only the next page is returned, with no previous page.
        /// </summary>
        public async Task<MoviesResponse> SearchMovies(Operation operation)
        {
            var response =
                await ProcessRequest(operation, null, json =>
                {
                    var operations = json["results"]["operations"].ToObject<OperationList>();
                    List<Cut> cuts = new List<Cut>();
                    JArray items = (JArray)json["results"]["cuts"];

                    foreach (JToken item in items.Children())
                    {
                        cuts.Add(ObjectFactory.DeserializeJObject<Cut>((JObject)item));
                    }

                    return Tuple.Create(cuts, operations.NextPage);
                });

            // The parsed value is only passed on when the request succeeded; a failure yields a
            // response that carries only the query.
            if (response.IsSuccess)
            {
                return new MoviesResponse(response.Query, response.Value);
            }

            return new MoviesResponse(response.Query);
        }
    }
}
