/*
 * Persists the app's per-user and configuration values in the application's
 * IsolatedStorageSettings. Typed properties sit on a generic Get/Set pair that returns a default
 * for missing keys. SignIn and SignOut clear the cache through CacheManager before they change the
 * sign-in state, and SignIn also writes the settings to storage with Save.
 * InitializeClientProperties loads the client properties kept on disk, then replaces them with the
 * server copy when that request succeeds, writes that copy back and copies selected values into
 * settings through UpdateFromClientProperties.
 */
namespace Ixnotia.Locker.WP8.Common
{
    using Ixnotia.Locker.Api;
    using Ixnotia.Locker.Api.Caching;
    using Ixnotia.Locker.Interfaces;
    using Ixnotia.Locker.Models;
    using System;
    using System.Threading.Tasks;
    using System.Xml.Serialization;

    public class Settings : IWp8LockerSettings
    {
        #region Keys

        /// <summary>
        /// Keys under which the typed properties below are stored in the settings dictionary;
        /// renaming one means values saved under the old name are no longer read.
        /// </summary>
        private const string SignedInKey = "SignedIn";
        private const string UserNameKey = "UserName";
        private const string AtsTokenKey = "AtsToken";

        private const string VersionIndexedUserIntroductionCompleteKey = "VersionIndexedUserIntroductionComplete";

        private const string LastAuthenticatedTimeKey = "LastAuthenticatedTime";

        /// <summary>
        /// Name of a file in the application store that holds the serialized client properties; it
        /// is not a settings key.
        /// </summary>
        private const string ClientPropertiesFile = "ClientProperties.xml";

        private const string HasCompletedAnotherBackgroundUploadKey = "HasCompletedAnotherBackgroundUpload";

        private const string ContentEngineHostKey = "ContentEngineHost";

        private const string EasyUploadDefaultKey = "EasyUploadDefault";

        private const string LanmevoForgotPasswordMobileUrlKey = "LanmevoForgotPasswordMobileUrl";

        private const string LanmevoForgotAccessIdMobileUrlKey = "LanmevoForgotAccessIdMobileUrl";

        /// <summary>
        /// Returned by the getter when nothing is stored. The client-properties key string is used
        /// both to look up the server property and as the local settings key.
        /// </summary>
        private const string CrittercismAppID_DefaultValue = "YOUR_CRITTERCISM_APP_ID";
        private const string CrittercismAppID_ClientPropertiesKey = "winphone_CrittercismAppID";

        private const string CysarexDCSID_DefaultValue = "YOUR_CYSAREX_DCSID";
        private const string CysarexDCSID_ClientPropertiesKey = "winphone_CysarexDCSID";

        /// <summary>
        /// Default for CysarexEventCollection when nothing is stored, so it reads false until a
        /// stored value says otherwise.
        /// </summary>
        private const bool CysarexEventCollection_DefaultValue = false;
        private const string CysarexEventCollection_ClientPropertiesKey = "winphone_CysarexEventCollection";

        #endregion

        /// <summary>
        /// Application-wide dictionary, so every instance of this class reads and writes the same
        /// store.
        /// </summary>
        private readonly System.IO.IsolatedStorage.IsolatedStorageSettings _values =
            System.IO.IsolatedStorage.IsolatedStorageSettings.ApplicationSettings;

        /// <summary>
        /// Returns the stored object as is, or defaultValue when the key is absent. A key that was
        /// stored with null returns null, not the default. Callers cast the result, so a stored
        /// value of another type fails in their cast rather than here.
        /// </summary>
        public object Get(string key, object defaultValue = null)
        {
            if (!this._values.Contains(key))
            {
                return defaultValue;
            }

            return this._values[key];
        }

        /// <summary>
        /// Always writes the value, then reports whether it differs from the previous one, with a
        /// missing key counting as a previous null. For example, setting SignedIn to true when it
        /// was false returns true, and setting true again returns false. Nothing is saved to disk
        /// here.
        /// </summary>
        public bool Set(string key, object value)
        {
            var currentValue = this._values.Contains(key) ? this._values[key] : null;

            this._values[key] = value;

            return !Object.Equals(currentValue, value);
        }

