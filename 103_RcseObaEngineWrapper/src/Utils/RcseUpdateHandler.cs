/*
 * Decides whether the operator configuration shipped in the app package is newer than the copy in
 * the shared RCSe directory, and copies config files between directories. The static constructor
 * sets ConfigInstallDir to the package's RcseServiceCfg folder before any member runs.
 * IsFirstStart compares the version numbers that ConfigVersion reads from the first line of each
 * version file. SetupOperatorSpecifigConfig copies matching config files plus the version file;
 * when it copies from ConfigInstallDir to AppAndServiceSharedDir, a later IsFirstStart then sees
 * equal versions.
 */
using System;
using System.IO;

namespace RcseObaEngineWrapper.Utils
{
    internal static class RcseUpdateHandler
    {
        public static string ConfigInstallDir = string.Empty;
        private static string configVersionFile = "rcsesvcversioninfo.txt";
        internal static string configServiceDllVersionFile = "rcsedllversioninfo.txt";

        internal static string AppAndServiceSharedDir = "\\Data\\SharedData\\OEM\\Public\\Rcse\\";
        internal static string AutoConfigFilePattern = "cfg_ac_*";

        static RcseUpdateHandler()
        {
            RcseDebugger.Log();

            // The trailing backslash matters because file names are appended by plain
            // concatenation.
            ConfigInstallDir = Windows.ApplicationModel.Package.Current.InstalledLocation.Path + "\\RcseServiceCfg\\";
            RcseDebugger.Log("Curr installation dir:" + ConfigInstallDir);

        }
        /// <summary>
        /// Returns true when the package version is missing or not positive, when the shared
        /// version can't be read, or when the package version is higher. Example: package 3 and
        /// shared 2 give true, and 3 and 3 give false. Package 0 skips the shared read, sets -1 and
        /// gives true.
        /// </summary>
        internal static bool IsFirstStart()
        {
            bool isFirstStart = false;
            int receivedCfgVersion = ConfigVersion(ConfigInstallDir + configVersionFile);
            int installedCfgVersion =
                (receivedCfgVersion > 0
                ? ConfigVersion(AppAndServiceSharedDir + configVersionFile)
                : -1);

            RcseDebugger.Log("appCfgVersion=" + receivedCfgVersion
                + ", svcCfgVersion=" + installedCfgVersion);

            isFirstStart = (receivedCfgVersion == -1
                || installedCfgVersion == -1
                || receivedCfgVersion > installedCfgVersion);

            return isFirstStart;
        }
        /// <summary>
        /// Returns the integer on the file's first line, or -1 if the file can't be opened or the
        /// line isn't a number. An empty file gives 0, because Convert.ToInt32 maps null to 0.
        /// </summary>
        internal static int ConfigVersion(string sourcePath)
        {
            int version = -1;

            RcseDebugger.Log("About to read config version from " + sourcePath);
            try
            {
                TextReader tr = File.OpenText(sourcePath);
                version = Convert.ToInt32(tr.ReadLine());
                tr.Close();
            }
            catch (System.Exception)
            {
                RcseDebugger.Log("Exception: Couldn't read version");
            }

            RcseDebugger.Log("version is " + version);
            return version;
        }
        /// <summary>
        /// Copies files matching pattern from sourcePath to destPath, overwriting, and returns how
        /// many were copied. Both paths must end in a separator, since names are joined by
        /// concatenation. With synchronize, matching destination files are deleted first, and a
        /// listing or delete failure returns 0 before anything is copied.
        /// </summary>
        internal static int SetupOperatorSpecifigConfig(string sourcePath, string destPath, string pattern, bool synchronize)
        {
            int cpyFileCounter = 0;

            RcseDebugger.Log("About to copy config files from " + sourcePath + " to " + destPath);
            RcseDebugger.Log("Sync= " + synchronize + ", pattern=" + pattern);

            RcseDebugger.Log("Getting source files");
            string[] sourceFiles;
            try
            {
                sourceFiles = Directory.GetFiles(sourcePath, pattern);
                RcseDebugger.Log("Found " + sourceFiles.Length + " files");
            }
            catch (Exception)
            {
                RcseDebugger.Log("Exception: Couldn't get source files");
                return 0;
            }

            if (synchronize)
            {
                RcseDebugger.Log("Deleting old files from destination dir");

                try
                {
                    string[] destFiles = Directory.GetFiles(destPath, pattern);
                    RcseDebugger.Log("Found " + destFiles.Length + " files to be deleted");

                    foreach (string destFile in destFiles)
                    {
                        RcseDebugger.Log("Deleting " + destFile);
                        File.Delete(destFile);
                    }
                }

                catch (Exception)
                {
                    RcseDebugger.Log("Exception: Couldn't delete file(s)");
                    return 0;
                }
            }

            try
            {
                RcseDebugger.Log("Copying new files to destination dir");

                foreach (string filePath in sourceFiles)
                {
                    RcseDebugger.Log("Copying file " + filePath + " to " + destPath);
                    // If a copy fails midway, the counter keeps the files already copied, and the
                    // version file is not copied.
                    File.Copy(filePath, destPath + Path.GetFileName(filePath), true);
                    ++cpyFileCounter;
                }

                // only  store version if at least one operator cfg file was copied
                if (sourceFiles.Length > 0)
                {
                    RcseDebugger.Log("Copying version info" + sourcePath + configVersionFile + " to " + destPath + configVersionFile);
                    File.Copy(sourcePath + configVersionFile, destPath + configVersionFile, true);
                }
            }
            catch (System.Exception)
            {
                RcseDebugger.Log("Exception: Couldn't copy file(s)");
            }

            return cpyFileCounter;
        }
    }
}
