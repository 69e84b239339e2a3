/*
 * Keeps RCSe activation state and service events in files under a shared directory, tracks handled
 * EUC message ids in memory, and wraps isolated-storage application settings. Activation state per
 * IMSI lives in a sentinel file whose first line holds 0 (started) or 1 (completed). The file's
 * presence alone means activation has started, and deleting it resets that IMSI. Selected IPC
 * commands are appended to a per-IMSI events file, with the IMSI taken from RcseConfigReader. Each
 * file operation catches its own exceptions and reports failure through a false return or a log
 * line.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.IsolatedStorage;

namespace RcseObaEngineWrapper.Utils
{
    public static class RcseStoreUtils
    {
        /// <summary>
        /// Values are written as their integers, so 0 and 1 are part of the file format that
        /// HasHandledActivationForIMSI reads back.
        /// </summary>
        internal enum StoredActivationState
        {
            ActivationStarted = 0,
            ActivationCompleted = 1
        }

        /// <summary>
        /// Returns true only when the sentinel file exists and its first line parses to 1. A
        /// missing file, a 0, or an unreadable or non-numeric line all give false, because the
        /// exception is swallowed.
        /// </summary>
        public static bool HasHandledActivationForIMSI(string imsi)
        {
            if (string.IsNullOrEmpty(imsi))
            {
                return false;
            }

            bool hasHandled = false;

            string sentinelFile = ImsiSpecificActivationFileName(imsi);

            if (File.Exists(sentinelFile))
            {
                try
                {
                    using (var fileStream = File.OpenText(sentinelFile))
                    {
                        int fileActivationState = Convert.ToInt32(fileStream.ReadLine());
                        hasHandled = (fileActivationState == (int)StoredActivationState.ActivationCompleted);
                    }
                }
                catch (Exception)
                {
                    
                }
            }

            return hasHandled;
        }

        /// <summary>
        /// Reports both started and completed activation as started, because either state leaves
        /// the sentinel file in place.
        /// </summary>
        public static bool HasStartedActivationForIMSI(string imsi)
        {
            if (string.IsNullOrEmpty(imsi))
            {
                return false;
            }

            string sentinelFile = ImsiSpecificActivationFileName(imsi);

            return File.Exists(sentinelFile);
        }

        /// <summary>
        /// Returns false on a null or empty IMSI or when the file can't be written. An existing
        /// completed state is overwritten with 0.
        /// </summary>
        public static bool SetActivationStartedForIMSI(string imsi)
        {
            RcseDebugger.Log("Set activation started for IMSI:" + imsi);

            bool success = SetActivationStateForIMSI(imsi, StoredActivationState.ActivationStarted);
            return success;
        }

        /// <summary>
        /// True records completion (1) in the sentinel file and ignores the write result. False
        /// deletes the file, so HasStartedActivationForIMSI and HasHandledActivationForIMSI both
        /// report false afterwards.
        /// </summary>
        public static void SetActivationHandledForIMSI(string imsi, bool isActivated)
        {
            RcseDebugger.Log("Set activation handled:" + isActivated + " for IMSI:" + imsi);

            if (string.IsNullOrEmpty(imsi))
            {
                return;
            }

            try
            {
                if (isActivated)
                {
                    SetActivationStateForIMSI(imsi, StoredActivationState.ActivationCompleted);
                    return;
                }

                string sentinelFile = ImsiSpecificActivationFileName(imsi);
                if (File.Exists(sentinelFile))
                {
                    File.Delete(sentinelFile);
                }
            }
            catch (Exception e)
            {
                RcseDebugger.Log("Failed to set activation:" + e);
            }
        }

        private static bool SetActivationStateForIMSI(string imsi, StoredActivationState activationState)
        {
            bool storeOk = false;
            if (string.IsNullOrEmpty(imsi))
            {
                return storeOk;
            }

            string sentinelFile = ImsiSpecificActivationFileName(imsi);

            try
            {
                // File.CreateText truncates an existing file, so each write replaces the previous
                // state line.
                using (StreamWriter sw = File.CreateText(sentinelFile))
                {
                    sw.WriteLine(((int)activationState).ToString());
                    storeOk = true;
                }
            }
            catch (Exception e)
            {
                RcseDebugger.Log("Failed to set activation:" + e);
            }

            return storeOk;
        }


        internal static string AppAndServiceSharedDir = "\\Data\\SharedData\\OEM\\Public\\Rcse\\";
        internal static string serviceActivationViaObaFileNameFormat = "{0}_RcseObaActivated.txt";

        /// <summary>
        /// Builds the path by plain concatenation. For example, IMSI 123 gives
        /// \Data\SharedData\OEM\Public\Rcse\123_RcseObaActivated.txt.
        /// </summary>
        public static string ImsiSpecificActivationFileName(string imsi)
        {
            string commonActivationSentinelFile =
                AppAndServiceSharedDir + string.Format(serviceActivationViaObaFileNameFormat, imsi);

            return commonActivationSentinelFile;
        }

        /// <summary>
        /// Appends ipcData as one line to &lt;IMSI&gt;_events.txt in the shared directory, only for
        /// the command ids listed in the switch and only when ipcData is non-null. Returns true
        /// only if the line was written.
        /// </summary>
        public static bool StoreIpcDataToEventsFile(int commandId, string ipcData)
        {
            RcseDebugger.Log();
            bool dataSavedToEventsFile = false;

            bool storeIpcDataToAppInstanceBootEventFile = false;
            // Each case is written as an offset of 45; for instance, 6 + 45 matches id 51. Any
            // other id leaves the flag false, and nothing is stored.
            switch (commandId)
            {
                case (6 + 45):
                case (8 + 45):
                case (10 + 45):
                case (11 + 45):
                case (13 + 45):
                case (14 + 45):
                case (16 + 45):
                case (17 + 45):
                case (21 + 45):
                case (22 + 45):
                case (23 + 45):
                case (25 + 45):
                case (28 + 45):
                case (29 + 45):
                case (30 + 45):
                case (31 + 45):
                case (32 + 45):
                case (33 + 45):
                case (34 + 45):
                case (37 + 45):
                case (43 + 45):
                case (44 + 45):
                case (46 + 45):
                case (47 + 45):
                case (48 + 45):
                case (50 + 45):
                    storeIpcDataToAppInstanceBootEventFile = true;
                    break;
            }

            if (storeIpcDataToAppInstanceBootEventFile == true
                && ipcData != null)
            {
                // The events file name uses whatever IMSI the config reader holds after
                // CheckSettings runs. An empty IMSI gives a file named _events.txt.
                RcseConfigReader.Instance().CheckSettings();
                string currImsi = RcseConfigReader.Instance().IMSI;

                // sentinel filename contains the IMSI for the current plugin
                string appInstanceEventsFilename = AppAndServiceSharedDir + currImsi + "_events.txt";

                RcseDebugger.Log("Save to file:" + appInstanceEventsFilename);

                try
                {
                    // stream needs to be closed to be flushed, otherwise the service won't be able to open for read to read events - using
                    using (StreamWriter sw = new StreamWriter(appInstanceEventsFilename, true))
                    {
                        sw.WriteLine(ipcData);
                        sw.Flush();
                        dataSavedToEventsFile = true;
                    }
                }
                catch (System.Exception e)
                {
                    RcseDebugger.Log("Couldn't store ipc to bg events file:" + e);
                }
            }

            return dataSavedToEventsFile;
        }


        /// <summary>
        /// Static in-memory list: entries live only as long as the process and are never removed
        /// here, so an id stays handled until restart.
        /// </summary>
        internal static List<string> currentlyHandledEUCids = new List<string>();

        public static bool IsAlreadyHandledEUC(string eucMessageId)
        {
            bool alreadyHandled = (currentlyHandledEUCids.IndexOf(eucMessageId) != -1);
            return alreadyHandled;
        }

        /// <summary>
        /// Adds without checking, so calling it twice stores the id twice.
        /// </summary>
        public static void SetHandledEUC(string eucMessageId)
        {
            currentlyHandledEUCids.Add(eucMessageId);
        }        

        /// <summary>
        /// Saves only when Remove reports that the key existed.
        /// </summary>
        public static void RemoveAppSettingVal(string keyName)
        {
            IsolatedStorageSettings appSettings = IsolatedStorageSettings.ApplicationSettings;

            if (appSettings != null && appSettings.Remove(keyName))
            {
                appSettings.Save();
            }
        }

        /// <summary>
        /// Overwrites an existing key or adds a new one, then saves storage on every call.
        /// </summary>
        public static void SetAppSettingVal<T>(string keyName, T val)
        {
            IsolatedStorageSettings appSettings = IsolatedStorageSettings.ApplicationSettings;

            if (appSettings != null)
            {
                if (appSettings.Contains(keyName))
                {
                    appSettings[keyName] = val;
                }
                else
                {
                    appSettings.Add(keyName, val);
                }
                appSettings.Save();
            }
        }

        /// <summary>
        /// On a missing key, keyVal is left untouched and false is returned. A stored value of
        /// another type makes the cast throw InvalidCastException.
        /// </summary>
        public static bool GetAppSettingVal<T>(string keyName, ref T keyVal)
        {
            bool valueOk = false;

            IsolatedStorageSettings appSettings = IsolatedStorageSettings.ApplicationSettings;
            if (appSettings != null && appSettings.Contains(keyName))
            {
                keyVal = (T)appSettings[keyName];
                valueOk = true;
            }

            return valueOk;
        }
    }
}
