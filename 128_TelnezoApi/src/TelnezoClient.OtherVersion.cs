using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Threading.Tasks;
using Telnezo.Api.Util;
using Telnezo.Api.Model;
using Newtonsoft.Json.Linq;
using System.IO;
using Windows.Storage;
using Windows.Storage.Streams;
using System.Collections;
using Telnezo.Api.Response;
using System.Threading;
using System.Windows;
using Microsoft.Phone.Shell;

namespace Telnezo.Api
{
    // TelnezoClient members of another version of the client, over UrlApiRequest, JsonApiRequest,
    // BlobApiRequest, Authenticator and ApiOperations, which the repository does not hold; left out of the
    // build. The built client does this work in the other TelnezoClient.*.cs pieces.
    /// <summary>
    /// An async client for the Telnezo API.
    /// </summary>
    public partial class TelnezoClient
    {
        public async Task InitializeAsync()
        {
            // These two calls run outside the try block, so any exception they throw is not caught
            // here.
            ManageNetworkAccess();
            ManageAppLifecycle();
            try
            {                
                // A new identifier is generated on every call and replaces any identifier loaded
                // earlier by Resume, so the device is registered again under the new id.
                deviceId = Guid.NewGuid().ToString();
                await Authenticator.CreateDeviceIdAsync();

                // Runs only if device creation succeeded. If CreateDeviceIdAsync throws
                // AuthenticationException, operations keep their previous value, which is null on
                // a first start, and AreOperationsAvailable stays false.
                operations = await Authenticator.ListOperationsAsync();
            }
            catch (AuthenticationException)
            {
                // Device creation is retried once with the same identifier and the operations are
                // not listed. A second failure here propagates to the caller.
                await Authenticator.CreateDeviceIdAsync();
            }
        }

        /// <summary>
        /// Initiate a log out, invalidating the current session credential
        /// </summary>
        public async Task Logout()
        {            
            await Authenticator.DeleteDeviceToken();

            // Cleared only after the token deletion completes. If that call throws, the old id is
            // kept. Afterwards requests send an empty device objectId until InitializeAsync or
            // Resume sets the id again.
            deviceId = String.Empty;
        }

        /// <summary>
        /// Create a new user account.
        /// </summary>
        /// <param name="username">Username</param>
        /// <param name="password">Password</param>
        /// <param name="email">Represents the account's email address</param>
        /// <returns>A response containing the user's credential information.</returns>
        public async Task<CreateUserResponse> CreateUser(string username, string password, string email)
        {
                // A null username or email is sent as an empty string. The password is sent as
                // given.
                var profile = await UrlApiRequest<UserCard>.RequestOperation(ApiOperations.Users,
                                                                            (json) => new UserCard
                                                                            {
                                                                                UserId = (string)json.SelectToken("user.objectId"),
                                                                                SessionToken = (string)json.SelectToken("user.sessionToken"),
                                                                            },
                                                                            new { device = new { objectId = deviceId },
                                                                                    user = new { username = username ?? String.Empty, password = password, email = email ?? String.Empty }
                                                                            }, operations);

                return new CreateUserResponse(profile.Remote.UserId, profile.Remote.SessionToken, profile.Remote.SessionToken);
        }

        public async Task<VerifyUserResponse> VerifyUser(string username, string password)
        {
                var profile = await UrlApiRequest<UserCard>.RequestOperation(ApiOperations.Token,
                                                                            (json) => new UserCard
                                                                            {
                                                                                UserId = (string)json.SelectToken("user.objectId"),
                                                                                SessionToken = (string)json.SelectToken("user.sessionToken"),
                                                                            },
                                                                            new
                                                                            {
                                                                                device = new { objectId = deviceId },
                                                                                user = new { username = username ?? String.Empty, password = password }
                                                                            }, operations);

                return new VerifyUserResponse(profile.Remote.UserId, profile.Remote.SessionToken, profile.Remote.SessionToken) { Profile = profile.Local };
        }

