/*
 * Stores SDK string settings in the application's isolated-storage settings, with a prefix on each
 * key so that SDK entries can be told apart from other entries in the same store. Load and save
 * add the prefix, and listing finds prefixed keys and strips the prefix off again. Every instance
 * shares one lock for all access, and load and save log storage errors rather than rethrow them.
 */
using System;
using System.Threading;
using System.Collections.Generic;
using System.IO.IsolatedStorage;

namespace Cysarex.Mobile.Analytics.Storage.FileSystem
{
    public class WTIsoKVPController : IWTKVPController
    {
        /// <summary>
        /// Static, so instances with different prefixes still take turns on the single
        /// application-wide settings object.
        /// </summary>
        private static readonly object padlock = new object();
        public string PREPEND_NAME = "Cysarex_SDK_KEY_";

        /// <summary>
        /// A non-empty UID replaces the default prefix outright rather than extending it, so for
        /// UID "abc" the key "visitor" is stored as "abcvisitor".
        /// </summary>
        public WTIsoKVPController(string UID)
        {
            if (!String.IsNullOrEmpty(UID))
            {
                this.PREPEND_NAME = UID;
            }
        }

        private string cutOffWTPrepend(string in_val)
        {
            string outValue = in_val;
            // Matches the prefix anywhere in the string, and Replace removes every occurrence, not
            // just a leading one; "Cysarex_SDK_KEY_visitor" becomes "visitor".
            if (!String.IsNullOrEmpty(outValue) && outValue.Contains(this.PREPEND_NAME))
            {
                outValue = outValue.Replace(this.PREPEND_NAME,"");
            }
            return outValue;
        }

        public string LoadKey(string key)
        {
            if (String.IsNullOrEmpty(key))
            {
                throw new WTInvalidArgumentException("key is empty or null.");
            }

            string appendedKey = this.PREPEND_NAME + key;
            string value = "";
            lock (padlock)
            {
                try
                {
                    IsolatedStorageSettings applicationSettings = IsolatedStorageSettings.ApplicationSettings;
                    // On a miss, TryGetValue sets value to the string default, null, so the caller
                    // gets null instead of the initial value.
                    if (!applicationSettings.TryGetValue(appendedKey, out value))
                    {
                        WTLogger.d("LoadKey(): Key " + appendedKey + " not found in IsolatedStorageSettings.ApplicationSettings");
                    }
                }
                catch (ThreadAbortException ex)
                {
                    // A thread abort during the read is only logged, and the method then returns
                    // whatever value held at that point.
                    WTLogger.d("ThreadAbortException: Most likly the user quit the applicaiton in the middle of our LoadKey() call.");
                }
                catch (Exception ex)
                {
                    WTLogger.e("LoadKey(): Unknown IsolatedStorageSettings error", ex);
                }
            }
            return value;
        }

        public void SaveKey(string key, string value)
        {
            if (String.IsNullOrEmpty(key))
            {
                throw new WTInvalidArgumentException("key is empty or null.");
            }
            if (String.IsNullOrEmpty(value))
            {
                throw new WTInvalidArgumentException("value is empty or null.");
            }

            string appendedKey = this.PREPEND_NAME + key;
            lock (padlock)
            {
                try
                {
                    IsolatedStorageSettings applicationSettings = IsolatedStorageSettings.ApplicationSettings;
                    // Updates the in-memory settings, then saves them explicitly.
                    applicationSettings[appendedKey] = value;
                    // Errors from the save are logged below and not rethrown, so a caller cannot
                    // tell whether the value reached storage.
                    applicationSettings.Save();
                }
                catch (ThreadAbortException ex)
                {
                    WTLogger.d("ThreadAbortException: Most likly the user quit the applicaiton in the middle of our SaveKey() call.");
                }
                catch (Exception ex)
                {
                    WTLogger.e("SaveKey(): Unknown IsolatedStorageSettings error", ex);
                }
            }
        }

        public Dictionary<string, string> GetAllKeyValues()
        {
            Dictionary<string, string> kvpsFound = new Dictionary<string, string>();
            lock (padlock)
            {
                string value = "";
                IsolatedStorageSettings applicationSettings = IsolatedStorageSettings.ApplicationSettings;
                // Unlike load and save, this method catches no storage errors, so they reach the
                // caller.
                foreach(KeyValuePair<string, object> key in applicationSettings)
                {
                    // A key qualifies if it contains the prefix anywhere, and TryGetValue then
                    // fetches it as a string.
                    if (key.Key.Contains(this.PREPEND_NAME) && applicationSettings.TryGetValue(key.Key, out value))
                    {
                        WTLogger.d("GettingKeyValue " + cutOffWTPrepend(key.Key) + ":" + value);
                        // Add throws if two stored keys reduce to the same name after stripping,
                        // and that exception ends the whole listing.
                        kvpsFound.Add(cutOffWTPrepend(key.Key), value);
                    }
                }
            }
            return kvpsFound;
        }
        public void Clear()
        {
            WTLogger.e("WTIsoKVPController.Clear is not implemented.");
        }
    }
}
