/*
 * Abstract base for an API session: it keeps cookies per URI, stores them as XML in the
 * application's user store, and logs in through two operations run in order (a TGuard session,
 * then a locker session). A successful login records the token, the remember-me flag and the
 * cookie file name, so a new session from CreateNew can log in again with the same values.
 * Re-authentication and identity confirmation run on the thread pool. Each attempt is published in
 * ReauthorizationTask and cleared when it finishes. After RestoreSavedState, the first read of
 * Cookies loads the saved cookie file.
 */
using System;
using System.Collections.Generic;
using System.Net;
using System.IO;
using System.Threading.Tasks;
using System.Xml.Serialization;
using Ixnotia.Locker.Api.Security;
using Ixnotia.Locker.Interfaces;

namespace Ixnotia.Locker.Api
{
    public abstract class ApiSession : ISession
    {
        /// <summary>
        /// Used until Authenticate or RestoreSavedState replaces it. Saving, loading and deleting
        /// all use whatever name _cookieFileName holds at the time of the call.
        /// </summary>
        private const string DefaultCookieFileName = "Cookies.xml";
        /// <summary>
        /// Backing delegate for AtsTokenRequest. It is changed only through the compare-exchange
        /// accessors below.
        /// </summary>
        private EventHandler _atsTokenRequest;

        /// <summary>
        /// Set after a successful Authenticate or by RestoreSavedState, and read by
        /// CanReAuthenticate and ReAuthenticateInternal. Cleared on login errors 201 and 202, by
        /// ClearAtsToken and by DeleteSavedState.
        /// </summary>
        private string _atsToken;
        private bool _rememberMe;
        private string _cookieFileName = DefaultCookieFileName;
        /// <summary>
        /// The same serializer reads in LoadCookies and writes in SaveToStream, so saved XML and
        /// loaded XML share one format.
        /// </summary>
        private readonly XmlSerializer _cookiesSerializer = new XmlSerializer(typeof (SerializableCookieContainer));

        public abstract ISession CreateNew();

        protected ApiSession(IApiConfiguration apiConfiguration, IHttpRequestDecorator requestDecorator, IStorageProviders storageProviders, int? networkCacheTimeToLiveMinutes, int dataConsistencyTimeToLiveMinutes)
        {
            if (apiConfiguration == null) throw new ArgumentNullException("apiConfiguration");
            if (requestDecorator == null) throw new ArgumentNullException("requestDecorator");
            if (storageProviders == null) throw new ArgumentNullException("storageProviders");

            // Starts empty so Cookies and SaveToStream work before any login or load. The two
            // time-to-live values are stored as given, without range checks.
            CookieCollections = new Dictionary<Uri, CookieCollection>();
            ApiConfiguration = apiConfiguration;
            HttpRequestDecorator = requestDecorator;
            StorageProviders = storageProviders;
            ReauthorizationLock = new object();
            ReauthorizationTask = null;
            NetworkCacheTimeToLive = networkCacheTimeToLiveMinutes;
            DataConsistencyTimeToLive = dataConsistencyTimeToLiveMinutes;
        }

        /// <summary>
        /// Protected and static, so only derived types can call it; it makes the given session the
        /// one Operation uses by default.
        /// </summary>
        protected static void InitDefault(ApiSession session)
        {
            if (session == null) throw new ArgumentNullException("session");
            Operation.DefaultSession = session;
        }

        public void LoadCookies(string cookieContainerXml)
        {
            // A null string makes Encoding.UTF8.GetBytes throw ArgumentNullException before any
            // stream exists.
            using (var cookieContainerStream = new MemoryStream(System.Text.Encoding.UTF8.GetBytes(cookieContainerXml)))
                LoadCookies(cookieContainerStream);
        }

        private void LoadCookies(Stream cookieContainerStream)
        {
            if (cookieContainerStream == null) throw new ArgumentNullException("cookieContainerStream");

            // The whole dictionary is replaced rather than merged, so in-memory cookies missing
            // from the XML are dropped. If Deserialize throws on bad XML, the existing collections
            // stay as they were.
            var deserializedCookies = (SerializableCookieContainer)_cookiesSerializer.Deserialize(cookieContainerStream);
            CookieCollections = deserializedCookies.ToCookieCollections();
        }