        /// <summary>
        /// Logs in with the current device and gets credential information.
        /// </summary>
        /// <returns>A response containing the user's credential information.</returns>
        public async Task<VerifyUserResponse> VerifyUser()
        {
            // Sends only the device object with no user credentials, so the server identifies the
            // user by the stored device id alone.
            var profile = await UrlApiRequest<UserCard>.RequestOperation(ApiOperations.Token,
                                                                        (json) => new UserCard
                                                                        {
                                                                            UserId = (string)json.SelectToken("user.objectId"),
                                                                            SessionToken = (string)json.SelectToken("user.sessionToken"),
                                                                        },
                                                                        new
                                                                        {
                                                                            device = new { objectId = deviceId },
                                                                        }, operations);

                VerifyUserResponse resp = new VerifyUserResponse(profile.Remote.UserId, profile.Remote.SessionToken, profile.Remote.SessionToken);
                resp.Profile = profile.Local;
                return resp;
        }


        /// <summary>
        /// Create a start source
        /// </summary>
        /// <param name="fileTime">Time when this clip was created</param>
        /// <param name="latitude">A value indicating the latitude</param>
        /// <param name="longitude">A value indicating the longitude</param>
        /// <param name="duration">The duration of the starting source in seconds</param>
        /// <returns>A response</returns>
        public async Task<StartSourceResponse> StartSource(DateTime fileTime, float latitude, float longitude, float duration)
        {
            var start = await UrlApiRequest<StartSource>.RequestOperation(ApiOperations.Sources,
                                            json => new StartSource
                                            {
                                                Id = (string)json.SelectToken("source.objectId"),
                                                RootVersionId = (string)json.SelectToken("source.rootVersionId"),
                                                VersionId = (string)json.SelectToken("source.versionId"),
                                            },
                                            new
                                            {
                                                deviceId = deviceId,
                                                videoId = String.Empty,
                                                fileTime = fileTime,
                                                latitude = latitude,
                                                longitude = longitude,
                                                duration = duration,
                                            }, operations);

            // Only the source id reaches the response. InitiateUpload and ConfirmUpload need the
            // StartSource itself, with its root version and version ids.
            return new StartSourceResponse(start.Remote.Id);
        }

        /// <summary>
        /// Initialize an upload
        /// </summary>
        /// <param name="value">The start information</param>
        /// <param name="fileSize">The size of the file to be uploaded</param>
        /// <returns>A content object</returns>
        public async Task<InitiateUploadResponse> InitiateUpload(StartSource value, UInt64 fileSize)
        {
            int numberParts = await Helpers.ComputeNumberOfChunks(fileSize);

            // Debug.Assert is compiled only into debug builds. Release builds send whatever
            // identifiers the StartSource holds.
            Debug.Assert(value.Id != null && value.RootVersionId != null && value.VersionId != null, "Start operation did not return valid identifiers.");
            // Only revisionId and uploadId come from the server reply. The source ids, part count,
            // part size and file size are copied from the arguments.
            var initiate = await UrlApiRequest<InitiateUpload>.RequestOperation(ApiOperations.Upload,
                                            json => new InitiateUpload
                                            {
                                                SourceId = value.Id,
                                                RootVersionId = value.RootVersionId,
                                                NumberOfParts = (int)numberParts,
                                                RevisionId = (string)json.SelectToken("upload.revisionId"),
                                                UploadId = (string)json.SelectToken("upload.uploadId"),
                                                PartSize = (int)Constants.ChunkSizeInBytes,
                                                OctetSize = fileSize,
                                            },
                                            new
                                            {
                                                sourceId = value.Id,
                                                rootVersionId = value.RootVersionId,
                                                parts = numberParts,
                                                fileSize = (int)fileSize,
                                                clipsInRevision = int.MaxValue,
                                            }, operations);
            // Only the revision id is returned. Parts are built from the InitiateUpload value,
            // which also carries the upload id.
            return new InitiateUploadResponse(initiate.Remote.RevisionId);
        }