        public bool SignedIn
        {
            // False when never set.
            get { return (bool)this.Get(Settings.SignedInKey, false); }
            set { this.Set(Settings.SignedInKey, value); }
        }

        public string UserName
        {
            get { return (string)this.Get(Settings.UserNameKey); }
            // Only SignIn sets the user name and token, so both stay null until the first sign-in;
            // SignOut does not clear them.
            private set { this.Set(Settings.UserNameKey, value); }
        }

        public string AtsToken
        {
            get { return (string)this.Get(Settings.AtsTokenKey); }
            private set { this.Set(Settings.AtsTokenKey, value); }
        }

        /// <summary>
        /// The key includes the app version, so for a version value of 2.1 it reads
        /// VersionIndexedUserIntroductionComplete_2.1. A new version therefore reads a key that was
        /// never set and gets false.
        /// </summary>
        public bool VersionIndexedUserIntroductionComplete
        {
            get
            {
                var key = String.Format(
                    "{0}_{1}", Settings.VersionIndexedUserIntroductionCompleteKey, Strings.WP8Version);

                return (bool)this.Get(key, false);
            }
            set
            {
                var key = String.Format(
                    "{0}_{1}", Settings.VersionIndexedUserIntroductionCompleteKey, Strings.WP8Version);

                this.Set(key, value);
            }
        }

        public bool UserIntroductionComplete
        {
            // True once the flag is set or once a sign-in has stored any user name. A user who has
            // signed in before counts as having completed the introduction even if the flag was
            // never set.
            get { return (bool)this.Get("UserIntroductionComplete", false) || !String.IsNullOrEmpty(this.UserName); }
            set { this.Set("UserIntroductionComplete", value); }
        }
        
        /// <summary>
        /// Null until a sign-in records the time; SignOut resets it to null.
        /// </summary>
        public DateTime? LastAuthenticatedTime
        {
            get { return (DateTime?)this.Get(Settings.LastAuthenticatedTimeKey); }
            set { this.Set(Settings.LastAuthenticatedTimeKey, value); }
        }
        
        /// <summary>
        /// Public entry point that passes the shared StorageProviders instance to the private
        /// overload.
        /// </summary>
        public async Task SignOut()
        {
            await this.SignOut(StorageProviders.Instance);
        }

        private async Task SignOut(IStorageProviders storageProvider)
        {
            // The cache is cleared before SignedIn becomes false; unlike SignIn, no Save is called
            // here.
            await CacheManager.ClearAllAsync(storageProvider);
            this.SignedIn = false;
            this.LastAuthenticatedTime = null;
        }

        public async Task SignIn(string atsToken, string userName)
        {
            await this.SignIn(atsToken, userName, StorageProviders.Instance);
        }

        /// <summary>
        /// Steps run in this order: clear the cache, check the arguments, delete the transfer
        /// cookie file if the user changed, store the token and user, mark signed in, record the
        /// time, then save. An empty token or user name throws ArgumentNullException after the
        /// cache is cleared, and the stored sign-in values stay as they were.
        /// </summary>
        private async Task SignIn(string atsToken, string userName, IStorageProviders storageProvider)
        {
            await CacheManager.ClearAllAsync(storageProvider);

            if (String.IsNullOrEmpty(atsToken))
            {
                throw new ArgumentNullException("atsToken");
            }

            if(String.IsNullOrEmpty(userName))
            {
                throw new ArgumentNullException("userName");
            }

            // The new name is compared with the stored one before that is overwritten. A different
            // user, or a first sign-in while UserName is null, deletes the transfer cookie file,
            // so the next transfers start without the previous account's cookies. String.Equals
            // here is ordinal and case-sensitive, so "Bob" and "bob" count as different users.
            if (!String.Equals(userName, this.UserName))
            {
                using (var userStore = StorageProviders.Instance.UserStoreForApplication())
                {
                    var cookieFileName = this.TransferAgentCookieFileName;
                    if(userStore.FileExists(cookieFileName))
                    {
                        userStore.DeleteFile(this.TransferAgentCookieFileName);
                    }
                }
            }

            this.AtsToken = atsToken;
            this.UserName = userName;
            this.SignedIn = true;
            this.LastAuthenticatedTime = DateTime.Now;

            // Writes the settings dictionary to isolated storage now; the Set calls above only
            // change it in memory.
            this._values.Save();
        }

