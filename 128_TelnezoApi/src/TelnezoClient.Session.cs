/*
 * Manages the session and account calls of the client. Initialize fetches a device id and an
 * operation table, adds a local POST "sources" entry, and saves both into the phone application's
 * state. Every request method looks up its endpoint with GetOperation, so it gets a null operation
 * until Initialize has loaded a non-null table. The verify and create calls store the given
 * username and password on success. VerifyUser without arguments replays the stored credentials
 * and wipes them when verification fails, and LogoutUser always wipes them.
 */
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
        public async Task Initialize()
        {
            // The device id is awaited before the operation table is requested, so the two fetches
            // run one after the other.
            this.deviceId = await GetDeviceId();
            this.operations = await GetOperations();
            
            // When no table came back, the "sources" entry is not added and null is still written
            // to the state below, so StartSource will find no operation.
            if (this.operations != null)
            {
                // Built on the client because the fetched table is not relied on to contain it.
                // StartSource looks it up by the same "sources" key.
                var operation = CreateOperation("POST", "sources");

                // add the source creation operation
                this.operations.Add(operation.Item1, operation.Item2);
            }


            // Each value is removed before it is added because IDictionary.Add throws on an
            // existing key. Calling Initialize again therefore replaces the saved values instead
            // of failing.
            IDictionary<string, object> state = PhoneApplicationService.Current.State;

            if (state.ContainsKey(OPERATIONSKEY))
            {
                state.Remove(OPERATIONSKEY);
            }
            state.Add(OPERATIONSKEY, this.operations);

            if (state.ContainsKey(DEVICEIDKEY))
            {
                state.Remove(DEVICEIDKEY);
            }
            state.Add(DEVICEIDKEY, this.deviceId);
        }

        /// <summary>
        /// The tuple's first item is the lookup key and is also appended to
        /// TelnezoQuery.TelnezoServices to form the URL. For example, ("POST", "sources") yields
        /// the key "sources" and a URL of TelnezoServices followed by "sources".
        /// </summary>
        private Tuple<string, Operation> CreateOperation(string method, string operationKey)
        {
            return new Tuple<string, Operation>(operationKey, new Operation
            {
                Method = method,
                Url = TelnezoQuery.TelnezoServices + operationKey,
            });
        }


        /// <summary>
        /// Returns null for a blank name, a missing table or an unknown name, never throwing. A
        /// caller-supplied table takes precedence, and passing null falls back to the table that
        /// Initialize loaded.
        /// </summary>
        private Operation GetOperation(string name, IDictionary<string, Operation> operations = null)
        {
            Operation operation = null;

            if (!string.IsNullOrWhiteSpace(name))
            {
                if (operations == null)
                {
                    operations = this.operations;
                }

                if (operations != null)
                {
                    if (operations.ContainsKey(name))
                    {
                        operation = operations[name];
                    }
                }
            }

            return operation;
        }





        private async Task<string> GetTelnezoDeviceId()
        {
            return null;
        }





        /// <summary>
        /// The stream is stored before manual is set, so whatever the signal releases reads the new
        /// stream rather than the previous one.
        /// </summary>
        private void OnBackgroundTransferQueryCompleted(object sender, DownloadTransferCompletedEventArgs e)
        {
            backgroundTransferStream = e.Stream;
            manual.Set();
        }

        /// <summary>
        /// The two out values change meaning with the storage mode. In Facebook mode the first
        /// holds the token and the second the Facebook id, which is why the arguments are passed in
        /// swapped order below.
        /// </summary>
        public async Task<VerifyUserResponse> VerifyUser()
        {
            var credentials = CredentialsProvider.Instance;

            string userNameOrFacebookToken = null;
            string passwordOrFacebookId = null;

            var storageMode = credentials.GetProtectedCredentials(out userNameOrFacebookToken, out passwordOrFacebookId);

            VerifyUserResponse response = null;

            switch (storageMode)
            {
                // With no password stored there is nothing to verify, so the null response falls
                // through to the credential wipe below.
                case CredentialsStorageMode.None:
                case CredentialsStorageMode.UserName:
                    response = null;
                    break;

                case CredentialsStorageMode.Facebook:
                    {
                        var facebookExpiryDate = credentials.GetFacebookExpiryDate();

                        response = await this.VerifyFacebookUser(passwordOrFacebookId, userNameOrFacebookToken, facebookExpiryDate);
                        break;
                    }

                case CredentialsStorageMode.UserNamePassword:
                    {
                        response = await this.VerifyUser(userNameOrFacebookToken, passwordOrFacebookId);
                        break;
                    }
            }

            // Any null or unsuccessful outcome clears the stored credentials, including the None
            // and UserName cases.
            if (response == null || !response.IsSuccess)
            {
                // invalidate the stored credentials
                CredentialsProvider.Instance.StoreProtectedCredentials(null, null);
            }

            return response;
        }
        #region users/me

        public async Task LogoutUser()
        {
            // The server's response is ignored.
            var response = await this.ProcessRequest<object>(this.GetOperation("logoutUser"));

            // regardless of success on the server side we clear out the local credential storage
            CredentialsProvider.Instance.StoreProtectedCredentials(null, null);
        }

        /// <summary>
        /// Only an MD5 hash of the password is sent. canRetry is false, so this request is not
        /// repeated.
        /// </summary>
        public async Task<CreateUserResponse> CreateUser(string username, string password, string email)
        {
            var request = new CreateUserRequest
            {
                UserName = username,
                PasswordHash = MD5.GetHashString(password),
                Email = email,
            };

            var response = await this.ProcessRequest<UserCard>(this.GetOperation("createUser"), request,
                                                               json =>
                                                               {
                                                                   return ObjectFactory.DeserializeJObject<UserCard>(json["user"] as JObject);
                                                               },
                                                               canRetry: false);

            // updated the original wrapped response by converting to a friendlier response using the API response wrapper
            var success = new CreateUserResponse(response.Value, response.Query);

            // on successful creation of a user, store the credentials for convenience
            if (success.IsSuccess)
            {
                // The plain password is stored rather than its hash, so the argument-less
                // VerifyUser can hash it again later.
                CredentialsProvider.Instance.StoreProtectedCredentials(username, password);
            }

            return success;

        }

        /// <summary>
        /// Unlike CreateUser, this request carries the client's device id along with the hashed
        /// password.
        /// </summary>
        public async Task<VerifyUserResponse> VerifyUser(string username, string password)
        {
            var request = new VerifyUserRequest
            {
                DeviceId = this.DeviceId,
                Name = username,
                PasswordHash = MD5.GetHashString(password)
            };

            var response = await this.ProcessRequest<UserCard>(this.GetOperation("verifyUser"), request,
                                                               json =>
                                                               {
                                                                   // The UserCard is read from the "user" property of
                                                                   // the returned JSON.
                                                                   return ObjectFactory.DeserializeJObject<UserCard>(json["user"] as JObject);
                                                               },
                                                               canRetry: false);

            // updated the original wrapped response by converting to a friendlier response using the API response wrapper
            var success = new VerifyUserResponse(response.Value, response.Query);

            // on successful verification, store the credentials for convenience
            if (success.IsSuccess)
            {
                CredentialsProvider.Instance.StoreProtectedCredentials(username, password);
            }

            return success;
        }

        #endregion






        #region sources
        /// <summary>
        /// Time is built from fileTime as given and TimeNow from the current UTC clock, both with
        /// seven fractional digits and a literal Z.
        /// </summary>
        public async Task<StartSourceResponse> StartSource(DateTime fileTime, float latitude, float longitude, float duration)
        {
            var utcFileTime = fileTime.ToUniversalTime();
            var utcFileTimeString = utcFileTime.ToString("o");

            var source = new StartSourceRequest
            {
                Time = fileTime.ToString("yyyy-MM-ddTHH\\:mm\\:ss.fffffffZ"),
                TimeNow = DateTime.UtcNow.ToString("yyyy-MM-ddTHH\\:mm\\:ss.fffffffZ"),
                Latitude = latitude,
                Longitude = longitude,
                Duration = duration,
                LocalId = Guid.NewGuid().ToString(),
            };

            var response = await this.ProcessRequest<StartSource>(
                this.GetOperation("sources"),
                source,
                json =>
                {
                    return ObjectFactory.DeserializeJObject<StartSource>(json["source"] as JObject);
                }, 
                canRetry: true);

            // The constructor takes the query first and the value second, the reverse of the user
            // response types.
            return new StartSourceResponse(response.Query, response.Value);
        }
        #endregion

    }
}
