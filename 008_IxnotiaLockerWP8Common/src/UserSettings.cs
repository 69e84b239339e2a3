/*
 * Stores per-user settings two ways. Flags and counters go through the ILockerSettings store under
 * the setting name plus the user name. The easy-upload watermark and the last forced-upgrade check
 * date go into small per-user isolated storage files, each guarded by its own named mutex and
 * holding one "o" formatted date. File writes only move the date forward, and reads fall back to
 * DateTimeOffset.MinValue. Every accessor throws when no user name is set.
 */
using Ixnotia.Locker.Interfaces;
using System;
using System.IO.IsolatedStorage;
using System.Threading;
using Ixnotia.Locker.Api.Sharing;

namespace Ixnotia.Locker.WP8.Common
{
    public static class UserSettings
    {
        //paths under the app data directory to optimistic lock
        private const string mutexName = "LockerTimestampPlaceholderMutex";
        private const string lastForcedUpgradeCheckMutexName = "LockerTimestampLastForcedUpgradeCheck";
        /// <summary>
        /// A named mutex can be opened by other processes under the same name, so each file's
        /// read-check-write is serialized across them, not just across threads.
        /// </summary>
        private static Mutex mutex = new Mutex(false, "LockerTimestampPlaceholderMutex");
        private static Mutex lastForcedUpgradeCheckMutex = new Mutex(false, "LockerTimestampLastForcedUpgradeCheck");
        /// <summary>
        /// {0} gets the sanitized user name: "User.Name-1" lowercases to "user.name-1", loses the
        /// dot and dash, and gives "/uploadProgressTimeStampPlaceholder.username1.txt".
        /// </summary>
        private const string timeDateLocationFileName = "/uploadProgressTimeStampPlaceholder.{0}.txt";
        /// <summary>
        /// Matches every character other than an ASCII letter or digit, so names differing only in
        /// case or punctuation share one file.
        /// </summary>
        private readonly static System.Text.RegularExpressions.Regex UserDataFileRegex =
            new System.Text.RegularExpressions.Regex("[^a-zA-Z0-9]");
        private const string lastForcedUpgradeCheckFileName = "/lastForcedUpgradeCheck.{0}.txt";

        #region Settings
        //if(isSet) return settingValue else return defaultSettingValue

        //this is required because if the flag is not set (i.e. first run) then we return the default value for the setting
        private const string EasyUploadEnabledKey = "EasyUploadEnabled";
        public static bool EasyUploadEnabled
        {
            get { return (bool)Get(EasyUploadEnabledKey, false); }
            set { Set(EasyUploadEnabledKey, value); }
        }
        private const string EasyUploadAllowCellularKey = "EasyUploadAllowCellular";
        /// <summary>
        /// Unlike EasyUploadEnabled, defaults to true.
        /// </summary>
        public static bool EasyUploadAllowCellular
        {
            get { return (bool)Get(EasyUploadAllowCellularKey, true); }
            set { Set(EasyUploadAllowCellularKey, value); }
        }

        private const string RememberedKey = "Remembered";
        public static bool Remembered
        {
            get { return (bool)(Get(RememberedKey, false)); }
            set { Set(RememberedKey, value); }
        }
        private const string LatestEasyUploadDateCreatedKey = "LatestEasyUploadDateCreated";
        /// <summary>
        /// Kept in the settings store, apart from the file-backed LatestEasyUploadDateCreated
        /// below, which uses the same key only as a log label; setting one leaves the other
        /// unchanged.
        /// </summary>
        public static string LatestEasyUploadDateCreatedString
        {
            get { return (string)(Get(LatestEasyUploadDateCreatedKey, String.Empty)); }
            set { Set(LatestEasyUploadDateCreatedKey, value); }
        }
        public static DateTimeOffset LatestEasyUploadDateCreated
        {
            get
            {
                // The path is computed before ReadDateTimeFromFile runs, so a missing user name
                // throws before the mutex is taken.
                return ReadDateTimeFromFile(mutex, GetUserUploadProgressTimeStampPath(), LatestEasyUploadDateCreatedKey);
            }
            set
            {
                // The file is rewritten only when this value is later than the stored one, so this
                // setter can only advance the watermark.
                WriteDateTimeToFile(value, mutex, GetUserUploadProgressTimeStampPath(), LatestEasyUploadDateCreatedKey);
            }
        }
        public static DateTimeOffset LastForcedUpgradeCheckDate
        {
            get
            {
                return ReadDateTimeFromFile(lastForcedUpgradeCheckMutex, GetForcedUpgradeCheckTimeStampPath(), "LastForcedUpgradeCheckDate");
            }
            set
            {
                WriteDateTimeToFile(value, lastForcedUpgradeCheckMutex, GetForcedUpgradeCheckTimeStampPath(), "LastForcedUpgradeCheckDate");
            }
        }