        /// <summary>
        /// Gets the upload part "handle" -- this is not a network operation.
        /// </summary>
        public async Task<UploadPart> InitializeUploadPart(InitiateUpload value, int index)
        {
            // Nothing is awaited, so the returned task is already complete and no request is made.
            UploadPart uploadPart = new UploadPart();
            uploadPart.SourceId = value.SourceId;
            uploadPart.RevisionId = value.RevisionId;
            uploadPart.UploadId = value.UploadId;
            uploadPart.RootVersionId = value.RootVersionId;
            uploadPart.PartNumber = index + 1;            
            // Part numbers are 1-based and offsets 0-based, so with a chunk size of C, index 2
            // gives part number 3 at byte offset 2 × C. Offsets depend only on the index, so parts
            // can be prepared in any order.
            uploadPart.OffsetInBytes = (index * Constants.ChunkSizeInBytes);
            uploadPart.TotalBytes = Constants.ChunkSizeInBytes; // Remember, this is the maximum chunk size, not the remainder size.
            return uploadPart;
        }

        /// <summary>
        /// Uploads a portion for a given content
        /// </summary>
        /// <param name="value">The part to upload</param>
        /// <param name="file">File to upload</param>
        /// <param name="cancelTokenSource">Cancel token</param>
        /// <returns>The upload part response</returns>
        public async Task<UploadPartResponse> UploadPart(UploadPart value, StorageFile file, CancellationTokenSource cancelTokenSource = null)
        {
            // The cancellation source is passed only to the immediate path. The
            // background-transfer path does not receive it.
            if (UseBackgroundTransfer)
                return await acquireBcgGroundTransferServicePermission(value, file);
            else
                return await uploadPartImmediately(value, file, cancelTokenSource);
        }

        /// <summary>
        /// byteOffset and byteLength are sent as stored on the part. Parts built by
        /// InitializeUploadPart carry the full chunk size as TotalBytes.
        /// </summary>
        public async Task ConfirmUploadPart(UploadPart value, string etag)
        {

            // No operation is performed with this response object
            var call = await UrlApiRequest<object>.RequestOperation(ApiOperations.Complete,
                                            json => null,
                                            new
                                            {
                                                etag = etag,
                                                byteOffset = value.OffsetInBytes,
                                                byteLength = value.TotalBytes,
                                                partNum = value.PartNumber,

                                                revisionId = value.RevisionId,
                                                rootVersionId = value.RootVersionId,
                                                sourceId = value.SourceId,
                                                uploadId = value.UploadId,
                                            }, operations);
        }

        /// <summary>
        /// Confirm upload
        /// </summary>
        /// <param name="source">The started source</param>
        /// <param name="tags">The tags to apply to this clip</param>
        /// <param name="comment">the clip comment</param>
        /// <param name="privacy">the clip privacy level</param>
        /// <param name="filterCodes">the filter codes to apply to this clip</param>

        public async Task<StartSourceResponse> ConfirmUpload(StartSource source, IEnumerable<string> tags, string comment, PrivacyLevel privacy, IEnumerable<string> filterCodes)
        {
            // No operation is performed with this response object
            var call = await UrlApiRequest<object>.RequestOperation(ApiOperations.Create,
                                            json => null,
                                            new
                                            {
                                                sourceId = source.Id,
                                                rootVersionId = source.RootVersionId,
                                                versionId = source.VersionId,
                                                tags = tags,
                                                comment = comment,
                                                privacyLevel = privacy.DescriptionToType(),
                                                filterCodes = filterCodes,
                                            }, operations);
            // Echoes the id of the source passed in. Nothing from the server reply is used.
            return new StartSourceResponse(source.Id);
        }