        public object ReauthorizationLock { get; private set; }
        public Task<ISession> ReauthorizationTask { get; private set; }

        /// <summary>
        /// Only a Succeeded value that is the boolean true passes; null, false or a non-bool
        /// throws. The token is not stored, so this alone does not enable ReAuthenticate.
        /// </summary>
        public async Task AuthenticateToken(ReauthorizationCredentials reauthorizationCredentials)
        {
            var op = new GenerateOneCallSession(reauthorizationCredentials.Token, this);
            await op.Execute(false);
            var success = op.Succeeded;

            if (!(success is bool && (bool)success))
                throw new Exception("Login failed (TGuard Session)");
        }

        public class ApiErrorException : Exception
        {
            private readonly Models.Error _apiError;

            public ApiErrorException() { }
            public ApiErrorException(string message) : base(message) { }
            public ApiErrorException(Models.Error apiError) { _apiError = apiError; }

            public Models.Error ApiError
            {
                get { return _apiError; }
            }

            /// <summary>
            /// Builds only a message and leaves ApiError null. Example: code "" and message
            /// "Timeout" give "??: Timeout"; a null Error gives "Unknown Error".
            /// </summary>
            public static ApiErrorException From(Operation op)
            {
                var message = "Unknown Error";
                var error = op.Error;
                if (error != null)
                {
                    var code = error.Code;
                    if (string.IsNullOrEmpty(code)) code = "??";
                    var errorMessage = error.Message;
                    if (string.IsNullOrEmpty(errorMessage)) errorMessage = "Unknown";
                    message = String.Format("{0}: {1}", code, errorMessage);
                }
                return new ApiErrorException(message);
            }
        }

        /// <summary>
        /// Authenticate throws this subclass and LoginFailed201Exception with the server's Error
        /// attached, so callers can tell those codes apart from generic failures.
        /// </summary>
        public class AtsTokenInvalidException : ApiErrorException
        {
            public AtsTokenInvalidException() { }
            public AtsTokenInvalidException(string message) : base(message) { }
            public AtsTokenInvalidException(Models.Error apiError) : base(apiError) { }
        }
        public class LoginFailed201Exception : ApiErrorException
        {
            public LoginFailed201Exception() { }
            public LoginFailed201Exception(string message) : base(message) { }
            public LoginFailed201Exception(Models.Error apiError) : base(apiError) { }
        }

        public class SoftLock2051Exception : ApiErrorException
        {
            public SoftLock2051Exception() { }
            public SoftLock2051Exception(string message) : base(message) { }
            public SoftLock2051Exception(Models.Error apiError) : base(apiError) { }
        }

        public class HardLock2052Exception : ApiErrorException
        {
            public HardLock2052Exception() { }
            public HardLock2052Exception(string message) : base(message) { }
            public HardLock2052Exception(Models.Error apiError) : base(apiError) { }
        }

        public class OperationUnknownSuccessOrFailureException : Exception
        {
            public OperationUnknownSuccessOrFailureException(string message) : base(message) { }
        }

        /// <summary>
        /// Mirrors the precondition of ReAuthenticateInternal: Authenticate throws
        /// ArgumentNullException for an empty token.
        /// </summary>
        public bool CanReAuthenticate()
        {
            return !string.IsNullOrEmpty(_atsToken);
        }

        public async Task<ISession> ReAuthenticate()
        {
            // Task.Run unwraps the async delegate. The task is published so code that finds
            // ReauthorizationTask non-null can await the same attempt; ReAuthenticateInternal
            // resets it to null in its finally block.
            ReauthorizationTask = Task.Run(new Func<Task<ISession>>(ReAuthenticateInternal));
            return await ReauthorizationTask;
        }

        public async Task<ISession> FireConfirmIdentityRequest()
        {
            // Same publish-and-await pattern as ReAuthenticate, with the identity-confirmation
            // flow.
            ReauthorizationTask = Task.Run(new Func<Task<ISession>>(ConfirmIdentityInternal));
            return await ReauthorizationTask;
        }