        /// <summary>
        /// Holds the mutex across open, read and parse and releases it in finally, so a failed open
        /// or parse still frees it.
        /// </summary>
        private static DateTimeOffset ReadDateTimeFromFile(Mutex localMutex, string fileName, string propertyName)
        {
            localMutex.WaitOne();
            // Also returned when the file cannot be opened, since the catch blocks only log.
            DateTimeOffset newDateValue = DateTimeOffset.MinValue;
            using (var appFolder = IsolatedStorageFile.GetUserStoreForApplication())
            {
                try
                {
                    using (var stream = appFolder.OpenFile(fileName, System.IO.FileMode.OpenOrCreate, System.IO.FileAccess.Read))
                    {
                        using (var sr = new System.IO.StreamReader(stream))
                        {
                            var fileContents = sr.ReadToEnd();
                            // Empty content means no date has been stored yet and is reported as
                            // MinValue.
                            if (string.IsNullOrEmpty(fileContents))
                            {
                                TransferAgent.LogForTest(string.Format("{1} File Empty return Min Value {0:o}", DateTimeOffset.MinValue, propertyName));
                                newDateValue = DateTimeOffset.MinValue;
                            }
                            else
                                //Our handler has granularity set to "o" which mimics xs:dateTime <xs:element name="DateModified" type="xs:dateTime" minOccurs="0" />
                                if (!DateTimeOffset.TryParseExact(
                                    fileContents,
                                    "o",
                                    null,
                                    System.Globalization.DateTimeStyles.None,
                                    out newDateValue))
                                {
                                    // On failure TryParseExact sets newDateValue to
                                    // default(DateTimeOffset), which equals MinValue, so a corrupt
                                    // file also reads as MinValue.
                                    TransferAgent.LogForTest(string.Format("Problem parsing date time found in {1} file. Value in file is: {0}", fileContents, propertyName));
                                }
                        }
                        stream.Close();
                    }
                }
                catch (IsolatedStorageException)
                {
                    TransferAgent.LogForTest(string.Format("Open File Failure for Read"));
                    // Something has gone wrong.
                }
                catch (System.IO.IOException)
                {
                    TransferAgent.LogForTest(string.Format("Open File Failure For Read"));
                }
                finally
                {
                    localMutex.ReleaseMutex();
                }

                return newDateValue;
            }
        }
        /// <summary>
        /// Rewrites the file only if it is empty or the new value is strictly later. Example: file
        /// holds T; T plus one second is written, T minus one second logs a warning and is dropped,
        /// T itself is dropped silently. DateTimeOffset compares UTC instants, so the same moment
        /// with another offset counts as equal.
        /// </summary>
        private static void WriteDateTimeToFile(DateTimeOffset valueToSet, Mutex localMutex, string fileName, string propertyName)
        {
            // The mutex spans both the read and the rewrite, so no other holder can store a newer
            // date between the comparison and the write.
            localMutex.WaitOne();

            try
            {
                using (var appFolder = IsolatedStorageFile.GetUserStoreForApplication())
                {
                    bool fileTimeUpdated = false;
                    // OpenOrCreate with ReadWrite creates the file when absent, which then takes
                    // the empty branch and gets written.
                    using (var stream = appFolder.OpenFile(fileName, System.IO.FileMode.OpenOrCreate, System.IO.FileAccess.ReadWrite))
                    {
                        using (var sr = new System.IO.StreamReader(stream))
                        {
                            var fileContents = sr.ReadToEnd();
                            DateTimeOffset fileModifiedTracking;
                            if (string.IsNullOrEmpty(fileContents))
                            {
                                TransferAgent.LogForTest(string.Format("{0} File Empty", propertyName));
                                fileTimeUpdated = true;
                            }
                            else
                                //Our handler has granularity set to "o" which mimics xs:dateTime <xs:element name="DateModified" type="xs:dateTime" minOccurs="0" />
                                if (DateTimeOffset.TryParseExact(
                                    fileContents,
                                    "o",
                                    null,
                                    System.Globalization.DateTimeStyles.None,
                                    out fileModifiedTracking))
                                {
                                    if (valueToSet > fileModifiedTracking)
                                    {
                                        fileTimeUpdated = true;
                                    }
                                    else if (valueToSet != fileModifiedTracking)
                                    {
                                        TransferAgent.LogForTest(string.Format("WARNING: New date value: {0:o} is older than current date value: {1:o}", valueToSet, fileModifiedTracking));
                                    }
                                }
                                else
                                {
                                    // Unparsable content leaves fileTimeUpdated false, so the file
                                    // keeps its text and the new value is not written.
                                    TransferAgent.LogForTest(string.Format("Problem parsing date time found in file. Value in file is: {0}", fileContents));
                                }
                        }
                        // The reading handle must be closed before the file is reopened with
                        // FileMode.Create, which truncates it.
                        stream.Close();
                    }


                    if (fileTimeUpdated)
                    {
                        using (var stream = appFolder.OpenFile(fileName, System.IO.FileMode.Create, System.IO.FileAccess.Write))
                        {
                            using (var sw = new System.IO.StreamWriter(stream))
                            {
                                // No trailing newline is written; the exact "o" parse with
                                // DateTimeStyles.None on the next read would reject trailing
                                // whitespace.
                                sw.Write(valueToSet.ToString("o"));
                            }
                            stream.Close();
                        }
                    }

                }
            }
            catch (IsolatedStorageException)
            {
                TransferAgent.LogForTest(string.Format("Open File Failure For Write"));
            }
            catch (System.IO.IOException)
            {
                TransferAgent.LogForTest(string.Format("Open File Failure For Write"));
            }
            finally
            {
                localMutex.ReleaseMutex();
            }


        }

