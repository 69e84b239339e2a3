/*
 * Reads and writes the shared RCS settings and config text files by copying string characters to
 * and from raw bytes in memory order, two bytes per char, with no encoding header. Settings access
 * is serialized through settingLock, but config reads are not locked. A missing file reads as an
 * empty string, which callers use to detect that no data exists.
 */
using System;
using System.IO;

namespace RcseObaEngineWrapper.Utils
{
    public class RcseSharedFilesHandler
    {
        private const String RCS_SETTING_FILE_SOURCE = "/Data/SharedData/OEM/Public/Rcse/rcse_settings.txt";
        private const String RCS_CONFIG_FILE_SOURCE = "/Data/SharedData/OEM/Public/Rcse/rcseconfig.txt";
        private const int SETTINGMAXFILESIZE = 10 * 1000;
        /// <summary>
        /// These are the paths the methods below actually use; being internal and not readonly,
        /// they can be pointed elsewhere.
        /// </summary>
        internal static string RcseConfigFileSource = "/Data/SharedData/OEM/Public/Rcse/rcseconfig.txt";
        internal static string RcseSettingsFileSource = "/Data/SharedData/OEM/Public/Rcse/rcse_settings.txt";

        private static object settingLock = new object();

        internal static bool SaveSettings(String settingDataStr)
        {
            RcseDebugger.LogWhen(RcseDebugger.LogTiming.Enter);

            bool success = true;

            lock (settingLock)
            {
                try
                {
                    // Create truncates an existing settings file, so each save replaces
                    // its previous contents.
                    using (FileStream stream = File.Open(RcseSettingsFileSource, FileMode.Create))
                    {
                        // Two bytes per char: for example, a 10-char string writes 20 bytes, and
                        // LoadSettings reverses this.
                        byte[] data = new byte[settingDataStr.Length * sizeof(char)];
                        Buffer.BlockCopy(settingDataStr.ToCharArray(), 0, data, 0, data.Length);
                        stream.Write(data, 0, data.Length);
                        stream.Flush();
                        success = true;
                    }
                }
                catch (Exception ex)
                {
                    // Any I/O failure is logged and reported as false, and StartAppModeIpc then
                    // skips starting the IPC.
                    RcseDebugger.Log("Failed:" + ex.ToString());
                    success = false;
                }
            }
            RcseDebugger.LogWhen(RcseDebugger.LogTiming.Exit);
            return success;
        }

        public static String LoadSettings()
        {
            RcseDebugger.LogWhen(RcseDebugger.LogTiming.Enter);
            String settingDataStr = String.Empty;

            lock (settingLock)
            {
                // Holding the same lock as SaveSettings means a read here can't overlap a save
                // made through that method.
                if (File.Exists(RcseSettingsFileSource))
                {
                    using (FileStream stream = File.Open(RcseSettingsFileSource, FileMode.Open))
                    {
                        settingDataStr = RcseSharedFilesHandler.SafeReadStringFromByteStream(stream);
                    }
                }
            }

            RcseDebugger.LogWhen(RcseDebugger.LogTiming.Exit);
            return settingDataStr;
        }

        internal static String LoadConfig()
        {
            RcseDebugger.LogWhen(RcseDebugger.LogTiming.Enter);
            String configData = String.Empty;
            if (File.Exists(RcseConfigFileSource))
            {
                using (FileStream stream = File.Open(RcseConfigFileSource, FileMode.Open))
                {
                    configData = RcseSharedFilesHandler.SafeReadStringFromByteStream(stream);
                }
            }
            RcseDebugger.LogWhen(RcseDebugger.LogTiming.Exit);
            return configData;
        }

        /// <summary>
        /// Reads the whole stream and reinterprets its bytes as chars. An odd byte count rounds the
        /// char count up: for example, 7 bytes give 4 chars, and the last char is only half filled,
        /// with the rest zero.
        /// </summary>
        internal static String SafeReadStringFromByteStream(FileStream stream)
        {
            byte[] data = new byte[stream.Length];
            stream.Read(data, 0, (int)stream.Length);
            int length = data.Length;
            int charCount = 0;
            int byteSize = sizeof(char);
            if (length % byteSize == 0)
            {
                charCount = (length / byteSize);
            }
            else
            {
                charCount = (length / byteSize) + 1;
            }
            
            char[] convertedMsg = new char[charCount];

            Buffer.BlockCopy(data, 0, convertedMsg, 0, length);
            String aMsg = new string(convertedMsg);
            
            return aMsg;
        }
    }
}
