#region

using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Threading.Tasks;
using Windows.Storage;
using Telnezo.Api.Model;
using Telnezo.Api.Request;
using Telnezo.Api.Response;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

#endregion

namespace Telnezo.Api {
    public partial class TelnezoClient {
        /// <summary>
        ///     Sets the user's avatar picture.
        /// </summary>
        /// <param name="user">User that the avatar will be set to.</param>
        /// <param name="value">The file including the metadata.</param>
        /// <returns>Response containing the URLs of the avatar(s).</returns>
        public async Task<SetUserAvatarResponse> SetUserAvatarAsync(UserCard user, StorageFile value) {
            var query = GetOperation("setAvatar", user.Operations);
            var response = await ProcessRequest(query, value, json => {
                string avatarUrl = null;
                string largeAvatarUrl = null;
                if (json["user"] != null && json["user"]["avatarUrl"] != null) {
                    avatarUrl = json["user"]["avatarUrl"].ToString();
                }

                if (json["user"] != null && json["user"]["largeAvatarUrl"] != null) {
                    largeAvatarUrl = json["user"]["largeAvatarUrl"].ToString();
                }

                return new Tuple<string, string>(avatarUrl, largeAvatarUrl);
            }, true);

            return new SetUserAvatarResponse(response.Query, response.Value.Item1, response.Value.Item2);
        }

        /// <summary>
        ///     Resets the user's avatar to the default.
        /// </summary>
        /// <param name="user">User that its avatar will be reset to default.</param>
        /// <returns>The URLs of the default avatar(s).</returns>
        public async Task<SetUserAvatarResponse> ResetUserAvatarAsync(UserCard user) {
            var query = GetOperation("resetAvatar", user.Operations);
            var response = await ProcessRequest(query, null, json => {
                string avatarUrl = null;
                string largeAvatarUrl = null;
                if (json["user"] != null && json["user"]["avatarUrl"] != null) {
                    avatarUrl = json["user"]["avatarUrl"].ToString();
                }

                if (json["user"] != null && json["user"]["largeAvatarUrl"] != null) {
                    largeAvatarUrl = json["user"]["largeAvatarUrl"].ToString();
                }

                return new Tuple<string, string>(avatarUrl, largeAvatarUrl);
            }, true);

            return new SetUserAvatarResponse(response.Query, response.Value.Item1, response.Value.Item2);
        }

        /// <summary>
        ///     Resets the password of the user.
        /// </summary>
        /// <param name="username">The username of the user.</param>
        public async Task<bool> ResetPasswordAsync(string username) {
            var resetRequest = new ResetPasswordRequest {UserName = username};
            var operation = GetOperation("resetPassword", null);

            if (operation != null) {
                var response = await ProcessRequest<string>(operation, resetRequest, null, false);
                if (response.Query.IsSuccessStatusCode) {
                    return response.StringContent == "OK";
                }
            }

            return false;
        }

        /// <summary>
        ///     Changes the password of the user.
        /// </summary>
        /// <param name="value">The user whose password will be changed.</param>
        /// <param name="current">Current password.</param>
        /// <param name="password">New password.</param>
        /// <returns>Response from the server.</returns>
        public async Task<ChangePasswordResponse> ChangePasswordAsync(UserCard value, string current, string password) {
            var request = new ChangePasswordRequest();

            request.Password = new PasswordContent {
                Password = MD5.GetHashString(current),
                NewPassword = MD5.GetHashString(password)
            };

            var operation = GetOperation("changePassword", value.Operations);
            var response = await ProcessRequest<dynamic>(operation, request, null, true);
            return new ChangePasswordResponse(response.Query);
        }

        /// <summary>
        ///     Gets the comments of a movie.
        /// </summary>
        /// <param name="cut">Cut to get comments from.</param>
        /// <param name="limit">Limits the number of comments that will be displayed.</param>
        /// <returns>Response containing the comments.</returns>
        public async Task<GetMovieCommentsResponse> GetMovieCommentsAsync(Cut cut, int? limit) {
            var op = GetOperation("movieComments", cut.Operations);

            var newOp = new Operation(op);
            var queryString = new StringBuilder("?");
            if (limit.HasValue) {
                queryString.AppendFormat("limit={0}&", limit.Value);
            }

            queryString.AppendFormat("randomseed={0}", Guid.NewGuid());

            newOp.Url += queryString;

            return await GetMovieComments(newOp);
        }

