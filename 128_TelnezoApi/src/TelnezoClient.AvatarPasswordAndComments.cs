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
        
    }
}