        /// <summary>
        /// Gets some basic user information
        /// </summary>
        /// <param name="userId">The user id</param>
        /// <returns>A response containing basic information about a user</returns>
        public async Task<UserInfoResponse> GetUserInfo(string userId)
        {

            // The server reply fills only the name fields. The UserCard is left empty, and the
            // response takes its UserId from the argument.
            var info = await UrlApiRequest<UserProfile>.RequestOperation(ApiOperations.UserInfo,
                                            json => new UserProfile
                                            {
                                                UserCard = new UserCard(),
                                                FirstName = (string)json.SelectToken("user.firstName"),
                                                LastName = (string)json.SelectToken("user.lastName"),
                                                Username = (string)json.SelectToken("user.username"),
                                            },
                                            new
                                            {
                                                userId = userId,
                                            }, operations);

            return new UserInfoResponse
            {
                Name = info.Remote.FullName,
                NotImplemented = false,
                UserId = userId,
                Username = info.Remote.Username
            };
        }

        /// <summary>
        /// Gets a shared user profile
        /// </summary>
        /// <param name="value">The user to retrieve</param>
        /// <returns></returns>
        public async Task<UserProfileResponse> GetUserProfile(UserCard value)
        {
           return await getUserProfile(value, ApiOperations.UsersSelf);
        }

        public async Task<UserProfileResponse> SetProfile(UserCard user, UserProfileModel value)
        {
            // Bio and Website in the result are copied from the input, not from the reply.
            // LinkedFacebook is always false here.
            var profile = await UrlApiRequest<UserProfile>.RequestOperation(ApiOperations.UsersSelf,
                                            json => new UserProfile
                                            {
                                                UserCard = user,
                                                FirstName = (string)json.SelectToken("user.firstName"),
                                                LastName = (string)json.SelectToken("user.lastName"),
                                                Username = (string)json.SelectToken("user.username"),
                                                LinkedFacebook = false,
                                                Avatar = (string)json.SelectToken("user.avatar.url"),
                                                Bio = value.Bio,
                                                Website = value.Website,
                                            },
                                            new
                                            {
                                                avatarFile = value.Avatar,
                                                bio = value.Bio,
                                                website = value.Website,
                                                username = value.Username,
                                                firstName = value.FirstName,
                                                lastName = value.LastName,
                                                email = value.Email,
                                            }, operations);

            return new UserProfileResponse(profile.Remote);
        }

        /// <summary>
        /// operations must be loaded first, because a null table makes the ContainsKey check throw
        /// before the explicit check can run.
        /// </summary>
        public async Task<SetUserAvatarResponse> SetUserAvatar(UserCard user, StorageFile value)
        {
            // Should not be possible
            if (!operations.ContainsKey(ApiOperations.Avatars))
                throw new InvalidOperationException("User cannot set Avatar operation.");

            // Item1 is used as the request target, and the "userId" entry of Item2 supplies both
            // the header and the body field.
            var tuple = UserOperation.Parse(ApiOperations.Avatars, operations[ApiOperations.Avatars], "userId");


            // This first request must finish before the blob upload, because its response provides
            // the Url the file is sent to.
            var response = await JsonApiRequest<SetUserAvatarResponse>.RequestOperation(tuple.Item1,
                                                         (request) =>
                                                         {
                                                             request.Headers["X-VYAPI-USER-ID"] = tuple.Item2["userId"];
                                                             request.Headers["X-VYAPI-DEVICE-CODE"] = deviceId;
                                                         },
                                                         json => new SetUserAvatarResponse(json),
                                                         new
                                                         {
                                                             userId = tuple.Item2["userId"],
                                                             avatarFile = value.Name,
                                                         });

            // Copies the chosen file into the local folder under the same name, replacing any
            // existing file with that name. The whole file is read into memory in one buffer.
            using (IRandomAccessStream str = await value.OpenReadAsync())
            using (var reader = new DataReader(str))
            {
                StorageFolder assetsFolder = ApplicationData.Current.LocalFolder;
                var picfileInAssets = await assetsFolder.CreateFileAsync(value.Name, CreationCollisionOption.ReplaceExisting);

                var header = new byte[str.Size];
                await reader.LoadAsync((uint)str.Size);
                reader.ReadBytes(header);
                await FileIO.WriteBytesAsync(picfileInAssets, header);
            }

            // Uploads the original file, not the local copy. The parsed result of this call is
            // discarded, and the caller receives the response from the first request.
            await BlobApiRequest<SetUserAvatarResponse>.RequestOperation(response.Url,
                                                     (request) =>
                                                     {                                                         
                                                         request.Headers["X-VYAPI-DEVICE-CODE"] = deviceId;
                                                     },
                                                     json => new SetUserAvatarResponse(response.Url),
                                                     value);
            return response;
        }

