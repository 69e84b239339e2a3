/*
 * Builds a single request object whose public fields form a data contract, posts it to the server
 * as one url-encoded form field, and turns the reply into a typed event. A caller sets command and
 * the fields that command needs, subscribes to the matching event, then calls SendRequest or
 * SendRequestNew. Either method serializes the object and starts an asynchronous POST, and the
 * response callback picks the response type and event from the value of command when the reply
 * arrives. The two send methods lead to separate callback chains that recognize different sets of
 * commands, with only client_encryption_conversion in both. Success events are raised on the
 * callback thread, while failures reach ErrorHandler through the UI dispatcher. The serialized
 * body waits in _postData between the send and the stream callback, so a second send on the same
 * instance before the first is written replaces both that body and the command used for routing.
 */
using System;
using System.Linq;
using System.Text;
using System.Runtime.Serialization;
using System.Net;
using System.IO;
using System.Windows;
using System.Windows.Controls;
using System.Net.NetworkInformation;
namespace FenmeZa
{
    /// <summary>
    /// Every field is marked DataMember with EmitDefaultValue false, so a data contract serializer
    /// leaves a member out whenever it holds its type's default: null strings and arrays, false, 0
    /// and 0.0 never appear in the body, and a field a command doesn't use can simply stay unset.
    /// </summary>
    [DataContract]
    public class ServerRequest
    {
        /// <summary>
        /// Besides being serialized, command is read again by both response callbacks to choose the
        /// response type and event, so it must still hold the sent value when the reply comes back.
        /// </summary>
        [DataMember(EmitDefaultValue = false)]
        public string command;
        [DataMember(EmitDefaultValue = false)]
        public bool client_encrypted;
        [DataMember(EmitDefaultValue = false)]
        public string verification_code;
        [DataMember(EmitDefaultValue = false)]
        public string security_question_response;
        /// <summary>
        /// A backup_id of 0 is omitted, so 0 cannot be sent as an explicit id.
        /// </summary>
        [DataMember(EmitDefaultValue = false)]
        public int backup_id;
        [DataMember(EmitDefaultValue = false)]
        public string salt;
        [DataMember(EmitDefaultValue = false)]
        public string record_data;

        /// <summary>
        /// Held as a string, so the count is serialized as text rather than as a number; iterations
        /// and perform_sync below are strings in the same way.
        /// </summary>
        [DataMember(EmitDefaultValue = false)]
        public string num_records;
        
        [DataMember(EmitDefaultValue = false)]
        public Udata udata;
        [DataMember(EmitDefaultValue = false)]
        public string iterations;
        [DataMember(EmitDefaultValue = false)]
        public string security_answer_hash;

        [DataMember(EmitDefaultValue = false)]
        public string device_token;
        [DataMember(EmitDefaultValue = false)]
        public string user_agent;
        /// <summary>
        /// A last_used of 0.0 is dropped from the body like any other default.
        /// </summary>
        [DataMember(EmitDefaultValue = false)]
        public double last_used;
        [DataMember(EmitDefaultValue = false)]
        public bool owner;

        [DataMember(EmitDefaultValue = false)]
        public string record_key;
        /// <summary>
        /// A key type of 0 is omitted, so the server sees no record_key_type at all in that case.
        /// </summary>
        [DataMember(EmitDefaultValue = false)]
        public int record_key_type;
        [DataMember(EmitDefaultValue = false)]
        public string auth_verifier;
        [DataMember(EmitDefaultValue = false)]
        public string encryption_params;
        [DataMember(EmitDefaultValue = false)]
        public string public_key;
        [DataMember(EmitDefaultValue = false)]
        public string private_key;
        [DataMember(EmitDefaultValue = false)]
        public string encrypted_private_key;
        [DataMember(EmitDefaultValue = false)]
        public Records[] records;
        [DataMember(EmitDefaultValue = false)]
        public Passwords[] passwords;
        [DataMember(EmitDefaultValue = false)]
        public GetDevices new_device;
        [DataMember(EmitDefaultValue = false)]
        public string country;
        [DataMember(EmitDefaultValue = false)]
        public string language;
        [DataMember(EmitDefaultValue = false)]
        public string locale;
        [DataMember(EmitDefaultValue = false)]
        public string security_question;
        [DataMember(EmitDefaultValue = false)]
        public string security_answer;
        [DataMember(EmitDefaultValue = false)]
        public string variant;
        [DataMember(EmitDefaultValue = false)]
        public string perform_sync;
        [DataMember(EmitDefaultValue = false)]
        public string phone_number;
        [DataMember(EmitDefaultValue = false)]
        public string source;
        [DataMember(EmitDefaultValue = false)]
        public string old_email;
        [DataMember(EmitDefaultValue = false)]
        public string new_email;
        [DataMember(EmitDefaultValue = false)]
        public string email;
        [DataMember(EmitDefaultValue = false)]
        public string suggeststring;
        [DataMember(EmitDefaultValue = false)]
        public string type;
        [DataMember(EmitDefaultValue = false)]
        public string subscription_code;
        [DataMember(EmitDefaultValue = false)]
        public string uid;
        [DataMember(EmitDefaultValue = false)]
        public string password;
        [DataMember(EmitDefaultValue = false)]
        public string username;
        [DataMember(EmitDefaultValue = false)]
        public string auth_response;
        [DataMember(EmitDefaultValue = false)]
        public string password_id;
        [DataMember(EmitDefaultValue = false)]
        public string searchstring;
        [DataMember(EmitDefaultValue = false)]
        public string new_password;
        [DataMember(EmitDefaultValue = false)]
        public string folder;
        [DataMember(EmitDefaultValue = false)]
        public string title;
        [DataMember(EmitDefaultValue = false)]
        public string secret1;
        [DataMember(EmitDefaultValue = false)]
        public string secret2;
        [DataMember(EmitDefaultValue = false)]
        public string link;
        [DataMember(EmitDefaultValue = false)]
        public string notes;
        /// <summary>
        /// editable false is never sent, only true.
        /// </summary>
        [DataMember(EmitDefaultValue = false)]
        public bool editable;
        /// <summary>
        /// A shared value of 0 is omitted from the body.
        /// </summary>
        [DataMember(EmitDefaultValue = false)]
        public int shared;
        [DataMember(EmitDefaultValue = false)]
        public string[] share_with;
        [DataMember(EmitDefaultValue = false)]
        public string from_email;
        [DataMember(EmitDefaultValue = false)]
        public int[] password_ids;
        [DataMember(EmitDefaultValue = false)]
        public string protocol_version;
        [DataMember(EmitDefaultValue = false)]
        public string to_email;
        /// <summary>
        /// An id of 0 is left out, so only nonzero ids are sent.
        /// </summary>
        [DataMember(EmitDefaultValue = false)]
        public int id;
        [DataMember(EmitDefaultValue = false)]
        public string action;
        [DataMember(EmitDefaultValue = false)]
        public CustomFields[] custom;
        [DataMember(EmitDefaultValue = false)]
        public string[] permissions;
        [DataMember(EmitDefaultValue = false)]
        public string sync_name;

