/*
 * Holds the RCS configuration as a lazily loaded singleton. Instance creates it and reads the
 * shared config file through RcseSharedFilesHandler. The '#'-separated name/value text is parsed
 * into a ConfigData by reflection, and selected values are copied into private fields. For sizes,
 * group limits and chat lengths, the public properties replace a zero value with a default on
 * first read and log that it was missing. CheckSettings and CheckSettingsAsync reload the file and
 * overwrite the fields, which replaces any defaults applied earlier with whatever the new file
 * yields.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace RcseObaEngineWrapper.Utils
{
    public class RcseConfigReader
    {
        private const Int32 OPEN_EXISTING = 3;
        private const Int32 OPEN_ALWAYS = 4;

        /// <summary>
        /// Test-operator defaults in kilobytes, used by the file-transfer properties when Identity
        /// contains the test operator string.
        /// </summary>
        public const uint DefaultFileSizeErrorTest = 2 * 1024;
        public const uint DefaultFileSizeWarningTest = 512;

        /// <summary>
        /// Normal defaults in kilobytes; FTMaxSize turns 30720 into 31457280 bytes.
        /// </summary>
        public const uint DefaultFileSizeError = 30 * 1024;
        public const uint DefaultFileSizeWarning = 10 * 1024;

        public const uint KBToByteConversionFactor = 1024;

        public const uint DefaultMaxChatMessageSize = 1000;
        public string IMSI
        {
            get
            {
                return imsi;
            }
        }

        public string Identity
        {
            get
            {
                return identity;
            }
        }

        /// <summary>
        /// The stored value is in kilobytes and is converted to bytes on every read. When the
        /// loaded value is 0, the default is written back to the field, so the log line appears
        /// only on the first read after each load. For example, with no config and a normal
        /// identity the field becomes 30720 and the getter returns 31457280.
        /// </summary>
        public uint FTMaxSize
        {
            get
            {
                if (ftMaxSize == 0)
                {
                    if (Identity.Contains("testoperator.example"))
                    {
                        ftMaxSize = DefaultFileSizeErrorTest;
                    }
                    else
                    {
                        ftMaxSize = DefaultFileSizeError;
                    }
                    RcseDebugger.Log("FT Max file size not defined");
                }
                return ftMaxSize * KBToByteConversionFactor;
            }
        }

        /// <summary>
        /// Uses the same scheme as FTMaxSize: kilobytes are stored and bytes are returned, so the
        /// 10240 KB normal default becomes 10485760 bytes.
        /// </summary>
        public uint FTWarningSize
        {
            get
            {
                if (ftWarningSize == 0)
                {
                    if (Identity.Contains("testoperator.example"))
                    {
                        ftWarningSize = DefaultFileSizeWarningTest;
                    }
                    else
                    {
                        ftWarningSize = DefaultFileSizeWarning;
                    }
                    RcseDebugger.Log("FT Warning file size not defined");
                }
                return ftWarningSize * KBToByteConversionFactor;
            }
        }

        /// <summary>
        /// Unlike the file-transfer sizes, this value and its defaults are already in bytes and are
        /// returned as stored; the normal default is 31457280.
        /// </summary>
        public uint ISMaxSize
        {
            get
            {
                if (isMaxSize == 0)
                {
                    if (Identity.Contains("testoperator.example"))
                    {
                        isMaxSize = 2 * 1024 * 1024;
                    }
                    else
                    {
                        isMaxSize = 30 * 1024 * 1024;
                    }
                    RcseDebugger.Log("IS Max file size not defined");
                }
                return isMaxSize;
            }
        }

        /// <summary>
        /// Also in bytes; the normal default is 10485760 and the test one is 524288.
        /// </summary>
        public uint ISWarningSize
        {
            get
            {
                if (isWarningSize == 0)
                {
                    if (Identity.Contains("testoperator.example"))
                    {
                        isWarningSize = 512 * 1024;
                    }
                    else
                    {
                        isWarningSize = 10 * 1024 * 1024;
                    }
                    RcseDebugger.Log("IS Warning file size not defined");
                }
                return isWarningSize;
            }
        }

        public const uint DefaultMaxGroupSize = 10;

        /// <summary>
        /// Falls back to 10 members when the config left the value at 0.
        /// </summary>
        public uint MaxGroupSize
        {
            get
            {
                if (maxGroupSize == 0)
                {
                    RcseDebugger.Log("Max group size not defiend");
                    maxGroupSize = DefaultMaxGroupSize;
                }
                return maxGroupSize; ;
            }
        }

        /// <summary>
        /// A 0 left by LoadSettings, from a missing or unparsable value, becomes 1000 on first
        /// read. A configured 5000 arrives here already clipped to 2000.
        /// </summary>
        public uint MaxChatMessageSize
        {
            get
            {
                if (maxChatMessageSize == 0)
                {
                    RcseDebugger.Log("Max chat message size not defined");
                    maxChatMessageSize = (uint)DefaultMaxChatMessageSize;
                }
                return maxChatMessageSize;
            }
        }
            
        /// <summary>
        /// Uses the same clipping and fallback as MaxChatMessageSize, but for the one-to-many
        /// value.
        /// </summary>
        public uint MaxGroupChatMessageSize
        {
            get
            {
                if (maxGroupChatMessageSize == 0)
                {
                    RcseDebugger.Log("Max group chat message size not defined");
                    maxGroupChatMessageSize = (uint)DefaultMaxChatMessageSize;
                }
                return maxGroupChatMessageSize;
            }
        }

        public bool AutoAcceptGroupChat
        {
            get
            {
                return autoAcceptGroupChat;
            }
        }

        public bool AutoAcceptFileTransfer
        {
            get
            {
                return autoAcceptFileTransfer;
            }
        }

        public bool InstantMessagingCapabilityAlwaysOn
        {
            get
            {
                return instantMessagingCapabilityAlwaysOn;
            }
        }
        
        public bool StoreAndForwardWarningEnabled
        {
            get
            {
                return storeAndForwardWarningEnabled;
            }
        }

        public bool ServiceRestartSupported
        {
            get
            {
                return serviceRestartSupported;
            }
        }

        public string CurrentMwDllVersionInfo
        {
            get
            {
                return currentMwDllVersionInfo;
            }
        }

        /// <summary>
        /// Upper bound that LoadSettings applies to both chat message sizes, whatever the
        /// configured value.
        /// </summary>
        internal const uint maxChatMessageSizeByApp = 2000;
        
        /// <summary>
        /// Singleton storage, set by Instance before the first LoadSettings runs.
        /// </summary>
        internal static RcseConfigReader configReader;

        private ConfigData configData;

        internal bool LoadRealData;

        private string imsi = string.Empty;
        private string identity = string.Empty;
        private uint ftMaxSize;
        private uint ftWarningSize;
        internal uint isMaxSize;
        private uint isWarningSize;
        private uint maxGroupSize;
        private uint maxChatMessageSize;
        private uint maxGroupChatMessageSize;
        private bool autoAcceptGroupChat;
        private bool autoAcceptFileTransfer;
        internal bool instantMessagingCapabilityAlwaysOn;
        internal bool storeAndForwardWarningEnabled;
        internal bool serviceRestartSupported;
        internal string currentMwDllVersionInfo = string.Empty;

        private RcseConfigReader()
        {
            RcseDebugger.Log();
        }

        /// <summary>
        /// Returns the single shared reader, creating and loading it on the first call only. Later
        /// calls don't reload, so callers who want fresh values use CheckSettings.
        /// </summary>
        public static RcseConfigReader Instance()
        {
            if (configReader == null)
            {
                configReader = new RcseConfigReader();
                configReader.configData = new ConfigData();
                configReader.LoadSettings();
            }

            return configReader;
        }

        /// <summary>
        /// Reads the config file, or gets empty text if it is missing, then parses it and
        /// overwrites every cached field, including fields that property getters had defaulted.
        /// Numeric values become flags through DataToBoolean, where any nonzero value means true.
        /// </summary>
        internal void LoadSettings()
        {
            RcseDebugger.LogWhen(RcseDebugger.LogTiming.Enter);
            String configDataStr = string.Empty;
            configDataStr = LoadConfigStringFromFile();
            // NOTE: parsing is done in all cases to ensure that at least default values are set in absence of new configuration.
            configData = ConstructConfigDataFrom(configDataStr);
            imsi = configData.IMSI;
            identity = configData.Identity;
            autoAcceptGroupChat = DataToBoolean((uint)configData.RCS_AUTO_ACCEPT_GROUP_CHAT);
            autoAcceptFileTransfer = DataToBoolean((uint)configData.RCS_FT_AUTO_ACCEPT);
            ftMaxSize = (uint)configData.RCS_MAX_SIZE_FILE_TR;
            ftWarningSize = (uint)configData.RCS_FT_WARN_SIZE;
            isMaxSize = (uint)configData.RCS_MAX_SIZE_IMAGE_SHARE;
            isWarningSize = (uint)configData.RCS_MAX_SIZE_IMAGE_SHARE;
            // Config sizes above the app limit are clipped to 2000. A missing value gives
            // Min(2000, 0) = 0, which the getters later replace.
            maxChatMessageSize = Math.Min(maxChatMessageSizeByApp, ((uint)configData.RCS_MAX_SIZE_1_TO_1));
            maxGroupChatMessageSize = Math.Min(maxChatMessageSizeByApp, ((uint)configData.RCS_MAX_SIZE_1_TO_M));
            maxGroupSize = (uint)configData.max_adhoc_group_size;
            instantMessagingCapabilityAlwaysOn = DataToBoolean((uint)configData.im_cap_always_on);
            storeAndForwardWarningEnabled = DataToBoolean((uint)configData.RCS_IM_WARN_SF);
            serviceRestartSupported = DataToBoolean((uint)configData.SvcRestartSupported);
            currentMwDllVersionInfo = configData.MwDllFileVersion;
            RcseDebugger.LogWhen(RcseDebugger.LogTiming.Exit);
        }

        /// <summary>
        /// Queues a thread-pool item whose only job is to post LoadSettings back onto the UI
        /// dispatcher, so the reload itself runs on the dispatcher thread. Any exception there is
        /// logged and swallowed, whereas CheckSettings lets it propagate to the caller.
        /// </summary>
        public void CheckSettingsAsync()
        {
            RcseDebugger.Log();
            System.Threading.ThreadPool.QueueUserWorkItem((Object param) =>
            {
                System.Windows.Deployment.Current.Dispatcher.BeginInvoke(() =>
                {
                    RcseDebugger.Log("Do async settings loading");
                    try
                    {
                        LoadSettings();
                    }
                    catch (Exception)
                    {
                        RcseDebugger.Log("Failed to load settings!!");
                    }
                });
            }, null);
        }

        public void CheckSettings()
        {
            RcseDebugger.Log();
            LoadSettings();
        }

        private bool DataToBoolean(uint data)
        {
            RcseDebugger.Log();
            if (data == 0)
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// Returns an empty string when the shared config file doesn't exist.
        /// </summary>
        internal String LoadConfigStringFromFile()
        {
            RcseDebugger.LogWhen(RcseDebugger.LogTiming.Enter);
            String configDataStr = RcseSharedFilesHandler.LoadConfig();
            RcseDebugger.LogWhen(RcseDebugger.LogTiming.Exit);
            return configDataStr;
        }

        /// <summary>
        /// Expects alternating name and value tokens separated by '#', with names matching public
        /// ConfigData fields. 'RCS.' is rewritten to 'RCS_' first so those names can match field
        /// names, which can't contain dots. Only uint and string fields are filled; unknown names,
        /// unparsable values and other field types leave the ConfigData default. Empty input yields
        /// a single empty token, which matches nothing, so a default ConfigData is returned.
        /// </summary>
        internal ConfigData ConstructConfigDataFrom(string configDataStr)
        {
            RcseDebugger.LogWhen(RcseDebugger.LogTiming.Enter);
            configDataStr = configDataStr.Replace("RCS.", "RCS_");
            ConfigData configData = new ConfigData();
            // For example, 'RCS.MAX_SIZE_1_TO_1#900#' becomes the tokens RCS_MAX_SIZE_1_TO_1 and
            // 900, plus an empty trailing token.
            String[] fields = configDataStr.Split('#');
            System.Collections.IEnumerator fieldEnumerator = fields.GetEnumerator();
            while (fieldEnumerator.MoveNext() && fieldEnumerator.Current != null)
            {
                // A token that names no field consumes only itself, so the token after an unknown
                // name is then tried as a name.
                FieldInfo fieldInfo = typeof(ConfigData).GetField((String)fieldEnumerator.Current);
                if (fieldInfo != null)
                {
                    // A name that is the last token has no value and is skipped.
                    if (fieldEnumerator.MoveNext())
                    {
                        try
                        {
                            if (fieldInfo.FieldType.Equals(typeof(uint)))
                            {
                                // uint.Parse throws on empty, negative or too-large text, and the
                                // catch below leaves the field at its default.
                                uint data = uint.Parse((String)fieldEnumerator.Current);
                                fieldInfo.SetValue(configData, data);
                            }
                            else if (fieldInfo.FieldType.Equals(typeof(string)))
                            {
                                fieldInfo.SetValue(configData, (String)fieldEnumerator.Current);
                            }
                        }
                        catch (Exception)
                        {
                        }
                        RcseDebugger.Log(fieldInfo.Name + ": " + fieldInfo.GetValue(configData));
                    }
                }
            }
            RcseDebugger.LogWhen(RcseDebugger.LogTiming.Exit);
            return configData;
        }
    }
}