        public async Task<SetUserAvatarResponse> ResetAvatar(UserCard user)
        {
            // Should not be possible
            if (!operations.ContainsKey(ApiOperations.Avatars))
                throw new InvalidOperationException("User cannot set Avatar operation.");

            var tuple = UserOperation.Parse(ApiOperations.Avatars, operations[ApiOperations.Avatars], "userId");


            // Sends only the reset flag. No file is copied or uploaded.
            var response = await JsonApiRequest<SetUserAvatarResponse>.RequestOperation(tuple.Item1,
                                                         (request) =>
                                                         {
                                                             request.Headers["X-VYAPI-USER-ID"] = tuple.Item2["userId"];
                                                             request.Headers["X-VYAPI-DEVICE-CODE"] = deviceId;
                                                         },
                                                         json => new SetUserAvatarResponse(json),
                                                         new { reset = true });
            return response;
        }

        public async Task<bool> ResetPassword(string username)
        {
            // The parsed response is not inspected. The method returns true whenever the request
            // completes without throwing.
            var response = await UrlApiRequest<ResetPasswordResponse>.RequestOperation(ApiOperations.ResetPassword,
                                                                                        json => new ResetPasswordResponse(json),
                                                                                             new
                                                                                             {
                                                                                                 deviceId = deviceId,
                                                                                                 username = username,
                                                                                             }, operations);

            return true;
        }

        public async Task<ChangePasswordResponse> ChangePassword(UserCard value, string current, string password)
        {
            var response = await UrlApiRequest<ChangePasswordResponse>.RequestOperation(ApiOperations.Password,
                                                                                        (request) =>
                                                                                        {
                                                                                            // The user id travels in a header, while the body
                                                                                            // carries only the old and new passwords.
                                                                                            request.Headers[Constants.HttpHeaderUserId] = value.UserId;
                                                                                        },
                                                                                        json => new ChangePasswordResponse(json),
                                                                                             new
                                                                                             {
                                                                                                 newPassword = password,
                                                                                                 oldPassword = current,
                                                                                             }, operations);

            return response;
        }

        /// <summary>
        /// Get comments
        /// </summary>
        /// <param name="cut">The movie whose comments are retrieved</param>
        /// <param name="limit">The maximum number of comments</param>
        /// <returns>A response with comment data</returns>
        public async Task<GetMovieCommentsResponse> GetMovieComments(Cut cut, int? limit = null)
        {
            // MatchAny returns null when the movie offers none of the comment operations. That
            // case is turned into an InvalidOperationException.
            var operation = cut.RemoteInformation.MatchAny(Operations.OperationComments);

            if (operation == null)
                throw new InvalidOperationException("Movie comments operation not available.");


            return await GetMovieComments(operation) as GetMovieCommentsResponse;
        }

