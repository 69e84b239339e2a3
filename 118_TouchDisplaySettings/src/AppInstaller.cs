/*
 * Installs the app packages bundled with this app and copies a bundled color data file into a
 * shared system folder. InstallApps picks each bundled source folder and calls Install, which uses
 * CopyFiles to copy the renamed package files into a fixed cache folder. For each provisioning
 * file found there, Install has GetAppInfo read the package details and hands them to
 * InstallationManager.AddPackageAsync. The completion callback logs the outcome and deletes the
 * cache folder. CopyColorData stands apart and shares only CopyFile with the install path; the
 * static FilePath holds the source folder of the install in progress.
 */
using System;
using System.IO;
using System.Linq;
using System.Xml.Linq;
using Nokia.Analytics;
using Windows.Foundation;
using Windows.Phone.Management.Deployment;
using Windows.Storage;

namespace TouchDisplaySettings
{
    /// <summary>
    /// Installer class for embedded apps.
    /// </summary>
    class AppInstaller
    {
        /// <summary>
        /// Cache folders that Install copies into and then reads back from; the completion callback
        /// of each package install deletes the whole folder.
        /// </summary>
        private const string touchSettingsInstallCache = @"C:\\Data\\SharedData\\Oem\\Public\\Nokia\EmbeddedApps\TouchSettings";
        private const string glanceSettingsInstallCache = @"C:\\Data\\SharedData\\Oem\\Public\\Nokia\EmbeddedApps\StandbySettings";
        private const string colorDataTargetDirectory = @"C:\\Data\\SharedData\\Oem\\Public\\Display";
        private const string colorDataFileName = @"ColorData.bin";
        /// <summary>
        /// Relative to the package install location; InstallApps combines these with
        /// Package.Current.InstalledLocation.Path to get the source folders.
        /// </summary>
        private const string EmbeddedAppLocation = @"Assets\EmbeddedApps\Touch";
        private const string GlanceAppLocation = @"Assets\EmbeddedApps\Glance";
        /// <summary>
        /// XML names that GetAppInfo matches when reading a provisioning file: a parm element, its
        /// characteristic parent with a type attribute, and the parm's value attribute.
        /// </summary>
        private const string Characteristic = "characteristic";
        private const string Parm = "parm";
        private const string Type = "type";
        private const string Value = "value";
        /// <summary>
        /// Set by InstallApps to the source folder of the install in progress, and read by
        /// GetAppInfo only when it is called without a destination path.
        /// </summary>
        private static string FilePath;

        /// <summary>
        /// Installs Display Settings embedded apps.
        /// </summary>
        public static void InstallApps()
        {
            // The standby package is installed only when the library reports that feature; the
            // touch package below is installed on every call, after the standby one when both
            // apply.
            if (App.DisplaySettingsClient.IsFeatureSupported(DisplaySettingsLibrary.DisplaySettingsFeature.EmbeddedAppStandbySettings))
            {
                FilePath = Path.Combine(Windows.ApplicationModel.Package.Current.InstalledLocation.Path, GlanceAppLocation);
                Logging.LogInfo("AppInstaller.InstallApps(): starting glance install.");
                Install(FilePath, glanceSettingsInstallCache);
            }

            FilePath = Path.Combine(Windows.ApplicationModel.Package.Current.InstalledLocation.Path, EmbeddedAppLocation);
            Logging.LogInfo("AppInstaller.InstallApps(): starting touch install.");
            Install(FilePath, touchSettingsInstallCache);
        }


