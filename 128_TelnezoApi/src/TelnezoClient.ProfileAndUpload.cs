/*
 * Wraps the user and upload calls of a remote API, and each method follows one pattern. It picks
 * an operation, usually by name from the Operations carried by an entity an earlier call returned.
 * It sends that operation through ProcessRequest, often with a lambda that reads one JSON field,
 * and wraps the query and parsed value in a response type. An upload runs in order: InitiateUpload
 * returns the parts, NewResumeUpload fetches one part by index, UploadPart sends the file and
 * reads its etag, ConfirmUploadPart confirms that part with the etag, and ConfirmUpload finishes
 * the source with tags, comment, privacy and filter codes.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Resources;
using Windows.Storage;
using Newtonsoft.Json.Linq;
using Telnezo.Api.Model;
using Telnezo.Api.Request;
using Telnezo.Api.Response;
using StartSource = Telnezo.Api.Model.StartSource;

namespace Telnezo.Api
{
    public partial class TelnezoClient
    {
        #region global methods

        #region user

        /// <summary>
        /// 根据指定用户标识符，查询指定用户的信息
        /// </summary>
        /// <param name="userId">用户标识符</param>
        public async Task<UserInfoResponse> GetUserById(string userId)
        {
            // The identifier goes into the query string as given, so "42" yields "?id=42".
            string param = string.Format("?id={0}", userId);
            // No entity supplies operations here, so the lookup gets null instead of an Operations
            // set; the parser reads the "user" object, and the "as" cast turns a non-object value
            // into null.
            var apiResponse = await ProcessRequest<UserCard>(GetOperation("user", null), param,
                json => ObjectFactory.DeserializeJObject<UserCard>(json["user"] as JObject), false, false, null);
            return new UserInfoResponse(apiResponse.Query, apiResponse.Value);
        }

        /// <summary>
        /// 根据指定用户信息实体，查询该用户的详细信息
        /// </summary>
        /// <param name="value">用户信息实体</param>
        public async Task<UserProfileResponse> GetUserProfile(UserCard value)
        {
            // The card's own Operations supply the "profile" operation, so the card must come from
            // an earlier call such as GetUserById.
            var apiResponse = await ProcessRequest<UserProfile>(GetOperation("profile", value.Operations), null,
                json => json["profile"].ToObject<UserProfile>());
            return new UserProfileResponse(apiResponse.Query, apiResponse.Value);
        }

        /// <summary>
        /// 根据指定用户信息实体，设置该用户新的详细信息
        /// </summary>
        public async Task<UserProfileResponse> SetUserProfile(UserCard user, UserProfileModel value)
        {
            // The profile model is sent as the request body where GetUserProfile passes no
            // parameter, and the server's updated "profile" object is parsed back.
            var apiResponse = await ProcessRequest<UserProfile>(GetOperation("setProfile", user.Operations), value,
                json => json["profile"].ToObject<UserProfile>());
            return new UserProfileResponse(apiResponse.Query, apiResponse.Value);
        }

        #endregion

        #region upload

        /// <summary>
        /// 根据指定的文件大小，发起一个新的上传请求
        /// </summary>
        /// <param name="fileSize">文件大小，Byte</param>
        public async Task<InitiateUploadResponse> InitiateUpload(StartSource value,ulong fileSize)
        {
            var request = new InitiateUploadRequest();
            request.FileSize = fileSize;
            var operation = GetOperation("initiateUpload", value.Operations);
            
            // No parser lambda is passed, unlike the user calls above.
            var apiResponse = await ProcessRequest<InitiateUpload>(operation, request, null);
            return new InitiateUploadResponse(apiResponse.Query, apiResponse.Value);
        }

        /// <summary>
        /// 根据指定的续传实体，发起一个续传的HTTP请求
        /// </summary>
        public async Task<UploadPart> NewResumeUpload(InitiateUpload value, int index)
        {
            UploadPart model = null;
            // An index outside 0..Parts.Count-1, such as -1 or Parts.Count, sends nothing and
            // returns null.
            if (index > -1 && index < value.Parts.Count)
            {
                // The part entry itself serves as the operation, and the whole response JSON is
                // deserialized into the part.
                var apiResponse = await ProcessRequest<UploadPart>(value.Parts[index], null,
                    json => ObjectFactory.DeserializeJObject<UploadPart>(json));
                model = apiResponse.Value;
            }
            return model;
        }

        /// <summary>
        /// 根据指定的续传实体，上传一部分文件数据到云端
        /// </summary>
        public async Task<UploadPartResponse> UploadPart(UploadPart value, StorageFile file, CancellationTokenSource cancelTokenSource)
        {
            UploadPartResponse model = null;
            if (value != null && file != null)
            {
                // The stream is only opened and disposed around the upload; FileContent is built
                // from the file and the part, not from this stream.
                Stream fileStream = await file.OpenStreamForReadAsync();
                using (fileStream)
                {
                    var operation = GetOperation("upload", value.Operations);
                    // The token source is handed to the request so the caller can cancel a long
                    // part upload.
                    var apiResponse = await ProcessRequest<object>(operation, new FileContent(file, value),
                        null, true, true, cancelTokenSource);
                    string etag = null;
                    // With no HTTP response (for example after cancellation or a failed send) the
                    // etag stays null, so the result carries a null etag and ConfirmUploadPart
                    // reports that part unconfirmed.
                    if (apiResponse.Query.Response != null)
                    {
                        // The header value arrives quoted; stripping the first and last characters
                        // turns "\"abc\"" into abc.
                        etag = apiResponse.Query.Response.Headers["etag"];
                        // no quotes
                        etag = etag != null ? etag.Substring(1, etag.Length - 2) : null;
                    }
                    model = new UploadPartResponse(apiResponse.Query, etag);
                }
            }
            return model;
        }

        /// <summary>
        /// 根据指定的续传实体与ETag值，确认上传实体某个部分的数据
        /// </summary>
        public async Task<bool> ConfirmUploadPart(UploadPart value, string etag)
        {
            // Nothing is sent when the part is null or the etag is blank, so a part whose upload
            // produced no etag is never confirmed. True only when the server accepts the confirmation.
            if (value != null && !string.IsNullOrWhiteSpace(etag))
            {
                var request = new ConfirmUploadPartRequest();
                request.Etag = etag;
                var operation = GetOperation("confirm", value.Operations);
                var apiResponse = await ProcessRequest<object>(operation, request, null);
                return apiResponse.IsSuccess;
            }
            return false;
        }

        /// <summary>
        /// 包含标签、评论等额外信息包来确认指定的源的文件数据已经上传成功
        /// </summary>
        public async Task<StartSourceResponse> ConfirmUpload(
            StartSource source,
            IEnumerable<string> tags,
            string comment,
            PrivacyLevel privacy,
            IEnumerable<string> filterCodes)
        {
            var request = new ConfirmUploadRequest();
            // Both sequences are copied with ToList, so a null tags or filterCodes throws before
            // any request is sent.
            request.Tags = new ReadOnlyCollection<string>(tags.ToList());
            request.Comments = comment;
            // The privacy level is sent as its underlying integer value.
            request.Privacy = (int)privacy;
            request.FilterCodes = new ReadOnlyCollection<string>(filterCodes.ToList());
            // The confirm operation comes straight from the source's upload parameters rather than
            // from a name lookup, and the reply's "source" object becomes the returned source.
            var apiResponse = await ProcessRequest<StartSource>(source.UploadParameter.ConfirmUpload, request,
                json => ObjectFactory.DeserializeJObject<StartSource>(json["source"] as JObject));
            return new StartSourceResponse(apiResponse.Query, apiResponse.Value);
        }
        #endregion

        #endregion
    }
}