        public async Task<GetMovieCommentsResponse> GetMovieComments(Operation op)
        {
            // op.Parent must be a Cut, otherwise movie is null and the next call throws
            // NullReferenceException.
            var movie = op.Parent as Cut;
            var comments = await movie.RefreshListAsync(op,
                                    json =>
                                    {
                                        var items = json.SelectToken("data") as JArray;
                                        return new GetMovieCommentsResponse(items);
                                    },
                                    new
                                    {
                                        limit = 20,
                                    },
                                    true);
            return comments;
        }


        /// <summary>
        /// Compares mobile contacts against registered users friends lists
        /// </summary>
        /// <returns></returns>
        public async Task<PartitionFriendsResponse> PartitionFriends(UserCard user, IList<string> facebookIds, IList<string> contactEmails)
        {
            // Both operations must exist even when one of the input lists is empty. The exception
            // carries no message.
            if (!operations.ContainsKey(ApiOperations.ContactEmails) || !operations.ContainsKey(ApiOperations.FacebookFriends))
                throw new InvalidOperationException();

            var response = new PartitionFriendsResponse();

            // Both lists must be non-null, since Count is read unconditionally. An empty list
            // skips its request entirely.
            if (contactEmails.Count > 0)
            {
                Console.WriteLine("User has {0} emails", contactEmails.Count);

                var contacts = await UrlApiRequest<object>.RequestOperation(ApiOperations.ContactEmails,
                                            json => (json.SelectToken("data") as JArray).Select(parseUserCard),
                                            new { emails = contactEmails },
                                            operations);
                response.Contacts = contacts.RemoteTyped.Select(x => (UserCard)x).ToList();

                Console.WriteLine("User server has {0} emails in common", response.Contacts.Count);

            }
            // Applied whether or not the request ran, because when the email list is empty the
            // property was never assigned.
            response.Contacts = emptyArrayIfNull(response.Contacts);


            // Handled the same way as the email branch: an empty list makes no request.
            if (facebookIds.Count > 0)
            {
                Console.WriteLine("User has {0} facebook friends", facebookIds.Count);

                var facebookFriends = await UrlApiRequest<object>.RequestOperation(ApiOperations.FacebookFriends,
                                            json => (json.SelectToken("data") as JArray).Select(parseUserCard),
                                            new { facebookIds = facebookIds },
                                            operations);

                response.FacebookFriends = facebookFriends.RemoteTyped.Select(x => (UserCard)x).ToList();

                Console.WriteLine("User server has {0} facebook friends in common", response.FacebookFriends.Count);

            }
            // Applied even when no Facebook request was made, matching the contacts handling
            // above.
            response.FacebookFriends = emptyArrayIfNull(response.FacebookFriends);

            return response;
        }

        /// <summary>
        /// Queries server for users suggested as friends
        /// </summary>
        /// <param name="userCard">The user to find suggested friends for</param>
        /// <returns>A response with user names</returns>
        public async Task<FolloweesResponse> FindSuggestedFriends(UserCard userCard)
        {
            // Looks the operation up by the ApiOperations.Nearby key on the user card, rather than
            // taking an Operation the way the other overload does.
            var suggestedFriends = await userCard.RefreshListAsync(ApiOperations.Nearby,
                json =>
                {
                    return new FolloweesResponse(json);
                },
            new
            {
                version = false,
            });

            return suggestedFriends;
        }

        /// <summary>
        /// Queries server based on the next offset specified in the operation
        /// </summary>
        /// <param name="op">The operation for the follower/followees call</param>
        /// <returns>An async task along with the retrieved operation parameters</returns>
        public async Task<FolloweesResponse> FindSuggestedFriends(Operation op)
        {
            // op.Parent must be a UserCardList, otherwise list is null and the call below throws.
            var list = op.Parent as UserCardList;

            // The body sends start 0 and count 10 on every call.
            var suggestedFriends = await list.RefreshListAsync(op,
                json =>
                {
                    return new FolloweesResponse(json);
                },
            new
            {
                start = 0,
                count = 10,
            });
            return suggestedFriends;
        }
    }
}