        /// <summary>
        /// Copies ColorData.bin.
        /// </summary>
        public static void CopyColorData()
        {
            Logging.LogInfo("AppInstaller.CopyColorData().");
            FileInfo colorDataFileInfo = null;
            // Find color data file.
            try
            {
                // Constructing a FileInfo does not open the file, so failures here come from the
                // path lookup; Exists is checked separately below.
                string dir = Windows.ApplicationModel.Package.Current.InstalledLocation.Path;
                string filePath = System.IO.Path.Combine(dir, colorDataFileName);

                // Will return file info also if user doesn't have access to the file.
                colorDataFileInfo = new FileInfo(filePath);
            }
            catch (Exception ex)
            {
                Logging.LogError("AppInstaller.CopyColorData(). Failed to get color data file info.", ex);
            }

            // Copy file to target directory if it exists and if directory is accessible.
            if (colorDataFileInfo != null && colorDataFileInfo.Exists)
            {
                if (!Directory.Exists(colorDataTargetDirectory))
                {
                    Logging.LogInfo("AppInstaller.CopyColorData(). Target directory does not exist, creating directory.");
                    try
                    {
                        Directory.CreateDirectory(colorDataTargetDirectory);

                    }
                    catch (Exception ex)
                    {
                        Logging.LogError("AppInstaller.CopyColorData(). Target directory does not exist, failed to create target directory.", ex);
                    }
                }

                // Existence is checked again after the create attempt, so a failed CreateDirectory
                // ends in the error log below instead of a copy attempt.
                if (Directory.Exists(colorDataTargetDirectory))
                {
                    Logging.LogInfo("AppInstaller.CopyColorData(). Target directory does exists, copying file.");
                    // CopyFile uses File.Create, so an existing ColorData.bin in the target is
                    // overwritten on each call.
                    CopyFile(colorDataFileInfo.FullName, Path.Combine(colorDataTargetDirectory, colorDataFileName));
                }
                else
                {
                    Logging.LogError("AppInstaller.CopyColorData(). Target directory does not exist, failed to create target directory.");
                }
            }
            else
            {
                Logging.LogError("AppInstaller.CopyColorData(). No color data file found in the application directory.");
            }
        }

