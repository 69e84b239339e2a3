/*
 * Keeps one app-wide account session (credentials, session token, cached account data, default
 * coordinate and API base URL) and turns account and auth operations into queued NetworkRequest
 * calls. Each operation builds a JSON array of positional arguments, usually with the serialized
 * session token first. It then subscribes result, failure and completion handlers and hands the
 * request to NetworkManager, and most completion handlers detach the handlers and remove the
 * request again. Outcomes go through one shared set of public delegate fields, so a caller assigns
 * them before starting an operation. Sign-in stores the parsed token that later requests embed,
 * and registers an automatic re-sign-in that retries with the stored credentials and then replays
 * pending requests.
 */
using LLDataManager;
using DALVERO;
using LLFinderAPI;
using CyvoTro;
using Microsoft.Phone.Shell;
using System;
using System.IO;
using System.Windows;
namespace LLDataManager
{
    #region AccountManager

    /// <summary>
    /// Lazily created singleton. The constructor is private, so all access goes through Instance,
    /// and ClearInstance lets the next Instance read build a fresh object.
    /// </summary>
    public sealed class AccountManager
    {
        #region Delegates
        // delegates
        public AccountReqSuccessNotifier aSuccessCallback;
        /// <summary>
        /// Receives a typed result object; only RequestCredentialResult, used by ForgotPassword,
        /// invokes it.
        /// </summary>
        public AccountReqSuccessNotifierWithObject SuccessCallbackWithobject;
        /// <summary>
        /// Shared failure slot. Every Failed handler here except AutomaticSignUpFailed forwards its
        /// exception to it, and nothing is reported while it is unset.
        /// </summary>
        public AccountReqFailWithException aFailedWithExceptionCallback;
        /// <summary>
        /// Invoked after cleanup only by the completion handlers of LoadBaseURL, ChangeAccountEmail
        /// and ChangeTimeZone.
        /// </summary>
        public AccountReqCompleted requestCompletedCallback;
        /// <summary>
        /// Fired by SetLongLat on every call, and by FireDefaultLocationNotifier only when a
        /// coordinate is stored.
        /// </summary>
        public AccountReqSuccessNotifier defaultLocationNotifier;
        /// <summary>
        /// Called by AutomaticSignUpFailed once automatic sign-in has failed past its retry limit.
        /// </summary>
        public LoginThreeAttemptFailed reloginThreeAttempt;
        #endregion

        /// <summary>
        /// Holds the last JSON payload built by any request method. Each method overwrites it just
        /// before creating its NetworkRequest, so its value only matters for the request being
        /// built.
        /// </summary>
        private string json;
        /// <summary>
        /// volatile, so a thread that sees a non-null instance in the unlocked check of Instance
        /// also sees a fully constructed object.
        /// </summary>
        private static volatile AccountManager instance;
        /// <summary>
        /// Guards singleton creation and also serializes the request building in doAutomaticSignIn.
        /// </summary>
        private static object syncRoot = new object();

        private AccountManager()
        {
            json = null;
            // Stays null until GetAccountData succeeds. SetEmail, GetEmail and SetTimeZone
            // dereference it, so they need that call to have completed first.
            accountData = null;
            // A token with a one-element sessionId array exists from construction, so
            // getSessionToken and GetRandomSessionId have a non-null array before any sign-in.
            // Sign-in later replaces the whole object.
            sessionToken = new TAuthToken();
            sessionToken.sessionId = new byte[1];
        }

        /// <summary>
        /// Counts automatic sign-in attempts. It is incremented at the start of each
        /// doAutomaticSignIn and reset only by AutomaticSignUpResult.
        /// </summary>
        private int reLoginAttempt;
        public static AccountManager Instance
        {
            get
            {
                // Double-checked locking. The outer test skips the lock once the instance exists,
                // and the inner test stops two threads that both passed the outer test from
                // creating two managers.
                if (instance == null)
                {
                    lock (syncRoot)
                    {
                        if (instance == null)
                            instance = new AccountManager();
                    }
                }
                return instance;
            }
        }

        /// <summary>
        /// Updates only the cached account data and sends nothing to the server; ChangeAccountEmail
        /// does the remote change.
        /// </summary>
        public void SetEmail(String email)
        {
            accountData.email = email;
        }
        public string GetEmail()
        {
            return accountData.email;
        }