        [DataMember(EmitDefaultValue = false)]
        public string session_token;
        [DataMember(EmitDefaultValue = false)]
        public string sync_password;
        [DataMember(EmitDefaultValue = false)]
        public UserSettings settings;
        [DataMember(EmitDefaultValue = false)]
        public PasswordRecord this_password;

        // internet sync variables
        [DataMember(EmitDefaultValue = false)]
        public double last_sync;
        /// <summary>
        /// Like last_sync above, a device_time of 0.0 is dropped, so a first sync with both at zero
        /// carries neither field.
        /// </summary>
        [DataMember(EmitDefaultValue = false)]
        public double device_time;
        [DataMember(EmitDefaultValue = false)]
        public Shares[] shares;
        [DataMember(EmitDefaultValue = false)]
        public string key_owner;
        [DataMember(EmitDefaultValue = false)]
        public string[] include;

        // log event
        [DataMember(EmitDefaultValue = false)]
        public string deviceID;

        /// <summary>
        /// The log_event command's reply comes through GetResponseCallbackNew, so these events
        /// belong with SendRequestNew.
        /// </summary>
        [DataMember(EmitDefaultValue = false)]
        public LogEvents[] events;

        #region File requests and downloads

        [DataMember(EmitDefaultValue = false)]
        public string[] file_ids;

        /// <summary>
        /// Counts of 0 here and in thumbnail_count are omitted from the body.
        /// </summary>
        [DataMember(EmitDefaultValue = false)]
        public int file_count;

        [DataMember(EmitDefaultValue = false)]
        public int thumbnail_count;

        #endregion

        #region delegates


        /// <summary>
        /// Each event below is raised by a response callback when command matches its branch;
        /// success events run on the callback thread, not the UI thread, so subscribers that touch
        /// the UI must dispatch their own work.
        /// </summary>
        public delegate void UploadRequestHandler(ServerResponse.FileUploadResponse fur);
        public event UploadRequestHandler UploadRequest;

        public delegate void NotifyHandler(ServerResponse.NotifyResponse nr);
        public event NotifyHandler Notify;


        public delegate void CheckUserExistsHandler(ServerResponse.CheckUserExists cue);
        public event CheckUserExistsHandler CheckUserExists;

        public delegate void VerifySecurityQuestionHandler(ServerResponse.PassFailResponse pfr);
        public event VerifySecurityQuestionHandler VerifySecurityQuestion;

        /// <summary>
        /// Raised only by GetResponseCallbackNew, so a simple_backup request must go out through
        /// SendRequestNew.
        /// </summary>
        public delegate void SimpleBackupHandler(ServerResponse.PassFailResponse pfr);
        public event SimpleBackupHandler SimpleBackup;

        public delegate void VerificationCodeHandler(ServerResponse.PassFailResponse pfr);
        public event VerificationCodeHandler VerificationCode;

        public delegate void RestoreListHandler(ServerResponse.RestoreListResponse rlr);
        public event RestoreListHandler RestoreList;