        /// <summary>
        ///     Gets the comments of a movie (cut).
        /// </summary>
        /// <param name="op">The operation containing the url.</param>
        /// <returns>Response containing the comments.</returns>
        public async Task<GetMovieCommentsResponse> GetMovieComments(Operation op) {
            var response =
                await
                    ProcessRequest(
                        op,
                        null,
                        json => {
                            var comments = new List<Comment>();
                            Operation next = null;

                            var array = (JArray) json["results"]["comments"]["data"];

                            comments = array.ToObject<List<Comment>>();

                            if (json["results"]["comments"]["hasMore"] != null) {
                                var result = json["results"]["comments"]["hasMore"].Value<bool>();
                                if (result) {
                                    next =
                                        json["results"]["comments"]["operations"]["nextPage"].ToObject
                                            <Operation>();
                                }
                            }

                            return Tuple.Create(comments, next);
                        },
                        true);

            return new GetMovieCommentsResponse(response.Query, response.Value);

        }
        
        /// <summary>
        ///     Partitions the friends of the user.
        /// </summary>
        /// <param name="user">User to get the friends.</param>
        /// <param name="facebookIds">List of ids of the friends from the Facebook.</param>
        /// <param name="contactEmails">List of emails from the contact list.</param>
        public async Task<PartitionFriendsResponse> PartitionFriendsAsync(UserCard user, IList<string> facebookIds, IList<string> contactEmails) {
            var op = GetOperation("partitionFriends", user.Operations);
            var request = new PartitionFriendsRequest();

            var response =
                await
                ProcessRequest(
                    op,
                    request,
                    json => {
                        var telnezoSubscribers = new List<UserCard>();
                        var facebookSubscribers = new List<UserCard>();
                        var facebookUnsubscribers = new List<string>();
                        var emailTelnezoSubscribers = new List<UserCard>();
                        var emailUnsubscribers = new List<UserCard>();
                        var emailUnsubscriberEmails = new List<string>();
                        var results = json["results"];
                        if (results != null) {
                            // Get telnezo friends
                            var telnezoResults = results["telnezoResults"];
                            if (telnezoResults != null && telnezoResults["friends"] != null) {
                                var friends = (JArray)telnezoResults["friends"];
                                telnezoSubscribers = friends.ToObject<List<UserCard>>();
                            }

                            // Get facebook friends.
                            var facebookResults = results["facebookResults"];
                            if (facebookResults != null) {
                                if (facebookResults["subscribed"] != null) {
                                    var subscribedArray =
                                        (JArray)facebookResults["subscribed"];
                                    facebookSubscribers = subscribedArray.ToObject<List<UserCard>>();
                                }

                                if (facebookResults["missing"] != null) {
                                    facebookUnsubscribers =
                                        ((JArray)facebookResults["missing"]).Select(
                                            j => j.ToString()).ToList();
                                }
                            }

                            // Get the e-mail contacts.
                            var contactResults = results["contactResults"];
                            if (contactResults != null) {
                                if (contactResults["subscribed"] != null) {
                                    var subscribedArray = (JArray)contactResults["subscribed"];
                                    emailTelnezoSubscribers = subscribedArray.ToObject<List<UserCard>>();
                                }

                                if (contactResults["missing"] != null) {
                                    var missingArray = (JArray)contactResults["missing"];
                                    emailUnsubscriberEmails =
                                        missingArray.Select(j => j.ToString()).ToList();
                                }
                            }
                        }

                        return
                            Tuple.Create
                            <IList<UserCard>, IList<UserCard>, IList<string>, IList<UserCard>, IList<UserCard>,
                                IList<string
                                    >>(telnezoSubscribers, facebookSubscribers, facebookUnsubscribers,
                                       emailTelnezoSubscribers, emailUnsubscribers, emailUnsubscriberEmails);
                    });

            var value = response.Value;
            return new PartitionFriendsResponse(response.Query, value.Item1, value.Item2, value.Item3, value.Item4,
                                                value.Item5, value.Item6);
        }
    }
}