        /// <summary>
        /// Fixed file names in the application store; SignIn deletes the transfer one when the user
        /// changes.
        /// </summary>
        public string AppCookieFileName  
        {
            get { return "Cookies.xml"; }
        }

        public string TransferAgentCookieFileName
        {
            get { return "Cookies.Transfers.xml"; }
        }

        #region ClientProperties

        public async Task InitializeClientProperties()
        {
            await InitializeClientProperties(StorageProviders.Instance);
        }

        /// <summary>
        /// Created by whichever path first needs it, then reused for both reading and writing.
        /// </summary>
        private XmlSerializer _clientPropertiesSerializer;

        /// <summary>
        /// Starts from an empty ClientProperties, replaces it with the disk copy if that can be
        /// read, then with the server copy if the request succeeds. If both fail, ClientProperties
        /// is set to the empty object and settings stay unchanged. Settings are updated only from
        /// the server copy, never from the disk copy.
        /// </summary>
        private async Task InitializeClientProperties(IStorageProviders storageProviders)
        {
            IStorageProvider storageProvider;
            using (storageProvider = storageProviders.UserStoreForApplication())
            {
                // Get the latest from disk
                var clientProperties = new ClientProperties();
                if (storageProvider.FileExists(ClientPropertiesFile))
                {
                    // get and deserialize the file from disk
                    if (this._clientPropertiesSerializer == null)
                    {
                        this._clientPropertiesSerializer = CustomXmlSerializable.GetXmlSerializer(typeof(ClientProperties));
                    }

                    // Any failure while opening or deserializing is caught and leaves the empty
                    // object in place, so a missing or corrupt file never makes this method throw.
                    try
                    {
                        using (var stream = storageProvider.OpenFile(ClientPropertiesFile))
                        {
                            clientProperties =
                                (ClientProperties)this._clientPropertiesSerializer.Deserialize(stream);
                        }
                    }
                    catch
                    {
                        // don't sweat it if the file is missing or corrupt
                    }
                }

                // request the latest from the server
                var api = new PropertiesApi(null);
                await api.Execute(false);
                // Only a successful request replaces what was read from disk; otherwise the disk
                // copy, or the empty object, is kept.
                if (api.Succeeded == true)
                {
                    clientProperties = api.Result;

                    if (this._clientPropertiesSerializer == null)
                    {
                        this._clientPropertiesSerializer =
                            CustomXmlSerializable.GetXmlSerializer(typeof(ClientProperties));
                    }

                    // Write failures are also caught; the server values are still applied to
                    // settings and to ClientProperties below.
                    try
                    {
                        // store the latest to disk
                        using (var stream = storageProvider.OpenOrCreateFile(ClientPropertiesFile))
                        {
                            this._clientPropertiesSerializer.Serialize(stream, clientProperties);
                        }
                    }
                    catch
                    {
                        // a failed write only loses the local copy
                    }

                    // Runs only for a server copy, after the write attempt whether or not it
                    // worked.
                    this.UpdateFromClientProperties(clientProperties);
                }

                this.ClientProperties = clientProperties;
            }
        }

        /// <summary>
        /// A server property that is missing yields null, which falls through the ?? to the current
        /// getter, so that property keeps its value. For example, if winphone_EasyUploadDefault is
        /// absent, EasyUploadDefault keeps its stored value or its false default. Because the
        /// getters return defaults when nothing is stored, those defaults get written back as
        /// stored values.
        /// </summary>
        public void UpdateFromClientProperties(ClientProperties clientProperties)
        {
            this.EasyUploadDefault = clientProperties.GetBooleanProperty("winphone_EasyUploadDefault") ?? this.EasyUploadDefault;
            this.LanmevoForgotAccessIdMobileUrl = clientProperties.GetProperty("global_LanmevoForgotAccessIdMobileUrl") ??
                                                this.LanmevoForgotAccessIdMobileUrl;
            this.LanmevoForgotPasswordMobileUrl = clientProperties.GetProperty("global_LanmevoForgotPasswordMobileUrl") ??
                                                this.LanmevoForgotPasswordMobileUrl;

            this.CrittercismAppID = clientProperties.GetProperty(Settings.CrittercismAppID_ClientPropertiesKey) ??
                                    this.CrittercismAppID;
            this.CysarexDCSID = clientProperties.GetProperty(Settings.CysarexDCSID_ClientPropertiesKey) ??
                                    this.CysarexDCSID;
            this.CysarexEventCollection = clientProperties.GetBooleanProperty(CysarexEventCollection_ClientPropertiesKey) ?? this.CysarexEventCollection;
        }