        /// <summary>
        /// For the restore command, the mere presence of a FinalRestore subscriber decides that the
        /// reply is read as a FinalRestoreResponse; OldRestore is used only when FinalRestore has
        /// no subscriber.
        /// </summary>
        public delegate void FinalRestoreHandler(ServerResponse.FinalRestoreResponse frr);
        public event FinalRestoreHandler FinalRestore;

        public delegate void OldRestoreHandler(ServerResponse.OldRestoreResponse orr);
        public event OldRestoreHandler OldRestore;

        public delegate void SendTOTPHandler(ServerResponse.PassFailResponse pfr);
        public event SendTOTPHandler SendTOTP;

        /// <summary>
        /// Register, Login, PublicKey, SyncUpload, RestoreList and GetSharePermissions are raised
        /// only from GetResponseCallbackNew, so their commands need SendRequestNew.
        /// </summary>
        public delegate void RegisterHandler(ServerResponse.RegisterResponse rr);
        public event RegisterHandler Register;

        public delegate void MigrateHandler(ServerResponse.MigrateResponse mg);
        public event MigrateHandler MigrateUser;

        public delegate void AuthenticatePingUserHandler(ServerResponse.AuthenticatePingUserResponse apuser);
        public event AuthenticatePingUserHandler AuthenticatePingUser;

        public delegate void ChangeMasterPasswordHandler(ServerResponse.ChangeMasterPasswordResponse cmp);
        public event ChangeMasterPasswordHandler ChangeMP;

        public delegate void ChangeEmailAddessHandler(ServerResponse.ChangeEmailAddressResponse cear);
        public event ChangeEmailAddessHandler ChangeEmail;

        public delegate void SearchHandler(ServerResponse.SearchResponse searchResponse);
        public event SearchHandler Search;

        public delegate void PublicKeyHandler(ServerResponse.PublicKeyResponse publicKeyResponse);
        public event PublicKeyHandler PublicKey;

        public delegate void SuggestHandler(ServerResponse.SuggestResponse suggestResponse);
        public event SuggestHandler Suggest;

        public delegate void GetRecordHandler(ServerResponse.GetRecordResponse grr);
        public event GetRecordHandler GetRecord;

        public delegate void GetSettingsHandler(ServerResponse.UserSettingsResponse usr);
        public event GetSettingsHandler GetSettings;

        public delegate void ChangeLocaleHandler(ServerResponse.PassFailResponse pfr);
        public event ChangeLocaleHandler ChangeLocale;

        public delegate void ChangePasswordHandler(ServerResponse.PassFailResponse pfr);
        public event ChangePasswordHandler ChangePassword;

        public delegate void CreateRecordHandler(ServerResponse.PassFailResponse pfr);
        public event CreateRecordHandler CreateRecord;

        public delegate void SyncUploadHandler(ServerResponse.SyncUploadResponse sur);
        public event SyncUploadHandler SyncUpload;

        public delegate void SaveSettingsHandler(ServerResponse.PassFailResponse pfr);
        public event SaveSettingsHandler SaveSettings;

        public delegate void EditRecordHandler(ServerResponse.PassFailResponse pfr);
        public event EditRecordHandler EditRecord;

        public delegate void ChangeUsernameHandler(ServerResponse.PassFailResponse pfr);
        public event ChangePasswordHandler ChangeUsername;

        public delegate void InternetSyncHandler(ServerResponse.InternetSyncResponse isr);
        public event InternetSyncHandler InternetSync;

        public delegate void ConversionHandler(ServerResponse.ConversionResponse crs);
        public event ConversionHandler Conversion;

        public delegate void GetSharePermissionHandler(ServerResponse.SharePermissionResponse spr);
        public event GetSharePermissionHandler GetSharePermissions;

        public delegate void LoginHandler(ServerResponse.LoginResponse lrs);
        public event LoginHandler Login;

        public delegate void ShareRecordHandler(ServerResponse.ShareRecordResponse srr);
        public event ShareRecordHandler ShareRecord;

        public delegate void AcceptShareRecordHandler(ServerResponse.PassFailResponse pfr);
        public event AcceptShareRecordHandler AcceptShare;
  
       public delegate void CancelShareRecordHandler(ServerResponse.PassFailResponse pfr);
       public event CancelShareRecordHandler CancelShare;
        
      public delegate void EditShareRecordHandler(ServerResponse.PassFailResponse pfr);
       public event EditShareRecordHandler EditShare;

       public delegate void ResendInviteHandler(ServerResponse.PassFailResponse pfr);
       public event ResendInviteHandler ResendInvite;

       public delegate void GetSharedPermissionRecordHandler(ServerResponse.GetSharedPermissionResponse spr);
       public event GetSharedPermissionRecordHandler GetSharePermission;

       public delegate void GetDevicesHandler(ServerResponse.GetDevicesResponse gdr);
       public event GetDevicesHandler GetDevices;

       public delegate void TransferDeviceHandler(ServerResponse.PassFailResponse pfr);
       public event TransferDeviceHandler TransferDevices;

       public delegate void DownloadRequestHandler(ServerResponse.DownloadResponse dlr);
       public event DownloadRequestHandler DownloadFiles;