        /// <summary>
        /// Keeps the bare zone in accountData and the "US/"-prefixed form in Timezone. For example,
        /// "Eastern" gives accountData.timezone "Eastern" and Timezone "US/Eastern".
        /// </summary>
        public void SetTimeZone(String timeZone)
        {
            accountData.timezone = timeZone;
            SetAccountTimeZone(timeZone);
        }

        public void SetAccountTimeZone(String timeZone)
        {
            Timezone = "US/" + timeZone;
        }

        /// <summary>
        /// Returns the part after the first slash: "US/Pacific" yields "Pacific", and for "A/B/C"
        /// only "B" is kept. A value without a slash is returned as is. Returns null before account
        /// data is loaded, and expects a non-null timezone once it is loaded.
        /// </summary>
        public String GetTimeZone()
        {
            if (accountData != null)
            {
                String str = accountData.timezone;
                if (str.Contains("/"))
                {
                    String[] ary = str.Split('/');
                    str = Convert.ToString(ary[1]);
                }
                return str;
            }

            return null;
        }
        Constants.PasswordPrompt passwordPrompt;
        public Constants.PasswordPrompt PasswordPrompt
        {
            get { return passwordPrompt; }
            set { passwordPrompt = value; }
        }

        /// <summary>
        /// Sets only the in-memory property; GetPasswordPromptTime below reads local storage, not
        /// this value.
        /// </summary>
        public void SetPasswordPromptTime(Constants.PasswordPrompt prompt)
        {
            this.PasswordPrompt = prompt;
        }

        /// <summary>
        /// Maps the prompt type stored locally for the current userName to an index: PT_NEVER gives
        /// 0, PT_DAYS_15 gives 1, PT_DAYS_30 gives 2 and any other value gives 0. Every branch
        /// assigns, so the initial -1 is never returned.
        /// </summary>
        public int GetPasswordPromptTime()
        {
            Constants.PasswordPrompt pprompt = LocalStorageManager.GetLocalStorage().GetPasswordPromptType(userName);
            int prompt = -1;
            switch (pprompt)
            {
                case Constants.PasswordPrompt.PT_NEVER:
                    prompt = 0;
                    break;
                case Constants.PasswordPrompt.PT_DAYS_15:
                    prompt = 1;
                    break;
                case Constants.PasswordPrompt.PT_DAYS_30:
                    prompt = 2;
                    break;
                default:
                    prompt = 0;
                    break;
            }
            return prompt;
        }

        private TLongLat Coord;
        public TLongLat DefaultCoord
        {
            get
            {
                return Coord;
            }
        }

        /// <summary>
        /// Stores the coordinate and notifies unconditionally, even when cord is null.
        /// </summary>
        public void SetLongLat(TLongLat cord)
        {
            this.Coord = cord;
            if (this.defaultLocationNotifier != null)
            {
                this.defaultLocationNotifier();
            }
        }

        /// <summary>
        /// Re-sends the notification for an already stored coordinate. It does nothing until
        /// SetLongLat has stored a non-null one.
        /// </summary>
        public void FireDefaultLocationNotifier()
        {
            if (this.DefaultCoord != null)
            {
                if (this.defaultLocationNotifier != null)
                {
                    this.defaultLocationNotifier();
                }
            }
        }

        #region Account Data
        private TAccountData accountData;

        public TAccountData AccountData
        {
            get { return accountData; }
        }
        #endregion

        private String state;
        public String State
        {
            get { return state; }
            set { state = value; }
        }
        //A utility function to generate the random sessionId.
        public Int32? GetRandomSessionId()
        {
            // Returns null when there is no token, otherwise the sum of the session id bytes. For
            // example, {3, 250, 7} gives 260, so the result ranges from 0 to 255 times the array
            // length.
            Int32? rc = null;
            if (sessionToken != null)
            {
                rc = 0;
                foreach (Byte item in sessionToken.sessionId)
                {
                    rc += item;
                }
            }

            return rc;
        }

