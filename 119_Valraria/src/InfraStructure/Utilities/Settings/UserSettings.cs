/*
 * Keeps the signed-in user's account data in one lazily created instance: name, email, password,
 * OAuth token and secret, user id, login and plus flags, upload preference, profile and
 * watch-later count. Creating the instance loads persisted values once, and SaveSettings writes
 * them back, encrypting every string except the user name, which LoadAndDecrypt reverses per key.
 * String setters ignore null or empty input, while the flag, profile and count setters raise
 * PropertyChanged so bound views update. Logout clears the token fields and their stored keys,
 * resets the flags, navigates back, broadcasts "user_changed" and clears the token held by
 * IApplicationSettings.
 */
using System;
using System.ComponentModel;
using System.Linq;
using System.IO.IsolatedStorage;
using GalaSoft.MvvmLight.Messaging;
using System.Net.NetworkInformation;
using Microsoft.Phone.Net.NetworkInformation;
using Valraria.Model.DataContracts.People;
using Microsoft.Practices.ServiceLocation;
using Valraria.Client.Contracts;
using velneNex.Umbrella;

namespace Valraria.InfraStructure.Utilities.Settings
{
    public sealed class UserSettings : INotifyPropertyChanged
    {
        #region Constructors

        /// <summary>
        /// Initializes a new instance of the UserSettings class.
        /// </summary>
        UserSettings()
        {
            // The constructor is private, so Instance is the only creator, and loading here means
            // the first caller already sees restored values.
            this.LoadSettings();
        }

        #endregion

        #region Public Properties

        [System.Diagnostics.CodeAnalysis.SuppressMessageAttribute("velnenex.Usage", "NV0018:DoNotUseSynchronizationPrimitives", MessageId = "System.Threading.Monitor.Enter(System.Object,System.Boolean@)", Justification = "legacy code")]
        public static UserSettings Instance
        {
            get
            {
                // Double-checked locking: the outer test skips the lock once the instance exists,
                // and the inner test stops a thread that waited on syncRoot from constructing a
                // second one.
                if (instance == null)
                {
                    lock (syncRoot)
                    {
                        if (instance == null)
                        {
                            instance = new UserSettings();
                        }
                    }
                }
                return instance;
            }
        }

        public string UserName
        {
            get { return userName; }
            // Null or empty assignments are ignored, so these string properties cannot be cleared
            // through their setters; the same rule holds for the five that follow.
            set { if (!string.IsNullOrEmpty(value)) userName = value; }
        }

        public string Email
        {
            get { return email; }
            set { if (!string.IsNullOrEmpty(value)) email = value; }
        }

        public string UserPassword
        {
            get { return userPw; }
            set { if (!string.IsNullOrEmpty(value)) userPw = value; }
        }

        public string OauthToken
        {
            get { return this.oauthToken; }
            set { if (!string.IsNullOrEmpty(value)) this.oauthToken = value; }
        }
        public string TokenSecret
        {
            get { return this.tokenSecret; }
            set { if (!string.IsNullOrEmpty(value)) this.tokenSecret = value; }
        }

        public string UserId
        {
            get { return userId; }
            set { if (!string.IsNullOrEmpty(value)) userId = value; }
        }

        public bool IsLoggedIn
        {
            get { return isLoggedIn; }
            set
            {
                // Raises PropertyChanged on every assignment, even when the value is unchanged;
                // IsPlus, UserProfile and NumberOfWatchLater behave the same way.
                isLoggedIn = value;
                if (this.PropertyChanged != null)
                    this.PropertyChanged(this, new PropertyChangedEventArgs(isLoggedInPropertyName));
            }
        }

        public bool IsPlus
        {
            get { return isPlus; }
            set
            {
                isPlus = value;
                if (this.PropertyChanged != null)
                    this.PropertyChanged(this, new PropertyChangedEventArgs(isPlusPropertyName));
            }
        }

        public PersonDetails UserProfile
        {
            get { return _userProfile; }
            set
            {
                _userProfile = value;
                if (this.PropertyChanged != null)
                    this.PropertyChanged(this, new PropertyChangedEventArgs(userProfilePropertyName));
            }
        }