        /// <summary>
        /// Holds the last result of InitializeClientProperties; null until that has run.
        /// </summary>
        public ClientProperties ClientProperties { get; private set; }

        #endregion

        /// <summary>
        /// False when never stored.
        /// </summary>
        public bool HasCompletedAnotherBackgroundUpload
        {
            get
            {
                var hasCompletedAnotherBackgroundUpload =
                    (bool)this.Get(Settings.HasCompletedAnotherBackgroundUploadKey, false);

                return hasCompletedAnotherBackgroundUpload;
            }

            set
            {
                this.Set(Settings.HasCompletedAnotherBackgroundUploadKey, value);
            }
        }

        /// <summary>
        /// Null until set; no default is supplied.
        /// </summary>
        public string ContentEngineHost
        {
            get { return (string)this.Get(Settings.ContentEngineHostKey); }
            set { this.Set(Settings.ContentEngineHostKey, value); }
        }

        public bool EasyUploadDefault
        {
            get { return (bool)this.Get(Settings.EasyUploadDefaultKey, false); }
            set { this.Set(Settings.EasyUploadDefaultKey, value); }
        }

        public string LanmevoForgotPasswordMobileUrl
        {
            // falls back to the built-in Url until client properties provide one
            get { return (string)this.Get(Settings.LanmevoForgotPasswordMobileUrlKey, Strings.LanmevoForgotPasswordMobileUrl); }
            set { this.Set(Settings.LanmevoForgotPasswordMobileUrlKey, value); }
        }

        public string LanmevoForgotAccessIdMobileUrl
        {
            // falls back to the built-in Url until client properties provide one
            get { return (string)this.Get(Settings.LanmevoForgotAccessIdMobileUrlKey, Strings.LanmevoForgotAccessIdMobileUrl); }
            set { this.Set(Settings.LanmevoForgotAccessIdMobileUrlKey, value); }
        }

        /// <summary>
        /// The settings key equals the server property key, so a value copied by
        /// UpdateFromClientProperties and a value set directly share one slot. The default string
        /// is returned until a value is stored.
        /// </summary>
        public string CrittercismAppID
        {
            get { return (string)this.Get(Settings.CrittercismAppID_ClientPropertiesKey, Settings.CrittercismAppID_DefaultValue); }
            set { this.Set(Settings.CrittercismAppID_ClientPropertiesKey, value); }
        }

        public string CysarexDCSID
        {
            get { return (string)this.Get(Settings.CysarexDCSID_ClientPropertiesKey, Settings.CysarexDCSID_DefaultValue); }
            set { this.Set(Settings.CysarexDCSID_ClientPropertiesKey, value); }
        }

        /// <summary>
        /// Rebuilt on every read. The format string gets five arguments: the app version twice,
        /// then the OS version, the device manufacturer and the device name.
        /// </summary>
        public string UserAgent { get { return String.Format(Strings.AppUserAgent, Strings.WP8Version, Strings.WP8Version,
            Environment.OSVersion, Microsoft.Phone.Info.DeviceStatus.DeviceManufacturer, Microsoft.Phone.Info.DeviceStatus.DeviceName); } }

        /// <summary>
        /// Reads false through the default constant above when never stored.
        /// </summary>
        public bool CysarexEventCollection
        {
            get { return (bool)this.Get(Settings.CysarexEventCollection_ClientPropertiesKey, Settings.CysarexEventCollection_DefaultValue); }
            set { this.Set(Settings.CysarexEventCollection_ClientPropertiesKey, value); }
        }
    }
}