       /// <summary>
       /// Receives the exception's ToString text, always through the UI dispatcher; with no
       /// subscriber, WebExceptions show a fixed connection message and other exceptions are only
       /// logged.
       /// </summary>
       public delegate void ErrorDeviceHandler(string msg);
       public event ErrorDeviceHandler ErrorHandler;

       public delegate void EventLogHandler(ServerResponse.PassFailResponse pfr);
       public event EventLogHandler EventLog;



       #endregion

        /// <summary>
        /// Both InitializeNew and GetInstance overwrite this with a brand-new object, so it never
        /// carries fields or subscriptions from one caller to the next.
        /// </summary>
        private static ServerRequest kaRequestInstance;

        /// <summary>
        /// Holds the serialized body from the moment a send method runs until the request-stream
        /// callback writes it; it is the only link between those two steps.
        /// </summary>
        private string _postData = string.Empty;
        
        /// <summary>
        /// Replaces the stored instance with an empty one and returns nothing; any object callers
        /// still hold keeps its own fields and subscriptions.
        /// </summary>
        public static void InitializeNew()
        {
             kaRequestInstance = new ServerRequest();
            
        }

        /// <summary>
        /// Despite the name, each call creates and returns a new object with no fields set and no
        /// subscribers, replacing the stored one; two calls never return the same instance.
        /// </summary>
        public static ServerRequest GetInstance()
        {
            kaRequestInstance = new ServerRequest();
            return kaRequestInstance;
        }

        /// <summary>
        /// Detaches every subscriber from six events only: CheckUserExists, Register, MigrateUser,
        /// AuthenticatePingUser, ChangeMP and ChangeEmail. All other events, including
        /// ErrorHandler, keep their subscribers, and setting a field-like event to null is allowed
        /// here because the code is inside the declaring class.
        /// </summary>
        public void ResetSubscriptions()
        {
            CheckUserExists = null;
            Register = null;
            MigrateUser = null;
            AuthenticatePingUser = null;
            ChangeMP = null;
            ChangeEmail = null;
           }

        /// <summary>
        /// Resets only the listed string and object members to null. Value-type fields such as id,
        /// backup_id, last_sync and the bools, and members such as session_token, records,
        /// share_with and settings, keep their values and are serialized again on the next send.
        /// </summary>
        public void Clear()
        {
            command = null;
            country = null;
            language = null;
            variant = null;
            email = null;
            password = null;
            username = null;
            password_id = null;
            searchstring = null;
            new_email = null;
            old_email = null;
            phone_number = null;
            security_question = null;
            security_answer = null;
            uid = null;
            source = null;
            subscription_code = null;
            sync_name = null;
            perform_sync = null;
            new_password = null;
            folder = null;
            custom = null;
            title = null;
            secret1 = null;
            secret2 = null;
            link = null;
            notes = null;
            this_password = null;
            suggeststring = null;
            public_key = null;
            private_key = null;
            encryption_params = null;
            // Both send methods assign _postData again before starting a request, so clearing it
            // here has no effect on a later send.
            _postData = null;
            type = null;
        }

        /// <summary>
        /// Starts one POST and returns at once; the outcome arrives later through
        /// GetRequestStreamCallback, then GetResponseCallbackNew, then one of the events or
        /// ErrorHandler.
        /// </summary>
        public bool SendRequestNew()
        {
            try
            {
                // Check if we have internet access
                if (!NetworkInterface.GetIsNetworkAvailable())
                    return false;

                // The body is captured on the caller's thread now, so field changes after this
                // call don't alter what is sent, though command is read again when the reply
                // arrives.
                string requestString = KeeperUtil.Serialize(this);

                StringBuilder sb = new StringBuilder();
                // The URL is the global server URL as is, with no path or query appended; if that
                // value is not a valid absolute URI, the Uri constructor throws, the general catch
                // below logs it and the method returns false.
                sb.Append(KeeperGlobal.ServerUrl);

                Uri uri = new Uri(sb.ToString());

                // Only the target URL in sb is logged here, not the serialized body.
                KeeperGlobal.KeeperLog("ServerRequest + SendRequest + requestString : " + sb);
                HttpWebRequest req = (HttpWebRequest)WebRequest.CreateHttp(uri);
                // The form content type matches the body written in the stream callback, which is
                // one field named data.
                req.ContentType = "application/x-www-form-urlencoded";
                req.UserAgent = "Keeper WP 8.1.3";
                req.Method = "POST";

                // Stored for GetRequestStreamCallback, which runs later and reads it from this
                // field.
                _postData = requestString;

                // send the request
                req.BeginGetRequestStream(new AsyncCallback(GetRequestStreamCallback), req);
                // True means only that the request was started; a failed connection or a bad reply
                // after this point is reported through ErrorHandler, never through this return
                // value.
                return true;
            }
            catch (WebException we)
            {
                // Errors raised while setting up the request are only logged and reported as
                // false; ErrorHandler is not called on this path.
                KeeperGlobal.KeeperLog("ServerRequest + SendRequest WebException e " + we.Message);
                return false;
            }
            catch (Exception e)
            {
                KeeperGlobal.KeeperLog("ServerRequest + SendRequest Exception e " + e.Message);
                return false;
            }
        }