        /// <summary>
        /// Installs the app to the defined cache directory.
        /// </summary>
        private static void Install(string sourcePath, string destinationPath)
        {
            string[] files;
            AppInstallInfo appInstallInfo;
            IAsyncOperationWithProgress<PackageInstallResult, uint> appInstallProgress;

            // sourcePath =  path to app *.ta1, *.ta2 and *.ta3 files
            // destinationPath = CURRENTLY PROVISIONED .provxml & contents, used if new .provxml contains Content string with "INSTALL_AND_UPDATE"
            if (Directory.Exists(sourcePath))
            {
                // Files already in the cache are not copied again, so the provisioning files
                // enumerated next may include ones left there by an earlier run.
                CopyFiles(sourcePath, destinationPath);
                // Only the top level of the cache is read, and the extension test below is
                // case-sensitive, so a file named with ".PROVXML" is skipped.
                files = Directory.GetFiles(destinationPath);
                foreach (var file in files)
                {
                    // Process only .provxml files
                    if (Path.GetExtension(file) == ".provxml")
                    {
                        appInstallInfo = GetAppInfo(file, destinationPath);
                        if (appInstallInfo != null)
                        {
                            try
                            {
                                // pkg_name.xml needs to be pased to the uriSource
                                appInstallProgress = InstallationManager.AddPackageAsync(
                                    appInstallInfo.Title,
                                    appInstallInfo.SourceLocation,
                                    appInstallInfo.InstanceId,
                                    appInstallInfo.OfferId,
                                    appInstallInfo.License);

                                // This callback runs later, after Install has returned, so the
                                // try/catch around it does not cover exceptions raised inside it.
                                appInstallProgress.Completed = delegate(
                                            IAsyncOperationWithProgress<PackageInstallResult, uint> completeInfo,
                                            AsyncStatus status)
                                {
                                    var customParameters = new AnalyticsCustomParameters();
                                    // GetResults is called before the status is examined, so the
                                    // product id is read for every status, errors included.
                                    customParameters.Add("ProductId", completeInfo.GetResults().ProductId);
                                    // Only Started, Completed and Error are logged; any other
                                    // status goes straight to the folder delete.
                                    switch (status)
                                    {
                                        // AsyncStatus != ApplicationInstallResult results
                                        case AsyncStatus.Started:
                                            Logging.LogInfo("AppInstaller.Install(): application installation started.");
                                            App.Analytics.Logging.LogDomainActivity("AppInstall", "AppInstall start", customParameters);
                                            break;
                                        case AsyncStatus.Completed:
                                            Logging.LogInfo("AppInstaller.Install(): application installation completed.");
                                            App.Analytics.Logging.LogDomainActivity("AppInstall", "AppInstall completed", customParameters);
                                            break;
                                        case AsyncStatus.Error:
                                            Logging.LogError("AppInstaller.Install(): application installation completed with an error.");
                                            customParameters.Add("Exception", "InstallationManager.AddPackageAsync error");
                                            App.Analytics.Logging.LogError("AppInstall", "AppInstall exception", customParameters);
                                            break;
                                    }

                                    // The whole cache folder is deleted recursively when this
                                    // package's operation finishes, so the next InstallApps call
                                    // copies every file afresh.
                                    Directory.Delete(destinationPath, true);
                                };
                            }
                            catch (Exception ex)
                            {
                                Logging.LogError("AppInstaller.Install(): application installation failed.", ex);
                                App.Analytics.Logging.LogError("AppInstall", "AppInstall exception " + ex.ToString());
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Returns the result for the last file processed, not for all of them. Example: if A.ta1
        /// copies and B.ta2 then fails, the result is false; if the last file already exists in the
        /// destination, the result is true. It stays false when the source folder is empty or when
        /// no file has a known extension.
        /// </summary>
        private static bool CopyFiles(string sourcePath, string destinationPath)
        {
            Logging.LogInfo("AppInstaller.CopyFiles(): started file copy.");
            bool success = false;

            string[] files = Directory.GetFiles(sourcePath);

            if (files.Length > 0)
            {
                Logging.LogInfo("AppInstaller.CopyFiles(): files found.");

                bool directoryExists = Directory.Exists(destinationPath);
                if (!directoryExists)
                {
                    Logging.LogInfo("AppInstaller.CopyFiles(): destination directory does not exist, create destination directory.");

                    // CreateDirectory throws rather than returning on failure, and no handler is
                    // present here, so that exception reaches the caller.
                    DirectoryInfo dirInfo = Directory.CreateDirectory(destinationPath);
                    if (dirInfo.Exists)
                    {
                        directoryExists = true;
                        Logging.LogInfo("AppInstaller.CopyFiles(): destination directory creation succeeded.");
                    }
                    else
                    {
                        Logging.LogError("AppInstaller.CopyFiles(): failed to create destination directory: " + destinationPath);
                    }
                }

                if (directoryExists)
                {
                    // copy all files to a fixed cache directory (provxml, exe, xml)
                    foreach (var sourceFile in files)
                    {
                        // The three packaged extensions map to install extensions by swapping the
                        // suffix, e.g. "Game.ta1" becomes "Game.xap", "Game.ta2" becomes
                        // "Game.xml" and "Game.ta3" becomes "Game.provxml". The comparison is
                        // ordinal and case-sensitive.
                        string srcFile = sourceFile;
                        string fileNameWithoutExtension = Path.GetFileNameWithoutExtension(srcFile);
                        string fileExtension = Path.GetExtension(srcFile);

                        if (System.String.Equals(@".ta1", fileExtension))
                        {
                            fileNameWithoutExtension = fileNameWithoutExtension + @".xap";
                        }
                        else if (System.String.Equals(@".ta2", fileExtension))
                        {
                            fileNameWithoutExtension = fileNameWithoutExtension + @".xml";
                        }
                        else if (System.String.Equals(@".ta3", fileExtension))
                        {
                            fileNameWithoutExtension = fileNameWithoutExtension + @".provxml";
                        }
                        else
                        {
                            Logging.LogWarning("AppInstaller.CopyFiles(): non-application installation file: " + sourceFile);
                            continue;
                        }

                        string dstFile = System.IO.Path.Combine(destinationPath, fileNameWithoutExtension);
                        // An existing destination file is kept and counted as a success, so a
                        // stale file in the cache is not replaced by a newer source.
                        if (!File.Exists(dstFile))
                        {
                            success = CopyFile(srcFile, dstFile);
                            Logging.LogInfo("AppInstaller.CopyFiles(): file copied, result: " + success);
                        }
                        else
                        {
                            Logging.LogWarning("AppInstaller.CopyFiles(): file already exists in destination: " + dstFile);
                            success = true;
                        }
                    }
                }
            }
            else
            {
                Logging.LogWarning("AppInstaller.CopyFiles(): no files in source directory: " + sourcePath);
            }

            return success;
        }

        /// <summary>
        /// Copies in 1024-byte chunks and returns true only if at least one byte was written. An
        /// empty source still creates an empty destination but returns false. Any I/O exception is
        /// logged and also gives false.
        /// </summary>
        private static bool CopyFile(string src, string dst)
        {
            bool success = false;
            try
            {
                using (var srcStream = File.OpenRead(src))
                using (var dstStream = File.Create(dst))
                {
                    var bytes = new byte[1024];
                    int read;
                    while ((read = srcStream.Read(bytes, 0, 1024)) > 0)
                    {
                        dstStream.Write(bytes, 0, read);
                        // Set inside the loop, so success means that at least one chunk was
                        // written.
                        success = true;
                    }

                    dstStream.Flush();
                    Logging.LogInfo("AppInstaller.CopyFile(): finished file copy.");
                }
            }
            catch (Exception ex)
            {
                Logging.LogError("AppInstaller.CopyFile(): file copy failed.", ex);
                success = false;
            }

            return success;
        }

        /// <summary>
        /// Goes through the soft reset information and collects install information for the app.
        /// </summary>
        /// <param name="provFile">Application provisioning file.</param>
        /// <returns>Application install information.</returns>
        private static AppInstallInfo GetAppInfo(string provFile, string destinationPath = null)
        {
            // Stays null unless a matching parm is found, and only the last matching parm in
            // document order is kept, because each match overwrites the previous one.
            AppInstallInfo appInstallInfo = null;

            // If the provisioning file exists.
            if (!string.IsNullOrWhiteSpace(provFile))
            {
                FileStream provFileStream = null;

                // Try to parse the provisioning information.
                try
                {
                    Logging.LogInfo("AppInstaller.GetAppInfo(): started provisioning file parsing.");
                    provFileStream = new FileStream(provFile, FileMode.Open, FileAccess.Read, FileShare.Read);
                    XElement doc = XElement.Load(provFileStream);

                    // Descendants matches on the unqualified name "parm", so it finds parm
                    // elements only when they are in no XML namespace.
                    var parms = from node in doc.Descendants(Parm) select node;

                    // Go through all the parameters.
                    foreach (var parmElement in from parmElement in parms where parmElement != null select parmElement)
                    {
                        // Get the parent.
                        XElement parent = parmElement.Parent;

                        // If parent element exists.
                        string parentType = null;

                        // A parm counts only if its direct parent is a characteristic element
                        // carrying a type attribute. The upper-cased type is used only to test
                        // that the attribute is present, not to pick which characteristic applies.
                        if (parent != null && parent.Name == Characteristic)
                        {
                            // Get the type attribute.
                            var typeAttr = parent.Attribute(Type);

                            // If the type attribute exists.
                            if (typeAttr != null)
                            {
                                parentType = typeAttr.Value.ToUpper();
                            }
                        }

                        // Get the value attribute.
                        var valueAttr = parmElement.Attribute(Value);

                        // If the value attribute exists.
                        if (valueAttr != null && parentType != null)
                        {
                            // Split the app installation parameters.
                            var parts = valueAttr.Value.Split(';');

                            // If all the parameters are there.
                            if (parts.Length == 5)
                            {
                                // A null destination builds paths under the static FilePath. Both
                                // branches drop any folder from parts[0] and parts[1] with
                                // GetFileName and keep only the file name.
                                if (destinationPath == null)
                                {
                                    // The value holds five ';'-separated fields, and only the
                                    // first four are read. Example:
                                    // "x\\App.xap;x\\Lic.xml;Id.x;Offer;Z" with destination D
                                    // gives title "Id", source D\\App.xap, instance "Id.x", offer
                                    // "Offer", license D\\Lic.xml.
                                    appInstallInfo = new AppInstallInfo(
                                        Path.GetFileNameWithoutExtension(parts[2]),
                                        new Uri(Path.Combine(FilePath, Path.GetFileName(parts[0])), UriKind.RelativeOrAbsolute),
                                        parts[2],
                                        parts[3],
                                        new Uri(Path.Combine(FilePath, Path.GetFileName(parts[1])), UriKind.RelativeOrAbsolute));

                                    // FilePath = Assets\EmbeddedApps\Touch etc

                                    Logging.LogInfo("AppInstaller.GetAppInfo(): provisioning file parsing complete, destination path as in .provxml.");
                                }
                                else
                                {
                                    appInstallInfo = new AppInstallInfo(
                                      Path.GetFileNameWithoutExtension(parts[2]),
                                      new Uri(Path.Combine(destinationPath, Path.GetFileName(parts[0])), UriKind.RelativeOrAbsolute),
                                      parts[2],
                                      parts[3],
                                      new Uri(Path.Combine(destinationPath, Path.GetFileName(parts[1])), UriKind.RelativeOrAbsolute));

                                    // destinationPath defined as currently defined provxml file

                                    Logging.LogInfo("AppInstaller.GetAppInfo(): provisioning file parsing complete, destination path defined as: " + destinationPath);
                                }
                            }
                        }
                    }
                }
                catch (Exception ex)
                {
                    // After a parse failure, whatever appInstallInfo held before the exception is
                    // still returned, null if no parm had matched yet.
                    Logging.LogError("AppInstaller.GetAppInfo(): provisioning info file parsing failed.", ex);
                    var customParameters = new AnalyticsCustomParameters();
                    customParameters.Add("Provxml", provFile);
                    customParameters.Add("Exception", ex.ToString());
                    App.Analytics.Logging.LogError("AppInstall", "Parsing provxml failed", customParameters);
                }
                finally
                {
                    // The stream is closed in finally so the file is released whether or not
                    // parsing succeeded.
                    if (provFileStream != null)
                    {
                        provFileStream.Close();
                    }
                }

                return appInstallInfo;
            }
            else
            {
                // A null or blank file name yields null without any file access.
                Logging.LogWarning("AppInstaller.GetAppInfo(): invalid provision file name.");
            }

            return appInstallInfo;
        }

        /// <summary>
        /// Class that contains the app installation information.
        /// </summary>
        private class AppInstallInfo
        {
            /// <summary>
            /// Plain holder for the five arguments that Install passes to AddPackageAsync. Its
            /// values are set only here and are read-only afterwards.
            /// </summary>
            public AppInstallInfo(string title,
                Uri sourceLocation,
                string instanceId,
                string offerId,
                Uri license)
            {
                Title = title;
                SourceLocation = sourceLocation;
                InstanceId = instanceId;
                OfferId = offerId;
                License = license;
            }

            public string Title { get; private set; }

            /// <summary>
            /// Package file to install; GetAppInfo builds it from the first field of the
            /// provisioning value.
            /// </summary>
            public Uri SourceLocation { get; private set; }

            public string InstanceId { get; private set; }

            public string OfferId { get; private set; }

            /// <summary>
            /// License file; GetAppInfo builds it from the second field of the provisioning value.
            /// </summary>
            public Uri License { get; private set; }
        }
    }
}