        public event EventHandler AtsTokenRequest
        {
            add
            {
                EventHandler handler;
                EventHandler assumedValue;
                // Lock-free update: if another thread swapped the delegate between the read and
                // CompareExchange, the loop retries with the fresh value, so concurrent
                // subscriptions are not lost.
                do
                {
                    handler = this._atsTokenRequest;
                    assumedValue = handler;
                    EventHandler newHandler = (EventHandler)Delegate.Combine(assumedValue, value);
                    handler = System.Threading.Interlocked.CompareExchange(ref this._atsTokenRequest, newHandler, assumedValue);
                } while (handler != assumedValue);
            }
            remove
            {
                EventHandler handler;
                EventHandler assumedValue;
                // Same retry loop as add, using Delegate.Remove.
                do
                {
                    handler = this._atsTokenRequest;
                    assumedValue = handler;
                    EventHandler newHandler = (EventHandler)Delegate.Remove(assumedValue, value);
                    handler = System.Threading.Interlocked.CompareExchange(ref this._atsTokenRequest, newHandler, assumedValue);
                } while (handler != assumedValue);
            }
        }

        /// <summary>
        /// Once FireAtsTokenRequest sets this, later calls return early. No member of this class
        /// sets it back to false.
        /// </summary>
        public bool AtsTokenRequested { get; private set; }

        public int? NetworkCacheTimeToLive { get; private set; }

        public int DataConsistencyTimeToLive { get; private set; }

        public void ClearAtsToken()
        {
            _atsToken = null;
        }

        public void FireAtsTokenRequest()
        {
            if (AtsTokenRequested) return;
            AtsTokenRequested = true;
            // Copying the field first means a handler removed on another thread cannot null the
            // delegate between the check and the call. Handlers receive a null sender.
            EventHandler handler = _atsTokenRequest;
            if (handler != null)
                handler(null, EventArgs.Empty);
        }

        public async Task Authenticate(string atsToken, bool rememberMe, string cookieFileName)
        {
            if (string.IsNullOrEmpty(atsToken)) throw new ArgumentNullException("atsToken");
            if (string.IsNullOrEmpty(cookieFileName)) throw new ArgumentException("must be populated", "cookieFileName");

            // The file name and MustReAuthenticate change before the server is contacted, so they
            // stay changed even if login fails.
            _cookieFileName = cookieFileName;
            MustReAuthenticate = false;

            var session = new GenerateTGuardSession(atsToken, this);

            await session.Execute(false);

            var success = session.Succeeded;

            // Example: an Error with code "202" clears the token and throws
            // AtsTokenInvalidException. Code "500" with message "Busy" throws a plain Exception
            // whose inner exception reads "500: Busy", and the stored token is kept.
            if (!(success is bool && (bool)success))
            {
                var error = session.Error;
                if (error != null)
                {
                    var code = error.Code;
                    if (code == "201")
                    {
                        _atsToken = null;
                        throw new LoginFailed201Exception(error);
                    }
                    if (code == "202")
                    {
                        _atsToken = null;
                        throw new AtsTokenInvalidException(error);
                    }
                }
                throw new Exception("Login failed (TGuard Session)", ApiErrorException.From(session));
            }

            // This second step runs only after the TGuard session succeeded; its failures are
            // always wrapped in a generic Exception.
            var initLockerSession = new InitiateLockerSession(rememberMe, this);

            await initLockerSession.Execute(false);

            success = initLockerSession.Succeeded;

            if (!(success is bool && (bool)success))
            {
                throw new Exception("Login failed (InitiateLockerSession)", ApiErrorException.From(initLockerSession));
            }

            // Cookies are written before the token and flag are stored. If the save throws, the
            // previous token and flag remain.
            SaveCookies();
            _atsToken = atsToken;
            _rememberMe = rememberMe;
        }

        public bool MustReAuthenticate { get; set; }

        private void DeleteSavedCookies()
        {
            // Deletes the file named by the current _cookieFileName.
            using (var store = StorageProviders.UserStoreForApplication())
                store.DeleteFile(_cookieFileName);
        }

        public void LoadSavedCookies()
        {
            var cookieFileName = _cookieFileName;

            // The method returns quietly without changing cookies when the name is empty, the file
            // is missing or the file is empty. Otherwise CookieCollections is replaced.
            if (string.IsNullOrEmpty(cookieFileName))
                return;

            using (var store = StorageProviders.UserStoreForApplication())
            {
                if (!store.FileExists(cookieFileName))
                    return;

                using (var cookiesStream = store.OpenFile(cookieFileName))
                {
                    if (cookiesStream.Length == 0)
                        return;

                    LoadCookies(cookiesStream);
                }
            }
        }

