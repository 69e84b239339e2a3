/*
 * Friend, comment, push-registration and paging calls each find a named operation, run it through
 * ProcessRequest with a callback that parses the JSON reply, and wrap the returned query plus
 * parsed value in a typed response. Friend partitioning and suggested users come from a user
 * card's operations, and comments come from a cut's operations. The paging methods pull page
 * operations out of the reply, and a caller can pass these back into
 * FindSuggestedFriends(Operation) or LoadMore to fetch later pages. AddComment and SetMpnsUri
 * ignore the reply body and keep only the query.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Ink;
using System.Windows.Media.Animation;
using System.Threading.Tasks;
using Microsoft.Phone.Shell;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Telnezo.Api;
using Telnezo.Api.Model;
using Telnezo.Api.Request;
using Telnezo.Api.Response;


namespace Telnezo.Api
{
    public partial class TelnezoClient
    {
       
        /// <summary>
        /// Returns null when the user is null or when both lists are null, so passing only one of
        /// the two lists is allowed. It also returns null when the user card has no
        /// partitionFriends operation.
        /// </summary>
        public async Task<PartitionFriendsResponse> PartitionFriends(UserCard user, IList<string> facebookIds, IList<string> contactEmails)
        {
            PartitionFriendsResponse response = null;

            if (user == null || (facebookIds == null && contactEmails == null))
                return null;

            //find the operation
            Operation operation = GetOperation("partitionFriends", user.Operations);

            if (operation != null)
            {
                PartitionFriendsRequest request = new PartitionFriendsRequest { FacebookIds = facebookIds, ContactEmails = contactEmails };
                // The tuple holds the Facebook results first (following, notFollowing, notUsers)
                // and then the contact results in the same order. Users who are already on the
                // service come back as UserCards, and the rest come back as plain strings.
                var wrapper = await ProcessRequest<Tuple<IList<UserCard>, IList<UserCard>, IList<string>, IList<UserCard>, IList<UserCard>, IList<string>>>
                                                       (operation,
                                                        request,
                                                        (json) =>
                                                        {
                                                            // These empty lists are always replaced by the
                                                            // deserialized arrays below. They are never returned
                                                            // empty unless the reply holds empty arrays.
                                                            IList<UserCard> followingFacebookFriends = new List<UserCard>();
                                                            IList<UserCard> notFollowingFacebookFriends = new List<UserCard>();
                                                            IList<string> notUsersFacebookFriends = new List<string>();

                                                            IList<UserCard> followingContactFriends = new List<UserCard>();
                                                            IList<UserCard> notFollowingContactFriends = new List<UserCard>();
                                                            IList<string> notUsersContactFriends = new List<string>();

                                                            // Each of the six paths is read without a check. If
                                                            // the "facebook" or "contacts" section or any of its
                                                            // arrays is missing, the callback throws instead of
                                                            // giving an empty list.
                                                            JArray followingArray = (JArray)json["results"]["facebook"]["following"];
                                                            followingFacebookFriends = followingArray.ToObject<IList<UserCard>>();

                                                            followingArray = (JArray)json["results"]["facebook"]["notFollowing"];
                                                            notFollowingFacebookFriends = followingArray.ToObject<IList<UserCard>>();

                                                            followingArray = (JArray)json["results"]["facebook"]["notUsers"];
                                                            notUsersFacebookFriends = followingArray.ToObject<IList<string>>();

                                                            followingArray = (JArray)json["results"]["contacts"]["following"];
                                                            followingContactFriends = followingArray.ToObject<IList<UserCard>>();

                                                            followingArray = (JArray)json["results"]["contacts"]["notFollowing"];
                                                            notFollowingContactFriends = followingArray.ToObject<IList<UserCard>>();

                                                            followingArray = (JArray)json["results"]["contacts"]["notUsers"];
                                                            notUsersContactFriends = followingArray.ToObject<IList<string>>();

                                                            return new Tuple< IList<UserCard>, IList<UserCard>, IList<string>, IList<UserCard>, IList<UserCard>, IList<string>>
                                                                                (followingFacebookFriends,
                                                                                 notFollowingFacebookFriends,
                                                                                 notUsersFacebookFriends,
                                                                                 followingContactFriends,
                                                                                 notFollowingContactFriends,
                                                                                 notUsersContactFriends);
                                                        });
                // The response is only built when the operation exists, so the null set at the top
                // is what callers get otherwise.
                response = new PartitionFriendsResponse(wrapper.Query, wrapper.Value);
            }

            return response;
        }

        /// <summary>
        /// Gets the users suggested for the user to follow
        /// </summary>
        /// <param name="userCard">UserCard of the user</param>
        /// <returns>Suggested users with the next and previous page operations</returns>
        public async Task<FolloweesResponse> FindSuggestedFriends(UserCard userCard)
        {
            // Throws if userCard is null. If the card has no suggestedFollowees operation, the
            // overload below gets null and returns null.
            Operation operation = GetOperation("suggestedFollowees", userCard.Operations);
            return await this.FindSuggestedFriends(operation);
        }

        /// <summary>
        /// Also serves paging: pass the next or previous page operation from an earlier
        /// FolloweesResponse to fetch that page.
        /// </summary>
        public async Task<FolloweesResponse> FindSuggestedFriends(Operation op)
        {
            FolloweesResponse response = null;

            if (op != null)
            {
                // The request body is null, so the operation alone decides the call.
                var wrapper = await ProcessRequest<Tuple<List<UserCard>, Operation, Operation>>(op, null,
                    (json) =>
                    {
                        List<UserCard> cards = new List<UserCard>();
                        Operation operationNextPage = null;
                        Operation operationPrevPage = null;

                        // Every element of users.data must be a JSON object, because each one is
                        // cast to JObject before it is deserialized.
                        JArray jsonCards = (JArray)json["results"]["users"]["data"];
                        foreach (var jsonCard in jsonCards.Children())
                        {
                            cards.Add(ObjectFactory.DeserializeJObject<UserCard>((JObject)jsonCard));
                        }

                        // Any exception while reading paging data is swallowed, so the cards
                        // already parsed are still returned. For example, hasMore=true with no
                        // "operations" object throws on the next index, and the result is cards
                        // with both page operations null.
                        try
                        {
                            // check if there are more results
                            if (json["results"]["users"]["hasMore"] != null)
                            {
                                // Page operations are only read when hasMore is true. If hasMore
                                // is false or absent, both stay null even if a prevPage entry
                                // exists.
                                if (json["results"]["users"]["hasMore"].Value<bool>())
                                {
                                    if (json["results"]["users"]["operations"]["prevPage"] != null)
                                    {
                                        operationPrevPage = json["results"]["users"]["operations"]["prevPage"].ToObject<Operation>();
                                    }

                                    if (json["results"]["users"]["operations"]["nextPage"] != null)
                                    {
                                        operationNextPage = json["results"]["users"]["operations"]["nextPage"].ToObject<Operation>();
                                    }
                                }
                            }
                        }
                        catch (Exception)
                        {
                        }
                        // The tuple order is cards, then next page, then previous page. This
                        // differs from the order in which they are read above.
                        return Tuple.Create(cards, operationNextPage, operationPrevPage);

                    });
                response = new FolloweesResponse(wrapper.Query, wrapper.Value);
            }

            return response;
        }

        public async Task<AddCommentResponse> AddComment(Cut cut, string message)
        {
            AddCommentResponse response = null;

            //find the operation
            Operation operation = GetOperation("addComment", cut.Operations);

            // create the request
            AddCommentRequest request = new AddCommentRequest();
            // The message is sent as given, and empty or null text is not checked here.
            request.Message = message;

            // The parser ignores the JSON and returns an empty string, so the response only
            // carries the query.
            ApiResponseWrapper<object> wrapper = await ProcessRequest<object>(operation, request, (json) =>
            {
                // expecting empty body
                return string.Empty;
            });

            response = new AddCommentResponse(wrapper.Query);

            return response;
        }

        public async Task<SetMpnsUriResponse> SetMpnsUri(string uri, UserCard user)
        {
            SetMpnsUriResponse response = null;

            // The operation is looked up by the name "setMspnUri" as it stands. Throws if user is
            // null.
            Operation operation = GetOperation("setMspnUri", user.Operations);

            SetMpnsUriRequest request = new SetMpnsUriRequest();
            // The device id comes from the phone application state under DEVICEIDKEY. If the
            // stored value is not a string, "as" makes it null.
            request.DeviceId = PhoneApplicationService.Current.State[DEVICEIDKEY] as string;
            request.MpnsUri = uri;

            ApiResponseWrapper<object> wrapper = await ProcessRequest<object>(
                operation,
                request,
                (json) =>
                {
                    // No reply body is parsed, and only the query is kept in the response.
                    return string.Empty;
                });

            response = new SetMpnsUriResponse(wrapper.Query);
            return response;
        }
        
        public async Task<MoviesResponse> LoadMore(Operation operation)
        {
            MoviesResponse response = null;
            
            // Unlike FindSuggestedFriends, the operation is not checked for null and the callback
            // has no try block. A failure while reading the cuts or paging data therefore
            // propagates out of the callback.
            var wrapper = await ProcessRequest<Tuple<List<Cut>, Operation>>(operation,null,
                (json) =>
                {
                    List<Cut> cuts = new List<Cut>();
                    Operation op = null;

                    // Every item in cuts.data is cast to JObject and deserialized as a Cut.
                    JArray jsonCuts = (JArray)json["results"]["cuts"]["data"];
                    foreach (var jsonCut in jsonCuts.Children())
                    {
                        cuts.Add(ObjectFactory.DeserializeJObject<Cut>((JObject)jsonCut));
                    }
                    if (json["results"]["cuts"]["hasMore"] != null)
                    {
                        // When hasMore is true, nextPage is read directly and a missing one
                        // throws. When hasMore is false or absent, op stays null.
                        if (json["results"]["cuts"]["hasMore"].Value<bool>())
                        {
                            op = json["results"]["cuts"]["operations"]["nextPage"].ToObject<Operation>(); 
                        }                        
                    }
                    
                    
                    // A null op tells the caller there is no further page. For example,
                    // hasMore=false returns the cuts with a null next operation.
                    return Tuple.Create(cuts, op);
                }, false);
                response = new MoviesResponse(wrapper.Query, wrapper.Value);
            

            return response;
        }


    }
}