        /// <summary>
        /// Runs on a thread-pool thread. A WebException from EndGetRequestStream is passed to
        /// ErrorHandler, as on the PostRequestStreamCallback path.
        /// </summary>
        private void GetRequestStreamCallback(IAsyncResult asynchronousResult)
        {
            try
            {
                // AsyncState is the HttpWebRequest passed as state to BeginGetRequestStream.
                HttpWebRequest webRequest = (HttpWebRequest)asynchronousResult.AsyncState;
                Stream postStream = webRequest.EndGetRequestStream(asynchronousResult);
                // URL-encoding the serialized text keeps characters such as '&' or '=' inside it
                // from splitting or ending the form field, so the server gets the whole object as
                // the value of data.
                string postData = "data=" + System.Net.HttpUtility.UrlEncode(_postData);
                byte[] byteArray = Encoding.UTF8.GetBytes(postData);
                // The bytes written are the UTF-8 form of the encoded text, which is what the
                // content type above describes.
                postStream.Write(byteArray, 0, byteArray.Length);
                postStream.Flush();
                // Closing the stream finishes the request body; the response is only requested
                // after that.
                postStream.Close();

                // send the request
                webRequest.BeginGetResponse(new AsyncCallback(GetResponseCallbackNew), webRequest);
            }
            catch (WebException we)
            {
                // Check if the exception is because of lack of connection
                Deployment.Current.Dispatcher.BeginInvoke(() =>
                {
                    // Runs on the UI thread through the dispatcher, so a subscriber can show UI
                    // directly; it gets the full exception text.
                    if (ErrorHandler != null)
                    {
                        this.ErrorHandler(we.ToString());
                    }
                    else
                    {
                        // The fixed connection message is the fallback only when no ErrorHandler
                        // is subscribed.
                        MessageBox.Show("A Wi-Fi or Data connection is required.");
                    }
                });
            }
        }

        /// <summary>
        /// Callback for SendRequestNew. A WebException, a deserialize error or a handler exception
        /// is passed to ErrorHandler.
        /// </summary>
        private void GetResponseCallbackNew(IAsyncResult asynchronousResult)
        {
            try
            {
                HttpWebRequest webRequest = (HttpWebRequest)asynchronousResult.AsyncState;
                // For HttpWebRequest, EndGetResponse throws WebException both for connection
                // failures and for non-success HTTP statuses, so either case lands in the
                // WebException catch below.
                HttpWebResponse _webResp = (HttpWebResponse)webRequest.EndGetResponse(asynchronousResult);
                Encoding encode = Encoding.GetEncoding("UTF-8");
                StreamReader reader = new StreamReader(_webResp.GetResponseStream(), encode);

                // The whole reply is read into memory as UTF-8 text before any branch looks at it.
                String data = reader.ReadToEnd();
                // Every "}\n" anywhere in the text becomes "}", so a body such as
                // {"result":"success"} followed by a newline is passed on without the trailing
                // newline; the Contains check only skips the Replace when there is nothing to
                // change.
                if (data.Contains("}\n"))
                    data = data.Replace("}\n", "}");
                reader.Close();
                _webResp.Close();

                // Only the commands tested in this chain produce an event; a reply to any other
                // command sent through SendRequestNew is read and then dropped without notice.
                if (command == "client_encryption_conversion")
                {
                    // client_encryption_conversion is handled in this chain and in
                    // GetResponseCallback alike, so it works through either send method.
                    ServerResponse.ConversionResponse cResponse = KeeperUtil.Deserialize<ServerResponse.ConversionResponse>(data);

                    if (Conversion != null)
                        this.Conversion(cResponse);
                }
                else if (command == "register")
                {
                    ServerResponse.RegisterResponse rResponse = KeeperUtil.Deserialize<ServerResponse.RegisterResponse>(data);

                    if (Register != null)
                        this.Register(rResponse);
                }
                else if (command == "restore")
                {
                    // The response type depends on subscribers, not on the reply: with
                    // FinalRestore subscribed the body is read as a FinalRestoreResponse, and
                    // OldRestore never fires even if it also has subscribers.
                    if (FinalRestore != null)
                    {
                        ServerResponse.FinalRestoreResponse frResponse = KeeperUtil.Deserialize<ServerResponse.FinalRestoreResponse>(data);

                        if (FinalRestore != null)
                            this.FinalRestore(frResponse);
                    }
                    else
                    {
                        // Reached only when FinalRestore has no subscriber; if OldRestore has none
                        // either, the reply is parsed and discarded.
                        ServerResponse.OldRestoreResponse orResponse = KeeperUtil.Deserialize<ServerResponse.OldRestoreResponse>(data);

                        if (OldRestore != null)
                            this.OldRestore(orResponse);
                    }
                }
                else if (command == "login")
                {
                    ServerResponse.LoginResponse loginResponse = KeeperUtil.Deserialize<ServerResponse.LoginResponse>(data);

                    if (Login != null)
                        this.Login(loginResponse);
                }
                else if (command == "public_key")
                {
                    ServerResponse.PublicKeyResponse publicKeyResponse = KeeperUtil.Deserialize<ServerResponse.PublicKeyResponse>(data);

                    if (PublicKey != null)
                        this.PublicKey(publicKeyResponse);
                }
                else if (command == "internet_sync_upload")
                {
                    ServerResponse.SyncUploadResponse sur = KeeperUtil.Deserialize<ServerResponse.SyncUploadResponse>(data);

                    if (SyncUpload != null)
                        this.SyncUpload(sur);
                }
                else if (command == "simple_backup")
                {
                    ServerResponse.PassFailResponse pfResponse = KeeperUtil.Deserialize<ServerResponse.PassFailResponse>(data);

                    if (SimpleBackup != null)
                        this.SimpleBackup(pfResponse);
                }
                else if (command == "restore_list")
                {
                    ServerResponse.RestoreListResponse rlResponse = KeeperUtil.Deserialize<ServerResponse.RestoreListResponse>(data);

                    if (RestoreList != null)
                        this.RestoreList(rlResponse);
                }
                else if (command == "shared_record_conversion_info")
                {
                    ServerResponse.SharePermissionResponse spr = KeeperUtil.Deserialize<ServerResponse.SharePermissionResponse>(data);

                    if (GetSharePermissions != null)
                        this.GetSharePermissions(spr);
                }
                else if (command == "log_event")
                {
                    // log_event replies share the PassFailResponse type but are raised on
                    // EventLog.
                    ServerResponse.PassFailResponse pfr = KeeperUtil.Deserialize<ServerResponse.PassFailResponse>(data);

                    if (EventLog != null)
                        this.EventLog(pfr);
                }
            }
            catch (WebException we)
            {
                // Check if the exception is because of lack of connection
                Deployment.Current.Dispatcher.BeginInvoke(() =>
                {
                    if (ErrorHandler != null)
                    {
                        this.ErrorHandler(we.ToString());
                    }
                    else
                    {
                        MessageBox.Show("A Wi-Fi or Data connection is required.");
                    }
                }
                                                 );
            }
            catch (Exception e)
            {
                // Catches deserialization failures and any exception thrown by an event subscriber
                // above, since subscribers run inside this try; the error is logged and passed to
                // ErrorHandler if present, and unlike the WebException path no message box is
                // shown otherwise.
                KeeperGlobal.KeeperLog("ServerRequest + GetResponseCallbackNew Exception e " + e.Message);
                Deployment.Current.Dispatcher.BeginInvoke(() =>
                {
                    if (ErrorHandler != null)
                        this.ErrorHandler(e.ToString());
                });
            }
        }