        /// <summary>
        /// Replaced wholesale by setSessionFromAuthResult after each sign-in.
        /// </summary>
        public TAuthToken sessionToken;
        /// <summary>
        /// Serializes the whole token object. The account and password calls put this string first
        /// in their JSON argument array.
        /// </summary>
        public string getSessionToken()
        {
            string jsonSessionToken = JSONService.toJSON(sessionToken);
            return jsonSessionToken;
        }

        #region credentials
        private String userName;

        private String passwd;

        private String locale;

        private String timezone;

        private String apiURL;

        public string UserName
        {
            get { return userName; }
            set { userName = value; }
        }
        public string Passwd
        {
            get { return passwd; }
            set { passwd = value; }
        }

        public string Locale
        {
            get { return locale; }
            set { locale = value; }
        }

        public string Timezone
        {
            get { return timezone; }
            set { timezone = value; }
        }

        public string ApiUrl
        {
            get { return apiURL; }
            set { apiURL = value; }
        }


        #endregion

        /// <summary>
        /// Fetches the document at locateURL and derives the API base URL from it. Unlike the other
        /// operations, it starts the web request itself with MakeWebRequestWithURL before queuing,
        /// and it passes false to AddNetworkRequest where the others pass true.
        /// </summary>
        public void LoadBaseURL(string locateURL)
        {
            NetworkRequest request = new NetworkRequest(locateURL);
            request.networkReqSuccessWithStringCallback += new NetWorkRequestSuccessWithString(LoadBaseURLResult);
            request.networkReqFailedCallback += new NetWorkRequestFailed(LoadBaseURLFailed);
            request.networkReqCompleteCallback += new NetWorkRequestSuccess(LoadBaseURLComplete);
            request.MakeWebRequestWithURL();
            NetworkManager.Instance.AddNetworkRequest(request, false);
        }
        /// <summary>
        /// Removal uses new delegate instances. C# delegate removal matches by target and method,
        /// so these still detach the handlers attached in LoadBaseURL.
        /// </summary>
        public void LoadBaseURLComplete(NetworkRequest req)
        {
            req.networkReqSuccessWithStringCallback -= new NetWorkRequestSuccessWithString(LoadBaseURLResult);
            req.networkReqFailedCallback -= new NetWorkRequestFailed(LoadBaseURLFailed);
            req.networkReqCompleteCallback -= new NetWorkRequestSuccess(LoadBaseURLComplete);
            NetworkManager.Instance.RemoveNetworkRequest(req);

            if (requestCompletedCallback != null)
            {
                requestCompletedCallback();
            }

        }
        private void LoadBaseURLFailed(NetworkRequest request, Exception ee)
        {
            if (aFailedWithExceptionCallback != null)
            {
                aFailedWithExceptionCallback(ee);
            }
        }
        private void LoadBaseURLResult(NetworkRequest request, string result)
        {
            // The URL is stored in three places: this manager, NetworkManager for later requests,
            // and local storage so that LoadBaseURLFromLocalSettings can restore it on a later
            // start.
            ApiUrl = Util.getV1JsonUrl(result);
            NetworkManager.Instance.ApiUrl = ApiUrl;
            LocalStorageManager.GetLocalStorage().SetApiUrl(ApiUrl);
            if (aSuccessCallback != null)
            {
                aSuccessCallback();
            }
        }

        public void ChangeAccountEmail(String email)
        {
            json = "[ " + getSessionToken() + "," + JSONService.toJSON(email) + "]";
            NetworkRequest request = new NetworkRequest("account", "changeAccountEmail", json, null);
            request.networkReqSuccessWithStringCallback += new NetWorkRequestSuccessWithString(ChangeEmailResult);
            request.networkReqFailedCallback += new NetWorkRequestFailed(ChangeEmailFailed);
            request.networkReqCompleteCallback += new NetWorkRequestSuccess(ChangeEmailReqComplete);

            NetworkManager.Instance.AddNetworkRequest(request, true); //Delegating
        }
        private void ChangeEmailReqComplete(NetworkRequest req)
        {
            req.networkReqSuccessWithStringCallback -= new NetWorkRequestSuccessWithString(ChangeEmailResult);
            req.networkReqFailedCallback -= new NetWorkRequestFailed(ChangeEmailFailed);
            req.networkReqCompleteCallback -= new NetWorkRequestSuccess(ChangeEmailReqComplete);
            NetworkManager.Instance.RemoveNetworkRequest(req);

            if (requestCompletedCallback != null)
            {
                requestCompletedCallback();
            }
        }
        private void ChangeEmailFailed(NetworkRequest request, Exception ee)
        {
            if (aFailedWithExceptionCallback != null)
            {
                aFailedWithExceptionCallback(ee);
            }
        }
        private void ChangeEmailResult(NetworkRequest request, string result)
        {
            if (aSuccessCallback != null)
            {
                aSuccessCallback();
            }
        }