        /// <summary>
        /// Unlike GetUserKey, a whitespace-only name is rejected here; the name is lowercased and
        /// stripped by UserDataFileRegex before filling the file name pattern.
        /// </summary>
        public static string GetUserUploadProgressTimeStampPath()
        {
            if (string.IsNullOrWhiteSpace(ServiceLocator.Get<ILockerSettings>().UserName))
            {
                throw new ArgumentNullException("UserName required for Upload Progress TimeStamp");
            }
            return string.Format(timeDateLocationFileName, UserDataFileRegex.Replace(ServiceLocator.Get<ILockerSettings>().UserName.ToLower(), string.Empty));
        }
        public static string GetForcedUpgradeCheckTimeStampPath()
        {
            if (string.IsNullOrWhiteSpace(ServiceLocator.Get<ILockerSettings>().UserName))
            {
                throw new ArgumentNullException("UserName required for Forced Upgrade Check TimeStamp");
            }
            // Same sanitizing as the upload path with another pattern: "User.Name-1" gives
            // "/lastForcedUpgradeCheck.username1.txt".
            return string.Format(lastForcedUpgradeCheckFileName, UserDataFileRegex.Replace(ServiceLocator.Get<ILockerSettings>().UserName.ToLower(), string.Empty));
        }
        //Set to False after 5 failures to upload an Easy upload with the same modification date. Automatically toggled to true on Login.
        private const string KeepPromptingForEasyUploadKey = "KeepPromptingForEasyUpload";
        /// <summary>
        /// Stored under the KeepPromptingForEasyUpload key; defaults to true when unset.
        /// </summary>
        public static bool RequireEasyUploadDecision
        {
            get { return (bool)(Get(KeepPromptingForEasyUploadKey, true)); }
            set { Set(KeepPromptingForEasyUploadKey, value); }
        }
        #endregion

        #region Common Getter and Setter for all settings

        /// <summary>
        /// The default goes to the store with the per-user key; the typed properties unbox the
        /// returned object directly, so a stored value of another type makes the cast throw.
        /// </summary>
        private static object Get(string key, object defaultValue = null)
        {
            string userKey = GetUserKey(key);
            return ServiceLocator.Get<ILockerSettings>().Get(userKey, defaultValue);
        }

        /// <summary>
        /// Appends the raw user name, not the sanitized form the files use: "EasyUploadEnabled" for
        /// "User.Name" becomes "EasyUploadEnabledUser.Name". Only a null or empty name throws.
        /// </summary>
        private static string GetUserKey(string key)
        {
            if (string.IsNullOrEmpty(ServiceLocator.Get<ILockerSettings>().UserName))
                throw new Exception(String.Format("UserName not defined: unable to retrieve key {0}", key));

            string userKey = key + ServiceLocator.Get<ILockerSettings>().UserName;
            return userKey;
        }

        /// <summary>
        /// Uses the same per-user key as Get, so a value set under one user name is not seen under
        /// another.
        /// </summary>
        private static void Set(string key, object value)
        {
            string userKey = GetUserKey(key);
            ServiceLocator.Get<ILockerSettings>().Set(userKey, value);
        }
        #endregion

        #region Easy Upload failure tracking

        /// <summary>
        /// Both failure-tracking values default to -1 when nothing is stored for the user.
        /// </summary>
        const string LastUploadLevelExceededKey = "LastUploadLevelExceeded";
        public static int LastUploadLevelExceeded
        {
            get { return (int)(Get(LastUploadLevelExceededKey, -1)); }
            set { Set(LastUploadLevelExceededKey, value); }
        }

        const string BeforeUploadUsagePercentageKey = "BeforeUploadUsagePercentage";
        public static int BeforeUploadUsagePercentage
        {
            get { return (int)(Get(BeforeUploadUsagePercentageKey, -1)); }
            set { Set(BeforeUploadUsagePercentageKey, value); }
        }

        #endregion
    }
}