        /// <summary>
        /// Same request setup as SendRequestNew, but the reply is routed through
        /// PostRequestStreamCallback and GetResponseCallback, which recognize a different set of
        /// commands; this version logs the command rather than the URL.
        /// </summary>
        public bool SendRequest()
        {
            try
            {
                // Check if we have internet access
                if (!NetworkInterface.GetIsNetworkAvailable())
                    return false;

                string requestString = KeeperUtil.Serialize(this);

                StringBuilder sb = new StringBuilder();
                sb.Append(KeeperGlobal.ServerUrl);

                Uri uri = new Uri(sb.ToString());

                // Logs the command name, which is what GetResponseCallback will later use to route
                // the reply.
                KeeperGlobal.KeeperLog("ServerRequest + SendRequest + command : " + command);
                HttpWebRequest req = (HttpWebRequest)WebRequest.CreateHttp(uri);
                req.ContentType = "application/x-www-form-urlencoded";
                req.UserAgent = "Keeper WP 8.1.3";
                req.Method = "POST";

                // Stored for PostRequestStreamCallback, which writes it as the form field data.
                _postData = requestString;

              // send the request
                req.BeginGetRequestStream(new AsyncCallback(PostRequestStreamCallback), req);
                // As with SendRequestNew, true only means the POST was started.
                return true;
            }
            catch (WebException we)
            {
                KeeperGlobal.KeeperLog("ServerRequest + SendRequest WebException e " + we.Message);
                return false;
            } 
            catch (Exception e)
            {
                KeeperGlobal.KeeperLog("ServerRequest + SendRequest Exception e " + e.Message);
                return false;
            }
        }

        /// <summary>
        /// Writes the body exactly as GetRequestStreamCallback does, then hands the reply to
        /// GetResponseCallback instead of GetResponseCallbackNew.
        /// </summary>
        private void PostRequestStreamCallback(IAsyncResult asynchronousResult)
        {
            try
            {
                HttpWebRequest webRequest = (HttpWebRequest)asynchronousResult.AsyncState;
                Stream postStream = webRequest.EndGetRequestStream(asynchronousResult);
                string postData = "data=" + System.Net.HttpUtility.UrlEncode(_postData);
                byte[] byteArray = Encoding.UTF8.GetBytes(postData);
                postStream.Write(byteArray, 0, byteArray.Length);
                postStream.Flush();
                postStream.Close();

                // send the request
                webRequest.BeginGetResponse(new AsyncCallback(GetResponseCallback), webRequest);
            }
            catch (WebException we)
            {
                // Check if the exception is because of lack of connection
                Deployment.Current.Dispatcher.BeginInvoke(() =>
                {
                    if (ErrorHandler != null)
                    {
                        this.ErrorHandler(we.ToString());
                    }
                    else
                    {
                        MessageBox.Show("A Wi-Fi or Data connection is required.");
                    }
                }
                                                );
            }
        }