        public void Clear()
        {
            // Clears memory only; the saved file stays until SaveCookies overwrites it or
            // DeleteSavedState removes it.
            CookieCollections.Clear();
        }

        private Stream SaveToStream()
        {
            var serializableContainer = new SerializableCookieContainer(CookieCollections);
            var stream = new MemoryStream();
            _cookiesSerializer.Serialize(stream, serializableContainer);
            // The stream is rewound so readers start at the serialized XML rather than at its end.
            // The caller owns and disposes it.
            stream.Position = 0;
            return stream;
        }

        public string SaveToString()
        {
            var streamToRead = SaveToStream();

            string serializedContainerText;

            // Disposing the reader also disposes the MemoryStream from SaveToStream.
            using (var reader = new StreamReader(streamToRead))
                serializedContainerText = reader.ReadToEnd();

            return serializedContainerText;
        }

        public void SaveCookies()
        {
            using (var capableStore = StorageProviders.UserStoreForApplication())
            {
                using (var containerStream = capableStore.CreateFile(_cookieFileName))
                {
                    using (var streamToRead = SaveToStream())
                        streamToRead.CopyTo(containerStream);
                }
            }
        }

        /// <summary>
        /// Creates a cookie container object suitable for use with an HttpClient/HttpWebRequest object.
        /// Every call creates a new CookieContainer object for the caller to use.
        /// It also populates the container with cookies that belongs to this session.
        /// </summary>
        public CookieContainer Cookies
        {
            get
            {
                // The lock makes the deferred load run once when several threads read Cookies. The
                // flag is cleared only after a successful load, so a load that throws is tried
                // again on the next read.
                lock (CookieCollections)
                {
                    if (MustLoadCookies)
                    {
                        LoadSavedCookies();
                        MustLoadCookies = false;
                    }
                }

                // A new container is built on each read; entries with a null collection are
                // skipped.
                var container = new CookieContainer();

                if (CookieCollections == null || CookieCollections.Count == 0)
                    return container;

                foreach (var kvp in CookieCollections)
                    if (kvp.Value != null)
                        container.Add(kvp.Key, kvp.Value);

                return container;
            }
        }

        /// <summary>
        /// Restores state without contacting the server. Reading the cookie file waits until the
        /// next Cookies read, and a null or empty name makes that read load nothing.
        /// </summary>
        public void RestoreSavedState(string atsToken, bool rememberMe, string cookieFileName)
        {
            _atsToken = atsToken;
            _rememberMe = rememberMe;
            _cookieFileName = cookieFileName;
            MustLoadCookies = true;
        }

        bool MustLoadCookies { get; set; }

        /// <summary>
        /// The file name and in-memory cookies are kept. Only the token, the remember-me flag and
        /// the saved file are removed.
        /// </summary>
        public void DeleteSavedState()
        {
            _atsToken = null;
            _rememberMe = false;
            DeleteSavedCookies();
        }

        public Dictionary<Uri, CookieCollection> CookieCollections { get; set; }

        public IApiConfiguration ApiConfiguration { get; private set; }

        public IHttpRequestDecorator HttpRequestDecorator { get; private set; }

        public IStorageProviders StorageProviders { get; private set; }

        private async Task<ISession> ReAuthenticateInternal()
        {
            // A new session logs in with this session's stored values and is returned; this
            // instance keeps its own state. Exceptions from Authenticate reach the ReAuthenticate
            // caller after finally clears the task.
            var nextSession = CreateNew();
            try
            {
                await nextSession.Authenticate(_atsToken, _rememberMe, _cookieFileName);
                return nextSession;
            }
            finally
            {
                ReauthorizationTask = null;
            }
        }

        private async Task<ISession> ConfirmIdentityInternal()
        {
            try
            {
                var confirmIdentityRequest = ServiceLocator.Get<ILockerApp>();
                var newSession = await confirmIdentityRequest.HandleConfirmIdentity();
                // A null session from HandleConfirmIdentity counts as a rejected identity.
                if (newSession == null) throw new AtsTokenInvalidException();
                return newSession;
            }
            catch (AtsTokenInvalidException)
            {
                throw;
            }
            catch
            {
                throw new AtsTokenInvalidException();
            }
            finally
            {
                ReauthorizationTask = null;
            }
        }

    }

}