        public void GetAccountData()
        {
            json = "[ " + getSessionToken() + " ]";

            // Passes TAccountData as the expected result type, so the object-success handler
            // receives a deserialized object rather than a string.
            NetworkRequest request = new NetworkRequest("account", "getAccountData", json, typeof(TAccountData));
            request.networkReqSuccessWithObjectCallback += new NetWorkRequestSuccessWithObject(AccountDataResult);
            request.networkReqFailedCallback += new NetWorkRequestFailed(AccountDataFailed);
            request.networkReqCompleteCallback += new NetWorkRequestSuccess(AccountDataReqComplete);

            NetworkManager.Instance.AddNetworkRequest(request, true); //Delegating
        }
        private void AccountDataResult(NetworkRequest request, Object result)
        {
            // A null result keeps the previously loaded data, while a non-null object of another
            // type becomes null through the as cast. The success callback fires in both cases.
            if (result != null)
            {
                accountData = result as TAccountData;
            }

            if (aSuccessCallback != null)
            {
                aSuccessCallback();
            }
        }
        private void AccountDataFailed(NetworkRequest request, Exception ee)
        {
            if (aFailedWithExceptionCallback != null)
            {
                aFailedWithExceptionCallback(ee);
            }
        }
        /// <summary>
        /// Only cleans up; it does not fire requestCompletedCallback.
        /// </summary>
        private void AccountDataReqComplete(NetworkRequest req)
        {
            req.networkReqSuccessWithObjectCallback -= new NetWorkRequestSuccessWithObject(AccountDataResult);
            req.networkReqFailedCallback -= new NetWorkRequestFailed(AccountDataFailed);
            req.networkReqCompleteCallback -= new NetWorkRequestSuccess(AccountDataReqComplete);
            NetworkManager.Instance.RemoveNetworkRequest(req);
        }

        /// <summary>
        /// Re-authenticates with the stored UserName and Passwd. The counter rises before the
        /// request, so the first try runs with 1. With the check in AutomaticSignUpFailed, failures
        /// at 1 to 3 retry and the failure at 4 ends the loop, which makes four tries in all.
        /// </summary>
        public void doAutomaticSignIn()
        {
            reLoginAttempt++;
            TPhoneNumberPasswordAuthCredential credentials;

            lock (syncRoot)
            {
                credentials = new TPhoneNumberPasswordAuthCredential();
                credentials.phoneNumber = AccountManager.Instance.UserName; ;
                credentials.password = AccountManager.Instance.Passwd;
                json = "[ " + JSONService.toJSON(credentials) + " ]";
                NetworkRequest request = new NetworkRequest("auth", "auth", json, null);
                request.networkReqSuccessWithStringCallback += new NetWorkRequestSuccessWithString(AutomaticSignUpResult);
                request.networkReqFailedCallback += new NetWorkRequestFailed(AutomaticSignUpFailed);
                request.networkReqCompleteCallback += new NetWorkRequestSuccess(AutomaticSignUpReqComplete);
                // Besides queuing the request, this path also posts it directly with
                // MakePostWebRequest.
                NetworkManager.Instance.AddNetworkRequest(request, true); //Delegating to Error message
                request.MakePostWebRequest();
            }
        }
        public void AutomaticSignUpReqComplete(NetworkRequest req)
        {
            req.networkReqSuccessWithStringCallback -= new NetWorkRequestSuccessWithString(SignUpResult);
            req.networkReqFailedCallback -= new NetWorkRequestFailed(SignUpFailed);
            req.networkReqCompleteCallback -= new NetWorkRequestSuccess(SignUpReqComplete);
            NetworkManager.Instance.RemoveNetworkRequest(req);
        }
        /// <summary>
        /// Resets the retry counter and stores the new token, then hands the new session id to
        /// NetworkManager before executing its pending requests, so they are re-sent after the id
        /// has been passed on. Timezone receives the server value as is, without the "US/" prefix
        /// that SetAccountTimeZone adds. Nothing is reported through aSuccessCallback.
        /// </summary>
        public void AutomaticSignUpResult(NetworkRequest req, string result)
        {
            reLoginAttempt = 0;
            setSessionFromAuthResult(result);
            Locale = Util.getValueForKey(result, "locale");
            Timezone = Util.getValueForKey(result, "timezone");
            NetworkManager.Instance.ChangeAllRequest(sessionToken.sessionId);

            NetworkManager.Instance.ExecutePendingRequests();
        }
        /// <summary>
        /// Retries by calling doAutomaticSignIn again while the counter is at most 3. A counter of
        /// 3 retries and becomes 4, and a counter of 4 falls through to reloginThreeAttempt. The
        /// counter is not reset here, so it stays above the limit until a sign-in succeeds.
        /// </summary>
        public void AutomaticSignUpFailed(NetworkRequest req, Exception ee)
        {
            if (reLoginAttempt <= 3)
            {
                doAutomaticSignIn();
                return;
            }
            if (this.reloginThreeAttempt != null)
            {
                this.reloginThreeAttempt();
            }
        }