        /// <summary>
        /// Reads the reply, strips "}\n" pairs, then routes on command; most commands get their own
        /// response type, and the rest share a PassFailResponse in the final else branch.
        /// </summary>
        protected void GetResponseCallback(IAsyncResult result)
        {
            try
            {
                HttpWebRequest webRequest = (HttpWebRequest)result.AsyncState;
                HttpWebResponse _webResp = (HttpWebResponse)webRequest.EndGetResponse(result);

                Encoding encode = Encoding.GetEncoding("UTF-8");
                StreamReader reader = new StreamReader(_webResp.GetResponseStream(), encode);

                String data = reader.ReadToEnd();

                // Same cleanup as in GetResponseCallbackNew: a body ending in "}\n" ends in "}"
                // after this.
                if (data.Contains("}\n"))
                    data = data.Replace("}\n", "}");
                // This path closes the reader only, not the HttpWebResponse.
                reader.Close();
   
               // Marks that the reply arrived before routing, so a missing event can be told apart
               // from a missing reply.
               KeeperGlobal.KeeperLog("ServerRequest : the response from server is received for : " + command);     
               
                // This test stands apart from the else-if chain below, so a request_upload reply
                // also goes through that chain, reaches its final else and is parsed a second time
                // as a PassFailResponse without matching any inner command.
                if (command == "request_upload")
                {
                    ServerResponse.FileUploadResponse fur = KeeperUtil.Deserialize<ServerResponse.FileUploadResponse>(data);
                    
                    if (UploadRequest != null)
                        this.UploadRequest(fur);
                }
            
                // From here on, the first matching command wins; each branch parses the body into
                // its own response type before checking for subscribers.
                if (command == "notify")
                {
                    ServerResponse.NotifyResponse nr = KeeperUtil.Deserialize<ServerResponse.NotifyResponse>(data);

                    if (Notify != null)
                        this.Notify(nr);
                }
                else if (command == "check_user_exists")
                {
                        // The body is parsed even when no one subscribes to CheckUserExists; a
                        // parse error still reaches the general catch and ErrorHandler.
                        ServerResponse.CheckUserExists cueResponse = KeeperUtil.Deserialize<ServerResponse.CheckUserExists>(data);

                   
                        if (CheckUserExists != null)
                               this.CheckUserExists(cueResponse);
                }
                else if (command == "migrate")
                {
                    ServerResponse.MigrateResponse mg = KeeperUtil.Deserialize<ServerResponse.MigrateResponse>(data);

                    if (MigrateUser != null)
                        this.MigrateUser(mg);
                }
                else if (command == "authenticated_ping_user")
                {
                    ServerResponse.AuthenticatePingUserResponse apr = KeeperUtil.Deserialize<ServerResponse.AuthenticatePingUserResponse>(data);

                    if (AuthenticatePingUser != null)
                        this.AuthenticatePingUser(apr);
                }
                else if (command == "change_master_password")
                {
                    ServerResponse.ChangeMasterPasswordResponse cmp = KeeperUtil.Deserialize<ServerResponse.ChangeMasterPasswordResponse>(data);

                    if (ChangeMP != null)
                        this.ChangeMP(cmp);
                }
                else if (command == "change_email")
                {
                    ServerResponse.ChangeEmailAddressResponse cear = KeeperUtil.Deserialize<ServerResponse.ChangeEmailAddressResponse>(data);

                    if (ChangeEmail != null)
                        this.ChangeEmail(cear);
                }
                else if (command == "search")
                {
                    ServerResponse.SearchResponse sr = KeeperUtil.Deserialize<ServerResponse.SearchResponse>(data);


                    if (Search != null)
                        this.Search(sr);
                }
                else if (command == "suggest")
                {
                    ServerResponse.SuggestResponse idsr = KeeperUtil.Deserialize<ServerResponse.SuggestResponse>(data);

                    if (Suggest != null)
                        this.Suggest(idsr);
                }
                else if (command == "get_shared_record_permissions")
                {
                    ServerResponse.GetSharedPermissionResponse spr = KeeperUtil.Deserialize<ServerResponse.GetSharedPermissionResponse>(data);

                    if (GetSharePermission != null)
                        this.GetSharePermission(spr);
                }
                else if (command == "get_devices")
                {
                    ServerResponse.GetDevicesResponse gdr = KeeperUtil.Deserialize<ServerResponse.GetDevicesResponse>(data);

                    if (GetDevices != null)
                        this.GetDevices(gdr);
                }
                else if (command == "share")
                {
                    ServerResponse.ShareRecordResponse nsdr = KeeperUtil.Deserialize<ServerResponse.ShareRecordResponse>(data);

                    if (ShareRecord != null)
                        this.ShareRecord(nsdr);
                }
                else if (command == "get")
                {
                    // The plain "get" command fetches a record and is answered with a
                    // GetRecordResponse.
                    ServerResponse.GetRecordResponse grr = KeeperUtil.Deserialize<ServerResponse.GetRecordResponse>(data);

                    if (GetRecord != null)
                        this.GetRecord(grr);
                }
                else if (command == "get_settings")
                {
                    ServerResponse.UserSettingsResponse usr = KeeperUtil.Deserialize<ServerResponse.UserSettingsResponse>(data);

                    if (GetSettings != null)
                        this.GetSettings(usr);
                }
                else if (command == "internet_sync_download")
                {
                    ServerResponse.InternetSyncResponse isr = KeeperUtil.Deserialize<ServerResponse.InternetSyncResponse>(data);

                    if (InternetSync != null)
                        this.InternetSync(isr);
                }
                else if (command == "client_encryption_conversion")
                {
                    ServerResponse.ConversionResponse cResponse = KeeperUtil.Deserialize<ServerResponse.ConversionResponse>(data);

                    if (Conversion != null)
                        this.Conversion(cResponse);
                }
                else if (command == "request_download")
                {
                    // request_download replies go to DownloadFiles; request_upload was already
                    // handled above the chain.
                    ServerResponse.DownloadResponse dlr = KeeperUtil.Deserialize<ServerResponse.DownloadResponse>(data);

                    if (DownloadFiles != null)
                        this.DownloadFiles(dlr);
                }
                else
                {
                    // Every command not matched above is parsed here as a PassFailResponse before
                    // the inner tests run, so a command with no inner branch, for example login
                    // sent through SendRequest, is parsed and then dropped with no event.
                    ServerResponse.PassFailResponse pfResponse = KeeperUtil.Deserialize<ServerResponse.PassFailResponse>(data);

                    // Each inner branch raises a different event with the same parsed object, so
                    // these commands differ only in which subscriber sees the pass or fail result.
                    if (command == "change_locale")
                    {
                        if (ChangeLocale != null)
                            this.ChangeLocale(pfResponse);
                    }
                    else if (command == "reset_pw")
                    {
                        if (ChangePassword != null)
                            this.ChangePassword(pfResponse);
                    }
                    else if (command == "verify_security_q_and_a")
                    {
                        if (VerifySecurityQuestion != null)
                            this.VerifySecurityQuestion(pfResponse);
                    }
                    else if (command == "send_totp")
                    {
                        if (SendTOTP != null)
                            this.SendTOTP(pfResponse);
                    }
                    else if (command == "send_verification_code")
                    {
                        if (VerificationCode != null)
                            this.VerificationCode(pfResponse);
                    }
                    else if (command == "new")
                    {
                        if (CreateRecord != null)
                            this.CreateRecord(pfResponse);
                    }
                    else if (command == "settings")
                    {
                        if (SaveSettings != null)
                            this.SaveSettings(pfResponse);
                    }
                    else if (command == "edit")
                    {
                        if (EditRecord != null)
                            this.EditRecord(pfResponse);
                    }
                    else if (command == "change_user")
                    {
                        if (ChangeUsername != null)
                            this.ChangeUsername(pfResponse);
                    }
                    else if (command == "accept_share")
                    {
                        if (AcceptShare != null)
                            this.AcceptShare(pfResponse);
                    }
                    else if (command == "cancel_share")
                    {
                        if (CancelShare != null)
                            this.CancelShare(pfResponse);
                    }
                    else if (command == "edit_shared_record_permissions")
                    {
                        if (EditShare != null)
                            this.EditShare(pfResponse);
                    }
                    else if (command == "transfer_device")
                    {
                        if (TransferDevices != null)
                            this.TransferDevices(pfResponse);
                    }
                    else if (command == "resend_share_invite")
                    {
                        if (ResendInvite != null)
                            this.ResendInvite(pfResponse);
                    }
                }
            }
            catch (WebException we)
            {
                // Check if the exception is because of lack of connection
                Deployment.Current.Dispatcher.BeginInvoke(() =>
                {
                    // WebExceptions from EndGetResponse, including HTTP error statuses, reach
                    // ErrorHandler on the UI thread, or the connection message when it has no
                    // subscriber.
                    if (ErrorHandler != null)
                    {
                        this.ErrorHandler(we.ToString());
                    }
                    else
                    {
                        MessageBox.Show("A Wi-Fi or Data connection is required.");
                    }
                }
                                                );      
            }
            catch (Exception e)
            {
                // Parse errors and exceptions thrown by subscribers end up here; they are logged
                // and forwarded to ErrorHandler only when one is subscribed.
                KeeperGlobal.KeeperLog("ServerRequest + GetResponseCallback Exception e " + e.Message);
                Deployment.Current.Dispatcher.BeginInvoke(() =>
                {
                    if (ErrorHandler != null)
                        this.ErrorHandler(e.ToString());
                });
            }
        }

        /// <summary>
        /// Puts a backslash before every double quote and changes nothing else, so He said "hi"
        /// becomes He said \"hi\"; existing backslashes are not doubled, and a null argument throws
        /// because Replace is called on it.
        /// </summary>
        public string EncodeForServer(string s)
        {
            String  msg = s.Replace("\"", "\\\"");
            
            return msg ;
        }
    }
}
