/*
 * Stores the app's local state in isolated storage: small values in the application settings
 * store, and located-job and rename lists as JSON files. Most composite values sit in a
 * Dictionary<string, Object> under one settings key, and each getter unboxes entries with the
 * exact type its setter stored. Per-account entries build their key or file name from the stored
 * parent account number, so SetParentAccountNumber must run first for them to land under that
 * account. Date and time values are split into parts on write and rebuilt with the same kind on
 * read. Getters fall back to null, None, false or a current time when nothing is stored.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.IO.IsolatedStorage;
using CyvoTro;
using DALVERO;
using System.IO;
using Windows.Storage.Streams;
using System.Runtime.Serialization.Json;
using static CyvoTro.Constants;
using CyvoTro.JsonConverter;
using System.Windows;
using System.Windows.Resources;

namespace LLDataManager
{
    public class WPStorageProvider : IStorageInterface
    {
        /// <summary>
        /// Shared by every member; each write is followed by Save so the change persists at once.
        /// </summary>
        internal IsolatedStorageSettings localSettings;

        public WPStorageProvider()
        {
            localSettings = IsolatedStorageSettings.ApplicationSettings;
        }

        public bool IsFirstLaunch()
        {
            // The absent case stores 0 and reports true; otherwise the result is true only when
            // the stored count equals 1. If AppLaunchCountInc runs once after each check, the
            // first call gives true and stores 0, the count becomes 1, the second call also gives
            // true, the count becomes 2, and later calls give false.
            if (!localSettings.Contains(StorageStringKeys.firstTime))
            {
                localSettings.Add(StorageStringKeys.firstTime, 0);
                localSettings.Save();
                return true;
            }

            return ((int)localSettings[StorageStringKeys.firstTime] == 1);
        }

        /// <summary>
        /// Uses its own key, so it reports true on the first call only and false from then on while
        /// that key holds a value.
        /// </summary>
        public bool IsFirstRunLaunch()
        {
            Object val = null;
            if (localSettings.Contains(StorageStringKeys.firsttimerun))
            {
                val = localSettings[StorageStringKeys.firsttimerun];
            }
            if (val == null)
            {
                localSettings.Add(StorageStringKeys.firsttimerun, 1);
                localSettings.Save();

                return true;
            }

            return false;
        }

        public void AppLaunchCountInc()
        {
            Object val = null;
            if (localSettings.Contains(StorageStringKeys.firstTime))
            {
                val = localSettings[StorageStringKeys.firstTime];
            }

            // A missing key is seeded with 0 before the increment, so the first call leaves the
            // count at 1.
            if (val == null)
            {
                localSettings[StorageStringKeys.firstTime] = 0;
            }
            // The value is unboxed as Int32, which requires that it was stored as an int, as here
            // and in IsFirstLaunch.
            Int32 i = (Int32)localSettings[StorageStringKeys.firstTime];
            localSettings[StorageStringKeys.firstTime] = ++i;

            localSettings.Save();
        }

        /// <summary>
        /// Returns null when the key is absent; setters use that to decide whether to start a new
        /// dictionary.
        /// </summary>
        public Dictionary<string, Object> GetCompositeDictionary(string key)
        {
            Dictionary<string, Object> dict = null;
            if (localSettings.Contains(key))
            {
                dict = (Dictionary<string, Object>)localSettings[key];
            }
            return dict;
        }


        public void SetLastLocatedTime(System.DateTime ld, Int64 assetId, Int64 lat, Int64 lng)
        {
            // If no parent account number is stored, the null string concatenates as empty and the
            // key is just the suffix.
            String key = GetParentAccountNumber();
            key = key + StorageStringKeys.applaunchtimecomposite;

            Dictionary<string, Object> dict = GetCompositeDictionary(key);
            if (dict == null)
            {
                dict = new Dictionary<string, Object>();
            }

            // The parts are stored as int, with Kind converted to its int value, to match the
            // Int32 unboxing in GetLastLocatedTime.
            dict[StorageStringKeys.year] = ld.Year;
            dict[StorageStringKeys.month] = ld.Month;
            dict[StorageStringKeys.day] = ld.Day;
            dict[StorageStringKeys.hour] = ld.Hour;
            dict[StorageStringKeys.minutes] = ld.Minute;
            dict[StorageStringKeys.second] = ld.Second;
            dict[StorageStringKeys.millisecond] = ld.Millisecond;
            dict[StorageStringKeys.kind] = (int)ld.Kind;
            // assetId, lat and lng stay Int64, and the readers unbox them as long, so the types on
            // both sides must stay equal.
            dict[StorageStringKeys.assetId] = assetId;
            dict[StorageStringKeys.lat] = lat;
            dict[StorageStringKeys.lng] = lng;

            localSettings[key] = dict;
            localSettings.Save();
        }

        public bool IsLastLocatedTimeExist()
        {
            String key = GetParentAccountNumber();
            key = key + StorageStringKeys.applaunchtimecomposite;

            var dict = GetCompositeDictionary(key);
            return dict != null;

        }

        /// <summary>
        /// With nothing stored, the result is the current local time and assetId is 0.
        /// </summary>
        public System.DateTime GetLastLocatedTime(out Int64 assetId)
        {
            String key = GetParentAccountNumber();
            key = key + StorageStringKeys.applaunchtimecomposite;

            assetId = 0;
            DateTime dt = System.DateTime.Now;
            dt = System.DateTime.Now;

            if (localSettings.Contains(key))
            {

                Dictionary<string, Object> dict = (Dictionary<string, Object>)localSettings[key];

                if (dict != null)
                {

                    Int32 year = (Int32)dict[StorageStringKeys.year];
                    Int32 month = (Int32)dict[StorageStringKeys.month];
                    Int32 day = (Int32)dict[StorageStringKeys.day];
                    Int32 hour = (Int32)dict[StorageStringKeys.hour];
                    Int32 minutes = (Int32)dict[StorageStringKeys.minutes];
                    Int32 second = (Int32)dict[StorageStringKeys.second];
                    Int32 millisecond = (Int32)dict[StorageStringKeys.millisecond];
                    System.DateTimeKind kind = (DateTimeKind)dict[StorageStringKeys.kind];

                    dt = new System.DateTime(year, month, day, hour, minutes, second, millisecond, kind);

                    assetId = (Int64)dict[StorageStringKeys.assetId];
                }
            }

            return dt;
        }

        /// <summary>
        /// Returns null when no located entry exists for the current account; lat and lng are the
        /// stored Int64 values copied unchanged.
        /// </summary>
        public TLongLat GetLastLocatedLatandLong()
        {
            TLongLat ll = null;

            String key = GetParentAccountNumber();
            key = key + StorageStringKeys.applaunchtimecomposite;

            if (localSettings.Contains(key))
            {

                Dictionary<string, Object> dict = (Dictionary<string, Object>)localSettings[key];

                if (dict != null)
                {
                    long lat = (long)dict[StorageStringKeys.lat];
                    long lng = (long)dict[StorageStringKeys.lng];
                    ll = new TLongLat();

                    ll.longitude = lng;
                    ll.latitude = lat;
                }
            }

            return ll;
        }

        /// <summary>
        /// Only jobs whose status from AssetsLocatingManager is HAS_LOCATED are written; all others
        /// are dropped from the file.
        /// </summary>
        public void SerializeLocatedResult(List<TLocatedJob> locatedJobs)
        {
            String fileName = GetParentAccountNumber();
            fileName += StorageStringKeys.Located_txt;

            var foregrounUnProcessedList = new List<TLocatedJob>();

            for (int i = 0; i < locatedJobs.Count; i++)
            {
                if (AssetsLocatingManager.Instance.GetLocatingJobStatus(locatedJobs[i].assetId) == TLocatedStatus.HAS_LOCATED)
                    foregrounUnProcessedList.Add(locatedJobs[i]);
            }

            string jsonString = JSONService.toJSONSerializing(foregrounUnProcessedList);

            IsolatedStorageFile nfile = IsolatedStorageFile.GetUserStoreForApplication();
            // FileMode.Create replaces any previous file, so each call overwrites the saved list
            // rather than appending to it.
            IsolatedStorageFileStream fstream = nfile.OpenFile(fileName, FileMode.Create, FileAccess.Write);
            fstream.SetLength(0);

            using (var fw = new StreamWriter(fstream))
            {
                fw.Write(jsonString);
                fw.Close();
            }

            fstream.Close();
            fstream.Dispose();
        }

        /// <summary>
        /// Returns null when the file cannot be opened or parsed, or is empty, because every
        /// exception is caught and locatedJobs stays null.
        /// </summary>
        public List<TLocatedJob> deSerializeLocatedResult()
        {


            String fileName = GetParentAccountNumber();
            fileName += StorageStringKeys.Located_txt;

            String jsonString = null;
            List<TLocatedJob> locatedJobs = null;

            try
            {
                IsolatedStorageFile nfile = IsolatedStorageFile.GetUserStoreForApplication();
                IsolatedStorageFileStream fstream = nfile.OpenFile(fileName, FileMode.Open, FileAccess.Read);

                using (var fw = new StreamReader(fstream))
                {
                    // Only the first line is read, so the JSON must not span several lines;
                    // SerializeLocatedResult writes it with no added line break.
                    jsonString = fw.ReadLine();
                }

                if (jsonString != null)
                {
                    locatedJobs = JSONService.fromJSON(jsonString, typeof(List<TLocatedJob>)) as List<TLocatedJob>;
                }
            }
            catch (Exception e)
            {
            }


            return locatedJobs;


        }

        /// <summary>
        /// Unlike SerializeLocatedResult, the whole list is written with no filtering, replacing
        /// the previous file.
        /// </summary>
        public void SerializeAssetRenameInfoResult(List<AssetRenameInfo> locatedJobs)
        {
            String fileName = GetParentAccountNumber();
            fileName += StorageStringKeys.AssetRenameInfo_txt;

            string jsonString = JSONService.toJSONSerializing(locatedJobs);

            IsolatedStorageFile nfile = IsolatedStorageFile.GetUserStoreForApplication();
            IsolatedStorageFileStream fstream = nfile.OpenFile(fileName, FileMode.Create, FileAccess.Write);
            fstream.SetLength(0);

            using (var fw = new StreamWriter(fstream))
            {
                fw.Write(jsonString);
                fw.Close();
            }

            fstream.Close();
            fstream.Dispose();
        }

        public void deSerializeAssetRenameInfoResult()
        {
            String fileName = StorageStringKeys.ImageData_txt;

            try
            {
                IsolatedStorageFile nfile = IsolatedStorageFile.GetUserStoreForApplication();
                IsolatedStorageFileStream fstream = nfile.OpenFile(fileName, FileMode.Open, FileAccess.Read);

                using (var fw = new StreamReader(fstream))
                {
                    fw.ReadLine();
                }


            }
            catch (Exception e)
            {
                return;
            }
        }

        /// <summary>
        /// True whenever the file can be opened, whatever it holds, so a saved empty list still
        /// counts as populated.
        /// </summary>
        public bool IsAssetRenameListPopulated()
        {
            String fileName = GetParentAccountNumber();
            fileName += StorageStringKeys.AssetRenameInfo_txt;

            try
            {
                IsolatedStorageFile nfile = IsolatedStorageFile.GetUserStoreForApplication();
                using (nfile.OpenFile(fileName, FileMode.Open, FileAccess.Read))
                {
                }

                return true;
            }
            catch (Exception e)
            {
            }

            return false;
        }

        public void SetRenameNotifyTime(System.DateTime dt)
        {

            Dictionary<string, Object> dict = GetCompositeDictionary(StorageStringKeys.RenameNotifyTime);
            if (dict == null)
            {
                dict = new Dictionary<string, Object>();
            }

            dict[StorageStringKeys.year] = dt.Year;
            dict[StorageStringKeys.month] = dt.Month;
            dict[StorageStringKeys.day] = dt.Day;
            dict[StorageStringKeys.hour] = dt.Hour;
            dict[StorageStringKeys.minutes] = dt.Minute;
            dict[StorageStringKeys.second] = dt.Second;
            dict[StorageStringKeys.millisecond] = dt.Millisecond;
            dict[StorageStringKeys.kind] = (int)dt.Kind;

            localSettings[StorageStringKeys.RenameNotifyTime] = dict;

            localSettings.Save();
        }

        public System.DateTime GetRenameNotifyTime()
        {

            // The three outcomes differ: the default DateTime when the key is absent, the current
            // time when the stored dictionary is null, and the rebuilt time otherwise.
            DateTime dt = new DateTime();

            if (localSettings.Contains(StorageStringKeys.RenameNotifyTime))
            {

                Dictionary<string, Object> dict = (Dictionary<string, Object>)localSettings[StorageStringKeys.RenameNotifyTime];

                dt = System.DateTime.Now;

                if (dict != null)
                {
                    Int32 year = (Int32)dict[StorageStringKeys.year];
                    Int32 month = (Int32)dict[StorageStringKeys.month];
                    Int32 day = (Int32)dict[StorageStringKeys.day];
                    Int32 hour = (Int32)dict[StorageStringKeys.hour];
                    Int32 minutes = (Int32)dict[StorageStringKeys.minutes];
                    Int32 second = (Int32)dict[StorageStringKeys.second];
                    Int32 millisecond = (Int32)dict[StorageStringKeys.millisecond];
                    System.DateTimeKind kind = (DateTimeKind)dict[StorageStringKeys.kind];

                    dt = new System.DateTime(year, month, day, hour, minutes, second, millisecond, kind);

                }
            }
            return dt;
        }

        /// <summary>
        /// Most per-account keys and file names in this class are built from the value stored here,
        /// so setting it changes which entries those methods read and write.
        /// </summary>
        public void SetParentAccountNumber(string number)
        {
            Dictionary<string, Object> dict = GetCompositeDictionary(StorageStringKeys.ParentAccountNumber);
            if (dict == null)
            {
                dict = new Dictionary<string, Object>();
            }
            dict[StorageStringKeys.number] = number;

            localSettings[StorageStringKeys.ParentAccountNumber] = dict;
            localSettings.Save();
        }

        public String GetParentAccountNumber()
        {
            String accNum = null;
            if (localSettings.Contains(StorageStringKeys.ParentAccountNumber))
            {
                Dictionary<string, Object> dict = (Dictionary<string, Object>)localSettings[StorageStringKeys.ParentAccountNumber];
                if (dict != null)
                {
                    accNum = (String)dict[StorageStringKeys.number];
                }
            }
            return accNum;
        }

        /// <summary>
        /// Phone number and password go into one dictionary under the credential key, replacing
        /// earlier values.
        /// </summary>
        public void SetAccountCredential(TPhoneNumberPasswordAuthCredential cred)
        {
            Dictionary<string, Object> dict = GetCompositeDictionary(StorageStringKeys.AccountCredential);
            if (dict == null)
            {
                dict = new Dictionary<string, Object>();
            }
            dict[StorageStringKeys.user] = cred.phoneNumber;
            dict[StorageStringKeys.pass] = cred.password;

            localSettings[StorageStringKeys.AccountCredential] = dict;
            localSettings.Save();
        }

        public TPhoneNumberPasswordAuthCredential GetAccountCredential()
        {
            // With nothing stored, the returned credential is a fresh object whose fields keep
            // their defaults.
            var cred = new TPhoneNumberPasswordAuthCredential();
            if (localSettings.Contains(StorageStringKeys.AccountCredential))
            {
                Dictionary<string, Object> dict = (Dictionary<string, Object>)localSettings[StorageStringKeys.AccountCredential];
                if (dict != null)
                {
                    cred.phoneNumber = (string)dict[StorageStringKeys.user];
                    cred.password = (string)dict[StorageStringKeys.pass];
                }
            }
            return cred;
        }

        public void SetPasswordPromptType(PasswordPrompt type, string accountNumber)
        {
            // The bare account number is the settings key here, whereas the map type uses the
            // account number plus a suffix, so the two never collide.
            Dictionary<string, Object> dict = GetCompositeDictionary(accountNumber);
            if (dict == null)
            {
                dict = new Dictionary<string, Object>();
            }
            int t = (int)type;

            dict[StorageStringKeys.type] = t;

            localSettings[accountNumber] = dict;
            localSettings.Save();
        }

        public CyvoTro.Constants.PasswordPrompt GetPasswordPromptType(string accountNumber)
        {
            // A null account number returns None at once rather than being used as a settings key.
            if (accountNumber == null) return PasswordPrompt.None;

            var type = PasswordPrompt.None;
            if (localSettings.Contains(accountNumber))
            {
                Dictionary<string, Object> dict = (Dictionary<string, Object>)localSettings[accountNumber];
                int t = -1;
                if (dict != null)
                {
                    t = (int)dict[StorageStringKeys.type];
                }
                type = (PasswordPrompt)t;
            }
            return type;
        }

        public void SetMapType(MapViewType type, string accountNumber)
        {
            Dictionary<string, Object> dict = GetCompositeDictionary(accountNumber + StorageStringKeys._maptype);
            if (dict == null)
            {
                dict = new Dictionary<string, Object>();
            }
            int t = (int)type;

            dict[StorageStringKeys.maptype] = t;

            localSettings[accountNumber + StorageStringKeys._maptype] = dict;
            localSettings.Save();
        }

        public CyvoTro.Constants.MapViewType GetMapType(string accountNumber)
        {
            if (accountNumber == null) return MapViewType.None;

            var type = MapViewType.None;
            // None is kept unless the key exists and its dictionary is not null; the int is then
            // cast back to MapViewType.
            if (localSettings.Contains(accountNumber + StorageStringKeys._maptype))
            {
                Dictionary<string, Object> dict = (Dictionary<string, Object>)localSettings[accountNumber + StorageStringKeys._maptype];
                int t = -1;
                if (dict != null)
                {
                    t = (int)dict[StorageStringKeys.maptype];
                    type = (MapViewType)t;
                }

            }
            return type;
        }

        public void SetLastLoginTime(System.DateTime dt)
        {
            Dictionary<string, Object> dict = GetCompositeDictionary(StorageStringKeys.LastLogin);
            if (dict == null)
            {
                dict = new Dictionary<string, Object>();
            }

            dict[StorageStringKeys.year] = dt.Year;
            dict[StorageStringKeys.month] = dt.Month;
            dict[StorageStringKeys.day] = dt.Day;
            dict[StorageStringKeys.hour] = dt.Hour;
            dict[StorageStringKeys.minutes] = dt.Minute;
            dict[StorageStringKeys.second] = dt.Second;
            dict[StorageStringKeys.millisecond] = dt.Millisecond;
            dict[StorageStringKeys.kind] = (int)dt.Kind;

            localSettings[StorageStringKeys.LastLogin] = dict;

            localSettings.Save();
        }

        public System.DateTime GetLastLoginTime()
        {
            // Falls back to the current time when nothing is stored, which makes
            // IsOncePerDaySessionValid report true on a fresh install.
            System.DateTime dt = System.DateTime.Now;

            if (localSettings.Contains(StorageStringKeys.LastLogin))
            {

                Dictionary<string, Object> dict = (Dictionary<string, Object>)localSettings[StorageStringKeys.LastLogin];

                dt = System.DateTime.Now;

                if (dict != null)
                {
                    Int32 year = (Int32)dict[StorageStringKeys.year];
                    Int32 month = (Int32)dict[StorageStringKeys.month];
                    Int32 day = (Int32)dict[StorageStringKeys.day];
                    Int32 hour = (Int32)dict[StorageStringKeys.hour];
                    Int32 minutes = (Int32)dict[StorageStringKeys.minutes];
                    Int32 second = (Int32)dict[StorageStringKeys.second];
                    Int32 millisecond = (Int32)dict[StorageStringKeys.millisecond];
                    System.DateTimeKind kind = (DateTimeKind)dict[StorageStringKeys.kind];

                    dt = new System.DateTime(year, month, day, hour, minutes, second, millisecond, kind);

                }
            }

            return dt;
        }

        public void SetApiUrl(string URL)
        {
            Dictionary<string, Object> dict = GetCompositeDictionary(StorageStringKeys.ApiURL);
            if (dict == null)
            {
                dict = new Dictionary<string, Object>();
            }
            dict[StorageStringKeys.url] = URL;

            localSettings[StorageStringKeys.ApiURL] = dict;
            localSettings.Save();
        }

        public String GetApiUrl()
        {
            String URL = null;
            if (localSettings.Contains(StorageStringKeys.ApiURL))
            {
                Dictionary<string, Object> dict = (Dictionary<string, Object>)localSettings[StorageStringKeys.ApiURL];
                if (dict != null)
                {
                    URL = (String)dict[StorageStringKeys.url];
                }
            }
            return URL;
        }

        /// <summary>
        /// Lookup and the write-back both use settingsKey, while the inner removal uses key. So key
        /// is removed from the dictionary stored under settingsKey.
        /// </summary>
        public void RemoveKey(String settingsKey, String key)
        {
            if (localSettings.Contains(settingsKey))
            {
                Dictionary<string, Object> dict = (Dictionary<string, Object>)localSettings[settingsKey];
                if (dict != null)
                {
                    if (dict.ContainsKey(key)) dict.Remove(key);
                }
                localSettings[settingsKey] = dict;
            }
            localSettings.Save();
        }

        public void SetIsLoggedOut(Boolean loggedOut)
        {
            Dictionary<string, Object> dict = GetCompositeDictionary(StorageStringKeys.LoggedOut);
            if (dict == null)
            {
                dict = new Dictionary<string, Object>();
            }
            dict[StorageStringKeys.value] = loggedOut;

            localSettings[StorageStringKeys.LoggedOut] = dict;
            localSettings.Save();
        }

        public Boolean GetIsLoggedOut()
        {
            Boolean b = false;
            if (localSettings.Contains(StorageStringKeys.LoggedOut))
            {
                Dictionary<string, Object> dict = (Dictionary<string, Object>)localSettings[StorageStringKeys.LoggedOut];
                if (dict != null)
                {
                    b = (Boolean)dict[StorageStringKeys.value];
                }
            }
            return b;
        }

        public bool IsOncePerDaySessionValid()
        {

            var lastLoginTime = LocalStorageManager.GetLocalStorage().GetLastLoginTime();

            // Only the calendar date is compared: a login stored at any hour of today gives true,
            // and one stored late yesterday gives false.
            var time = lastLoginTime.Date;

            if (time.CompareTo(System.DateTime.Now.Date) == 0)
            {
                return true;
            }
            return false;
        }


        /// <summary>
        /// Declared async void, so callers cannot await it and cannot see failures; the image goes
        /// to the phone number plus .jpg, replacing any earlier file.
        /// </summary>
        public async void CacheImage(string phoneNumber, byte[] tBytes)
        {
            var imageFile = phoneNumber + ".jpg";
            try
            {
                IsolatedStorageFile storageFile = IsolatedStorageFile.GetUserStoreForApplication();

                {
                    var fileStream = storageFile.OpenFile(imageFile, FileMode.Create);
                    await fileStream.WriteAsync(tBytes, 0, tBytes.Length);
                    await fileStream.FlushAsync();
                    fileStream.Close();
                    fileStream.Dispose();
                }
            }
            catch (Exception e)
            {

            }

        }

        /// <summary>
        /// After this, every member that touches localSettings throws a NullReferenceException, so
        /// no other call may follow on this object.
        /// </summary>
        public void ClearInstance()
        {
            localSettings = null;
        }

        public Boolean ValueExistsForKey(String key)
        {
            // True whenever the key is present, even if its stored value is null.
            if (localSettings.Contains(key))
            {
                object val = localSettings[key];
                return true;
            }
            return false;
        }

        public Boolean AddKeyValueInStorage(String key, Object value)
        {
            // Never overwrites an existing entry; the result tells whether the value was added.
            if (!localSettings.Contains(key))
            {
                localSettings[key] = value;
                localSettings.Save();
                return true;
            }

            return false;
        }

        public Boolean AddKeyInStorage(String key)
        {
            if (!localSettings.Contains(key))
            {
                // Stores 1 as a presence marker; only the key's existence matters to callers such
                // as ValueExistsForKey.
                localSettings[key] = 1;
                localSettings.Save();
                return true;
            }

            return false;
        }

        public void RemoveSignUpDict()
        {
            if (localSettings.Contains(StorageStringKeys.signupdetails))
            {

                // Removing the entry makes IsSignUpFlowInComplete return false and GetSignupDict
                // return null.
                localSettings.Remove(StorageStringKeys.signupdetails);
            }

            localSettings.Save();
        }

        public void StoreSignUpDict(Dictionary<String, String> dict)
        {
            // An existing entry is kept, so replacing the stored details requires RemoveSignUpDict
            // first.
            if (!localSettings.Contains(StorageStringKeys.signupdetails))
            {

                localSettings.Add(StorageStringKeys.signupdetails, dict);
            }

            localSettings.Save();
        }


        /// <summary>
        /// Returns true while sign-up details are stored, that is, between StoreSignUpDict and
        /// RemoveSignUpDict.
        /// </summary>
        public Boolean IsSignUpFlowInComplete()
        {
            return localSettings.Contains(StorageStringKeys.signupdetails);
        }

        public Dictionary<String, String> GetSignupDict()
        {

            Dictionary<String, String> dict = null;
            if (localSettings.Contains(StorageStringKeys.signupdetails))
            {
                dict = (Dictionary<String, String>)localSettings[StorageStringKeys.signupdetails];
            }

            return dict;
        }

    }
}