        public bool OnlyWiFiUpload
        {
            get { return wifiUpload; }
            set
            {
                // Unlike the other notifying setters, this one raises PropertyChanged only on an
                // actual change, and the new value is not persisted until SaveSettings runs.
                if (value != wifiUpload)
                {
                    wifiUpload = value;
                    if (this.PropertyChanged != null)
                        this.PropertyChanged(this, new PropertyChangedEventArgs(onlyWiFiUploadPropertyName));
                }
            }
        }

        public int NumberOfWatchLater
        {
            get { return _numberOfWatchLater; }
            set 
            { 
                _numberOfWatchLater = value;
                if (this.PropertyChanged != null)
                    this.PropertyChanged(this, new PropertyChangedEventArgs(numberOfWatchLaterPropertyName));
            }
        }

        #endregion


        public void LoadSettings()
        {
            // The isLoaded guard makes repeated calls no-ops, so values written to storage after
            // the first load are not re-read. UserProfile and NumberOfWatchLater are not restored
            // here and keep their defaults of null and 0.
            if (!isLoaded)
            {
                // Each key matches the one SaveSettings writes; LoadAndDecrypt returns an empty
                // string when the stored value is null or, for the user name, empty.
                this.userName = LoadAndDecrypt("userName");
                this.email = LoadAndDecrypt("email");
                this.userPw = LoadAndDecrypt("password");
                this.oauthToken = LoadAndDecrypt("token");
                this.tokenSecret = LoadAndDecrypt("token_secret");
                this.userId = LoadAndDecrypt("userId");
                this.wifiUpload = GetWifiUpload();
                this.isLoggedIn = DataStorage.PersistentDataStorage.Select<bool>("is_logged_in");
                this.isPlus = DataStorage.PersistentDataStorage.Select<bool>("is_plus");
                this.isLoaded = true;
            }
        }

        public bool GetWifiUpload()
        {
            var appStorage = IsolatedStorageSettings.ApplicationSettings;
            // Returns true when the "wifi_upload" key is absent, matching the field's default.
            return appStorage.Contains("wifi_upload") ? (bool)appStorage["wifi_upload"] : true;
        }

        public void SetWifiUpload(bool wifiUploadState)
        {
            // Writes only to storage; the wifiUpload field and OnlyWiFiUpload keep their current
            // value.
            DataStorage.PersistentDataStorage.Insert("wifi_upload", wifiUploadState);
        }

        public void SaveSettings()
        {
            // The user name is stored as plain text, while the five fields below are encrypted to
            // byte arrays, which is why LoadAndDecrypt reads them as byte[]. An empty field is
            // skipped, so its previously stored entry stays in place.
            if (!string.IsNullOrEmpty(this.userName))
                DataStorage.PersistentDataStorage.Insert("userName", this.userName);
            if (!string.IsNullOrEmpty(this.email))
            {
                var data = DataEncryption.EncryptData(this.email);
                DataStorage.PersistentDataStorage.Insert("email", data);
            }
            if (!string.IsNullOrEmpty(this.userPw))
            {
                var data = DataEncryption.EncryptData(this.userPw);
                DataStorage.PersistentDataStorage.Insert("password", data);
            }
            if (!string.IsNullOrEmpty(this.oauthToken))
            {
                var data = DataEncryption.EncryptData(this.oauthToken);
                DataStorage.PersistentDataStorage.Insert("token", data);
            }
            if (!string.IsNullOrEmpty(this.tokenSecret))
            {
                var data = DataEncryption.EncryptData(this.tokenSecret);
                DataStorage.PersistentDataStorage.Insert("token_secret", data);
            }
            if (!string.IsNullOrEmpty(this.userId))
            {
                var data = DataEncryption.EncryptData(this.userId);
                DataStorage.PersistentDataStorage.Insert("userId", data);
            }
            // The three flags are written on every save regardless of their value.
            DataStorage.PersistentDataStorage.Insert("wifi_upload", wifiUpload);
            DataStorage.PersistentDataStorage.Insert("is_logged_in", isLoggedIn);
            DataStorage.PersistentDataStorage.Insert("is_plus", isPlus);
        }

