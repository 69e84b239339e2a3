/*
 * Sends requests to the remote service and turns its JSON replies into typed results. Each public
 * call builds its request and hands it to ProcessRequest, passing a lambda that picks the wanted
 * part out of the parsed JSON. ProcessRequest sends the request either as a blocking background
 * transfer or as a direct query, parses the reply and wraps the value together with its query.
 * Facebook verification stores credentials only after a successful reply, and related-movie
 * lookups return one page of cuts plus the operation for the next page. An unreadable reply stream
 * can lead to one re-verification and a single retry.
 */
using Telnezo.Api.Cache;
using Telnezo.Api.Common.Support;
using Telnezo.Api.Enum;
using Telnezo.Api.Model;
using Telnezo.Api.Request;
using Telnezo.Api.Response;
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using System.Collections.Concurrent;

namespace Telnezo.Api
{
    public partial class TelnezoClient
    {
        /// <summary>
        /// Held for a whole background transfer so that only one caller at a time replaces the
        /// shared manual event, waits on it and reads backgroundTransferStream; without it, a
        /// second caller could overwrite the event while the first still waits.
        /// </summary>
        private readonly object backgroundTransferLock = new object();

        public async Task<VerifyUserResponse> VerifyFacebookUser(string facebookUserId, string facebookToken, DateTime expiryDate, bool rememberPassword = true)
        {
            // Stays null when either the id or the token is null, empty or whitespace, so callers
            // must null-check the result before reading IsSuccess.
            VerifyUserResponse response = null;
            // The round-trip "o" format keeps the full date, time and offset or kind, and this
            // same string is both sent and stored.
            string expiryDateString = expiryDate.ToString("o");

            if (!string.IsNullOrWhiteSpace(facebookUserId) && !string.IsNullOrWhiteSpace(facebookToken))
            {
                VerifyFacebookUserRequest request = new VerifyFacebookUserRequest()
                {
                    DeviceId = this.DeviceId,
                    FacebookToken = facebookToken,
                    FacebookUserId = facebookUserId,
                    ExpiryDate = expiryDateString
                };

                ApiResponseWrapper<UserCard> rawResponse = await ProcessRequest<UserCard>(GetOperation("verifyFacebookUser", null), request, json =>
                {
                    // Only the "user" object of the reply becomes the result; an exception inside
                    // this lambda is caught by ProcessRequest and leaves the value at its default.
                    UserCard user = ObjectFactory.DeserializeJObject<UserCard>(json["user"] as JObject);
                    return user;
                });
                response = new VerifyUserResponse(rawResponse.Value, rawResponse.Query);
                // The Facebook data is saved only on success, so this method never stores a
                // rejected token.
                if (response.IsSuccess)
                {
                    CredentialsProvider.Instance.StoreFacebookData(facebookUserId, facebookToken, expiryDateString);
                }
            }
            return response;
        }

        public async Task<Dictionary<string, Operation>> GetOperations()
        {
            ApiResponseWrapper<Dictionary<string, Operation>> raw = await ProcessRequest(null, null, json =>
            {
                Dictionary<string, Operation> toReturn = new Dictionary<string, Operation>();
                // If "operations" is missing or is not an object, this lambda throws inside
                // ProcessRequest's try block, so this method returns null rather than throwing.
                JObject operationsObject = (JObject)json["operations"];
                toReturn = operationsObject.ToObject<Dictionary<string, Operation>>();
                return toReturn;
            });
            return raw.Value;
        }

        public async Task<MoviesResponse> GetRelatedMovies(Cut cut, MovieKind? kind, MovieScope? scope)
        {
            Operation relatedMovies = new Operation(cut.RelatedCuts);
            StringBuilder builder = new StringBuilder();
            if (kind.HasValue)
            {
                // Filters are appended as query parameters only when they are given; for example,
                // with kind and scope both null, only "&randomseed=" and a GUID are added.
                builder.AppendFormat("&kind={0}", kind.Value.ToString());
            }
            if (scope.HasValue)
            {
                builder.AppendFormat("&scope={0}", scope.Value.ToString());
            }
            // A fresh GUID on each call makes every request URL distinct, even for identical
            // filters.
            builder.AppendFormat("&randomseed={0}", Guid.NewGuid());
            relatedMovies.Url += builder;
            return await GetRelatedMovies(relatedMovies);
        }