        /// <summary>
        /// Interactive sign-in, which needs UserName and Passwd set beforehand. Before sending, it
        /// installs doAutomaticSignIn as NetworkManager's inActivityTimeoutDelegate and adds the
        /// invalid-token exception name to ReLoginExceptList. Each call appends that name again,
        /// with no duplicate check here.
        /// </summary>
        public void doSignIn()
        {
            NetworkManager.Instance.inActivityTimeoutDelegate = new AuthorizationExceptionInvalidToken(doAutomaticSignIn);
            NetworkManager.Instance.ReLoginExceptList.Add("AuthorizationException$InvalidToken");

            var credentials = new TPhoneNumberPasswordAuthCredential();
            credentials.phoneNumber = AccountManager.Instance.UserName; ;
            credentials.password = AccountManager.Instance.Passwd;
            json = "[ " + JSONService.toJSON(credentials) + " ]";
            NetworkRequest request = new NetworkRequest("auth", "auth", json, null);
            request.networkReqSuccessWithStringCallback += new NetWorkRequestSuccessWithString(SignUpResult);
            request.networkReqFailedCallback += new NetWorkRequestFailed(SignUpFailed);
            request.networkReqCompleteCallback += new NetWorkRequestSuccess(SignUpReqComplete);
            NetworkManager.Instance.AddNetworkRequest(request, true); //Delegating to Error message
        }

        /// <summary>
        /// Fills NetworkManager's URL only when local storage has one and NetworkManager has none
        /// yet, so a URL already set during this run is kept. This manager's own ApiUrl is not set
        /// here.
        /// </summary>
        public void LoadBaseURLFromLocalSettings()
        {
            string strURL = LocalStorageManager.GetLocalStorage().GetApiUrl();
            if (strURL != null)
            {
                if (NetworkManager.Instance.ApiUrl == null)
                {
                    NetworkManager.Instance.ApiUrl = strURL;
                }
            }
        }
        public void SignUpReqComplete(NetworkRequest req)
        {
            req.networkReqSuccessWithStringCallback -= new NetWorkRequestSuccessWithString(SignUpResult);
            req.networkReqFailedCallback -= new NetWorkRequestFailed(SignUpFailed);
            req.networkReqCompleteCallback -= new NetWorkRequestSuccess(SignUpReqComplete);
            NetworkManager.Instance.RemoveNetworkRequest(req);
        }
        /// <summary>
        /// Handles the session, locale and timezone like AutomaticSignUpResult, but ends by
        /// notifying the caller instead of replaying pending requests.
        /// </summary>
        public void SignUpResult(NetworkRequest req, string result)
        {
            setSessionFromAuthResult(result);
            Locale = Util.getValueForKey(result, "locale");
            Timezone = Util.getValueForKey(result, "timezone");
            if (aSuccessCallback != null)
            {
                aSuccessCallback();
            }
        }
        public void SignUpFailed(NetworkRequest req, Exception ee)
        {
            if (aFailedWithExceptionCallback != null)
            {
                aFailedWithExceptionCallback(ee);
            }
        }
        /// <summary>
        /// Extracts the session id fragment, wraps it in braces to form a JSON object and
        /// deserializes that as TAuthToken. If deserialization throws, object1 stays null,
        /// sessionToken becomes null, and GetRandomSessionId then returns null.
        /// </summary>
        public void setSessionFromAuthResult(String authResultJson)
        {
            //signOn
            string jsonStringSessionId = Util.getSessionIdJson(authResultJson);

            TAuthToken object1 = null;
            try
            {
                MemoryStream ms = Util.GetMemoryStreamFromString("{" + jsonStringSessionId + "}");
                object1 = (TAuthToken)JSONService.fromJSON(ms, typeof(TAuthToken));
            }
            catch (Exception ex)
            {
                ErrorException error = new ErrorException("Exception during ReadObject method of Serializer for session id");
            }
            sessionToken = object1;
        }

