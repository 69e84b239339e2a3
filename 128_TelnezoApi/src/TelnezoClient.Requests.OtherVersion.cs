// Left out of the build: members of another version (ObjectFactory.GetObject, MoviesRequest, MovieCollection, TelnezoException, the older request forms) that TelnezoClient.Requests.cs and TelnezoClient.ProfileAndUpload.cs hold in the built form.
using System;
using System.Collections.Generic;
using System.IO;
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;
using Telnezo.Api.Cache;
using Telnezo.Api.Model;
using Telnezo.Api.Request;
using Telnezo.Api.Response;
using Microsoft.Phone.BackgroundTransfer;
using Microsoft.Phone.Shell;
using Newtonsoft.Json.Linq;
using System.IO.IsolatedStorage;
using Newtonsoft.Json;

namespace Telnezo.Api
{
    public partial class TelnezoClient
    {
        internal async Task<Dictionary<string, Operation>> GetApi()
        {
            Operation operation = this.GetOperation("api", null);

            Dictionary<string, Operation> operations = await ObjectFactory.GetObject<Dictionary<string, Operation>>(operation.Url, operation.Method, null, null, operation.PageSize > 0);

            return operations;
        }

        public async Task<MoviesResponse> GetRelatedMovies(Cut cut, MovieKind? kind = null, MovieScope? scope = null)
        {
            var query = new MoviesRequest
            {
                CutId = cut.Id,
                Kind = kind,
                Scope = scope,
                DeviceId = this.DeviceId
            };

            var operation = new Operation
            {
                Url = string.Format("{0}/movies", TelnezoQuery.TelnezoServices),
                Method = "GET"
            };

            var response = await this.ProcessRequest<MovieCollection>(operation, query, json =>
            {
                return ObjectFactory.DeserializeJObject<MovieCollection>(json);
            });

            // updated the original wrapped response by converting to a friendlier response using the API response wrapper
            return new MoviesResponse(response.Value, response.Query);
        }

        public async Task<MoviesResponse> GetRelatedMovies(Operation operation)
        {
            var query = new MoviesRequest();

            var response = await this.ProcessRequest<MovieCollection>(operation, query, json =>
            {
                return ObjectFactory.DeserializeJObject<MovieCollection>(json);
            });

            // updated the original wrapped response by converting to a friendlier response using the API response wrapper
            return new MoviesResponse(response.Value, response.Query);
        }
        private async Task<ApiResponseWrapper<T>> ProcessRequest<T>(
            Operation operation, 
            object postData = null, 
            Func<JObject, T> action = null,
            bool canRetry = true,
            bool hasTimeout = false,
            CancellationTokenSource cancelToken = null
        )
        {
            try
            {
                var value = await ObjectFactory.GetObject<T>(operation.Url, operation.Method, postData, action, operation.PageSize > 0);

                return new ApiResponseWrapper<T>(value);
            }
            catch (Exception ex)
            {
                return new ApiResponseWrapper<T>(ex as TelnezoException);
            }
        }
        public async Task<VerifyUserResponse> VerifyFacebookUser(string facebookUserId, string facebookToken, DateTime expiryDate, bool rememberPassword = true)
        {
            var request = new VerifyFacebookUserRequest
            {
                FacebookUserId = facebookUserId,
                FacebookAccessToken = facebookToken,
                DeviceId = this.DeviceId,
                ExpiryDate = expiryDate.ToUniversalTime().ToString("o")
            };



            var response = await this.ProcessRequest<UserCard>(this.GetOperation("verifyUser".ToUpper()), request,
                                                               json =>
                                                               {
                                                                   return ObjectFactory.DeserializeJObject<UserCard>(json["user"] as JObject);
                                                               });

            // updated the original wrapped response by converting to a friendlier response using the API response wrapper
            var success = new VerifyUserResponse(response.Value, response.Query);

            // on successful verification, store the credentials for convenience
            if (success.IsSuccess)
            {
                CredentialsProvider.Instance.StoreProtectedCredentials(facebookUserId, facebookToken, CredentialsStorageMode.Facebook);
            }

            return success;
        }
        public async Task<InitiateUploadResponse> StartUpload(StartSource value, ulong fileSize)
        {
            var create = new InitiateUploadRequest
            {
                FragmentLastId = value.Id,
                FragmentMetaSourceId = value.Id,
                FragmentLocalId = value.Id,
                Size = fileSize
            };

            var response = await this.ProcessRequest(this.GetOperation("uploads"), create,
                                                     json =>
                                                     {
                                                         return ObjectFactory.DeserializeJObject<InitiateUpload>(json["upload"] as JObject);
                                                     });

            return new InitiateUploadResponse(response.Query, response.Value);
        }
    }
}