        private async Task<MoviesResponse> GetRelatedMovies(Operation operation)
        {
            // canRetry is true here, so an unreadable reply stream leads to re-verification and
            // one retry.
            var raw = await ProcessRequest(operation, null, json =>
            {
                List<Cut> cuts = new List<Cut>();
                Operation nextPageOperation = null;
                JArray cutsArray = (JArray)json["results"]["cuts"]["data"];
                foreach (JObject cut in cutsArray.Children())
                {
                    cuts.Add(ObjectFactory.DeserializeJObject<Cut>(cut));
                }

                // When there is no "hasMore" flag, or when it is false, the next-page operation
                // stays null, which marks the last page.
                if (json["results"]["cuts"]["hasMore"] != null)
                {
                    bool hasNextPage = json["results"]["cuts"]["hasMore"].Value<bool>();
                    if (hasNextPage)
                    {
                        nextPageOperation = json["results"]["cuts"]["operations"]["nextPage"].ToObject<Operation>();
                    }
                }

                return Tuple.Create(cuts, nextPageOperation);
            }, true);
            var response = new MoviesResponse(raw.Query, raw.Value);
            return response;
        }

        private async Task<string> GetDeviceId()
        {
            // The id is created once and kept in isolated storage, so later calls that read the
            // same store return the same GUID.
            string deviceId = await IsolatedStorageCacheProvider.Get<string>(DEVICEIDKEY);
            if (string.IsNullOrWhiteSpace(deviceId))
            {
                Guid uniqueId = Guid.NewGuid();
                deviceId = uniqueId.ToString();
                await IsolatedStorageCacheProvider.Add(DEVICEIDKEY, deviceId);
            }

            return deviceId;
        }

        private async Task<ApiResponseWrapper<T>> ProcessRequest<T>(Operation operation, object postData = null, Func<JObject, T> action = null, bool canRetry = false, bool hasTimeout = false, CancellationTokenSource cancelToken = null)
        {
            // t keeps default(T) unless parsing succeeds, so timeouts, empty content and parse
            // errors return a wrapper whose Value is default.
            T t = default(T);
            Stream underlyingStream = null;
            TelnezoQuery query = null;
            ApiResponseWrapper<T> wrapper = new ApiResponseWrapper<T>(t, query);

            if (UseBackgroundTransfer)
            {
                lock (this.backgroundTransferLock)
                {
                    // On this path wrapper.Query stays null, so callers get no query object for
                    // background transfers.
                    TelnezoBackgroundQuery backgroundQuery = new TelnezoBackgroundQuery(operation);
                    backgroundQuery.SetPostValue(postData);
                    backgroundQuery.Completed += OnBackgroundTransferQueryCompleted;

                    // The event is created before Send, so it sits on this.manual, and WaitOne blocks
                    // the calling thread until the background transfer completes.
                    this.manual = new ManualResetEvent(false);
                    backgroundQuery.Send();
                    this.manual.WaitOne();
                    underlyingStream = this.backgroundTransferStream;
                }
            }
            else
            {
                // A string body goes straight to the query constructor; any other non-null object
                // goes through SetPostValue, and a null body is not set at all.
                if (!(postData is string))
                {
                    query = new TelnezoQuery(operation);
                    if (postData != null)
                    {
                        query.SetPostValue(postData);
                    }
                }
                else
                {
                    query = new TelnezoQuery(operation, postData as string);
                }

                wrapper.Query = query;

                Task<Stream> streamTask = query.GetAsync(cancelToken);
                if (hasTimeout)
                {
                    // The delay races the request; if REQUESTTIMEOUT elapses first, the stream
                    // stays null and the wrapper is returned with a default value and the query
                    // attached.
                    await Task.WhenAny(streamTask, Task.Delay(REQUESTTIMEOUT));
                    if (streamTask.IsCompleted)
                    {
                        underlyingStream = streamTask.Result;
                    }
                    else
                    {
                        underlyingStream = null;
                    }
                }
                else
                {
                    underlyingStream = await streamTask;
                }
            }


            if (underlyingStream != null)
            {
                if (underlyingStream.CanRead)
                {
                    string content = underlyingStream.GetStringContent();
                    // query is null on the background path, so the text is recorded on the query
                    // only for direct requests.
                    if (query != null)
                    {
                        query.Content = content;
                    }
                    if (!string.IsNullOrWhiteSpace(content))
                    {
                        try
                        {
                            JObject json = Newtonsoft.Json.Linq.JObject.Parse(content);
                            if (action != null)
                            {
                                t = action(json);
                            }
                            else
                            {
                                t = json.ToObject<T>();
                            }
                        }
                        catch (Exception)
                        {
                            // Malformed JSON, or an exception thrown by the caller's lambda, is
                            // swallowed here; the raw text is kept in StringContent so callers can
                            // still inspect it.
                            wrapper.StringContent = content;
                        }
                    }

                    wrapper.Value = t;
                }
                else if (canRetry)
                {
                    // The nested call leaves canRetry at its default of false, so a stream that is
                    // still unreadable after re-verification does not recurse again; if
                    // verification fails, the original wrapper with its default value is returned.
                    VerifyUserResponse verifyResponse = await this.VerifyUser();
                    if (verifyResponse != null && verifyResponse.IsSuccess)
                    {
                        wrapper = await ProcessRequest<T>(operation, postData, action);
                    }
                }
            }
            return wrapper;
        }
    }
}