        public void ChangePassword(String oldPass, String newPass)
        {
            // The argument order is token, old password, new password. Nothing local is updated,
            // so Passwd keeps its old value until the caller sets it.
            json = "[ " + getSessionToken() + "," + JSONService.toJSON(oldPass) + "," + JSONService.toJSON(newPass) + "]";
            NetworkRequest request = new NetworkRequest("auth", "changePassword", json, null);
            request.networkReqSuccessWithStringCallback += new NetWorkRequestSuccessWithString(ChangePasswordResult);
            request.networkReqFailedCallback += new NetWorkRequestFailed(ChangePasswordFailed);
            request.networkReqCompleteCallback += new NetWorkRequestSuccess(ChangePasswordReqComplete);

            NetworkManager.Instance.AddNetworkRequest(request, true); //Delegating
        }
        private void ChangePasswordReqComplete(NetworkRequest req)
        {
            req.networkReqSuccessWithStringCallback -= new NetWorkRequestSuccessWithString(ChangePasswordResult);
            req.networkReqFailedCallback -= new NetWorkRequestFailed(ChangePasswordFailed);
            req.networkReqCompleteCallback -= new NetWorkRequestSuccess(ChangePasswordReqComplete);
            NetworkManager.Instance.RemoveNetworkRequest(req);
        }
        private void ChangePasswordFailed(NetworkRequest request, Exception ee)
        {
            if (aFailedWithExceptionCallback != null)
            {
                aFailedWithExceptionCallback(ee);
            }
        }
        private void ChangePasswordResult(NetworkRequest request, string result)
        {
            if (aSuccessCallback != null)
            {
                aSuccessCallback();
            }
        }

        public void ChangeTimeZone(String timeZone)
        {
            // Sends the zone in the prefixed form, so "Central" becomes "US/Central", which
            // GetTimeZone strips back. Neither accountData nor Timezone is updated here;
            // SetTimeZone does that locally.
            timeZone = "US/" + timeZone;

            json = "[ " + getSessionToken() + "," + JSONService.toJSON(timeZone) + "]";
            NetworkRequest request = new NetworkRequest("account", "changeAccountTimezone", json, null);
            request.networkReqSuccessWithStringCallback += new NetWorkRequestSuccessWithString(ChangeAccountTimezoneResult);
            request.networkReqFailedCallback += new NetWorkRequestFailed(ChangeAccountTimezoneFailed);
            request.networkReqCompleteCallback += new NetWorkRequestSuccess(ChangeAccountTimezoneReqComplete);

            NetworkManager.Instance.AddNetworkRequest(request, true); //Delegating
        }
        private void ChangeAccountTimezoneReqComplete(NetworkRequest req)
        {
            req.networkReqSuccessWithStringCallback -= new NetWorkRequestSuccessWithString(ChangePasswordResult);
            req.networkReqFailedCallback -= new NetWorkRequestFailed(ChangePasswordFailed);
            req.networkReqCompleteCallback -= new NetWorkRequestSuccess(ChangePasswordReqComplete);
            NetworkManager.Instance.RemoveNetworkRequest(req);

            if (requestCompletedCallback != null)
            {
                requestCompletedCallback();
            }
        }
        private void ChangeAccountTimezoneFailed(NetworkRequest request, Exception ee)
        {
            if (aFailedWithExceptionCallback != null)
            {
                aFailedWithExceptionCallback(ee);
            }
        }
        private void ChangeAccountTimezoneResult(NetworkRequest request, string result)
        {
            if (aSuccessCallback != null)
            {
                aSuccessCallback();
            }
        }