        [System.Diagnostics.CodeAnalysis.SuppressMessage("velnenex.Usage", "NV0006:DisposeRxSubscriptions", Justification = "Fire and forget here")]
        [System.Diagnostics.CodeAnalysis.SuppressMessage("velnenex.Usage", "NV0012:DoNotUseServiceLocatorCurrent", Justification = "Ok for WP8")]
        public void Logout()
        {
            // Fields are assigned directly because the public setters reject empty strings.
            // Their stored values are removed here as well.
            this.oauthToken = string.Empty;
            this.tokenSecret = string.Empty;
            this.userId = string.Empty;
            DataStorage.PersistentDataStorage.Remove("token");
            DataStorage.PersistentDataStorage.Remove("token_secret");
            DataStorage.PersistentDataStorage.Remove("userId");
            // Going through the properties rather than the fields raises PropertyChanged for both
            // flags. User name, email and password are left untouched in memory and in storage.
            IsLoggedIn = false;
            IsPlus = false;
            ViewHandler.GoBack();
            // Listeners registered on the "user_changed" token receive an empty string as the
            // payload.
            Messenger.Default.Send<string>(string.Empty, "user_changed");

            var appSettings = ServiceLocator.Current.GetInstance<IApplicationSettings>();
            // The secret is cleared in a step chained onto the token call; the empty Subscribe
            // callbacks start the chain and discard both its results and any error.
            appSettings
                .SetAuthentificationToken(null)
                .SelectValue(_ => appSettings.SetAuthentificationTokenSecret(null))
                .Subscribe(_ => { }, err => { });
        }

        #region Private Methods

        private static string LoadAndDecrypt(string value)
        {
            // Only the user name is read as a plain string; a null or empty value becomes an empty
            // string.
            if(value == "userName")
            {
                string q = DataStorage.PersistentDataStorage.Select<string>(value);
                if (string.IsNullOrEmpty(q))
                    return string.Empty;
                else
                    return q;
            }                
            else if (value == "password" || value == "token" || value == "token_secret" || value == "email" || value == "userId")
            {
                // These five keys hold encrypted byte arrays written by SaveSettings; a missing
                // array yields an empty string without attempting decryption.
                var data = DataStorage.PersistentDataStorage.Select<byte[]>(value);
                if (data == null)
                    return string.Empty;
                else
                    return DataEncryption.DecryptData(data);
            }
            else
            {
                // Any other key yields an empty string.
                return string.Empty;
            }
        }

        #endregion

        #region Data

        /// <summary>
        /// Passed in PropertyChangedEventArgs, so each must equal its property's name for bindings
        /// to refresh.
        /// </summary>
        private const string isLoggedInPropertyName = "IsLoggedIn";
        private const string isPlusPropertyName = "IsPlus";
        private const string onlyWiFiUploadPropertyName = "OnlyWiFiUpload";
        private const string userProfilePropertyName = "UserProfile";
        private const string numberOfWatchLaterPropertyName = "NumberOfWatchLater";

        private PersonDetails _userProfile = null;
        private int _numberOfWatchLater = 0;

        /// <summary>
        /// Volatile so the unlocked first check in Instance reads the latest published reference.
        /// </summary>
        static volatile UserSettings instance;
        static readonly object syncRoot = new Object();

        string userName;
        string email;
        string userPw;
        string oauthToken;
        string tokenSecret;
        string userId;
        bool isLoaded = false;
        bool isLoggedIn = false;

        /// <summary>
        /// Defaults to true, the same fallback GetWifiUpload uses when no value is stored.
        /// </summary>
        bool wifiUpload = true;
        bool isPlus = false;
        #endregion

        #region INotifyPropertyChanged Members

        public event PropertyChangedEventHandler PropertyChanged;

        #endregion
    }
}