        public void ForgotPassword(String number)
        {
            // Null or empty input returns without a request, so no callback fires.
            if (String.IsNullOrEmpty(number))
            {
                return;
            }
            TDescriptor object1 = new TDescriptor();
            object1.data = number ?? "";
            object1.type = "PHONENUMBER";
            // The locale is inserted between quotes without JSON escaping. A null Locale yields ""
            // because C# string concatenation treats null as empty.
            json = "[ " + JSONService.toJSON(object1) + ", \"" + AccountManager.Instance.Locale + "\", \"RESET_PASSWORD\", \"WINDOWS_MOBILE_DEVICE_APP\", \"EMAIL\", \"TOKEN\" ]";
            // DeliveryResult is the expected result type, and RequestCredentialResult passes it to
            // SuccessCallbackWithobject.
            NetworkRequest request = new NetworkRequest("auth", "requestCredential", json, typeof(DeliveryResult));
            request.networkReqSuccessWithObjectCallback += new NetWorkRequestSuccessWithObject(RequestCredentialResult);
            request.networkReqFailedCallback += new NetWorkRequestFailed(RequestCredentialFailed);
            request.networkReqCompleteCallback += new NetWorkRequestSuccess(RequestCredentialComplete);
            
            NetworkManager.Instance.AddNetworkRequest(request, true); //Delegating
        }

        /// <summary>
        /// For this operation, completion rather than the result handler drives aSuccessCallback.
        /// </summary>
        private void RequestCredentialComplete(NetworkRequest request)
        {
            if (aSuccessCallback != null)
            {
                aSuccessCallback();
            }
        }
        private void RequestCredentialFailed(NetworkRequest request, Exception ee)
        {
            if (aFailedWithExceptionCallback != null)
            {
                aFailedWithExceptionCallback(ee);
            }
        }
        private void RequestCredentialResult(NetworkRequest request, Object result)
        {
            if (SuccessCallbackWithobject != null)
            {
                SuccessCallbackWithobject(result);
            }
        }

        public void DoLogout()
        {
            
        }

        private void DologoutResult(NetworkRequest request, string result)
        {
            if (aSuccessCallback != null)
            {
                aSuccessCallback();
            }
        }
        private void DologoutFailed(NetworkRequest request, Exception ee)
        {
            if (aFailedWithExceptionCallback != null)
            {
                aFailedWithExceptionCallback(ee);
            }
        }
        private void DologoutReqComplete(NetworkRequest req)
        {
            req.networkReqSuccessWithStringCallback -= new NetWorkRequestSuccessWithString(ChangePasswordResult);
            req.networkReqFailedCallback -= new NetWorkRequestFailed(ChangePasswordFailed);
            req.networkReqCompleteCallback -= new NetWorkRequestSuccess(ChangePasswordReqComplete);
            NetworkManager.Instance.RemoveNetworkRequest(req);
        }

        /// <summary>
        /// Clears every callback slot and drops the singleton reference. The next Instance read
        /// then builds a new manager with no credentials, no account data and a fresh token. Code
        /// still holding the old object keeps its data but loses its callbacks.
        /// </summary>
        public void ClearInstance()
        {
            aSuccessCallback = null;
            SuccessCallbackWithobject = null;
            aFailedWithExceptionCallback = null;
            requestCompletedCallback = null;
            defaultLocationNotifier = null;
            reloginThreeAttempt = null;
            instance = null;
        }
    }
    #endregion
    #region TLocatingTOInfo

    /// <summary>
    /// Holds a DispatcherTimer and a long assetId as public fields, with no behavior of its own.
    /// </summary>
    public class TLocatingTOInfo
    {

        public System.Windows.Threading.DispatcherTimer timer;
        public long assetId;
    }
    #endregion
}
