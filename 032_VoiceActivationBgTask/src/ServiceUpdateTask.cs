/*
 * Decides whether any service listed in the package's Updates\MarketplaceUpdates.xml has a newer
 * version than the one installed on the device. Run holds a deferral and awaits the async
 * CheckServiceUpdates, which opens the file and passes its XDocument to the synchronous overload.
 * That overload calls ParseServiceUpdates to turn each Service element into a ServiceUpdate, then
 * filters entries by toast flag, installed plugin, current-version, OS and AK ranges before
 * comparing versions. Any exception along the way, including one thrown for a single malformed
 * entry, is caught in the async method and makes the result false, which Run only logs.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Threading.Tasks;
using ServiceUpdaterComponent;

namespace VoiceActivationBgTask
{
    using System.Threading;
    using System.Xml.Linq;
    using Windows.ApplicationModel;
    using Windows.ApplicationModel.Background;

    public sealed class ServiceUpdateTask : IBackgroundTask
    {
        /// <summary>
        /// The deferral keeps the background task alive until the awaited check returns; it is
        /// completed only after the result has been logged.
        /// </summary>
        public async void Run(IBackgroundTaskInstance taskInstance)
        {
            BackgroundTaskDeferral deferral = taskInstance.GetDeferral();
            var cts = new CancellationTokenSource();

            System.Diagnostics.Debug.WriteLine("Service Update Task STARTING");
            taskInstance.Canceled += (sender, reason) =>
            {
                cts.Cancel();
            };

            ServiceUpdaterComponent.EtwLogging.Instance().LogInfo("Background Task Running State set to STARTING");

            // Check feature status
            bool availableUpdates = await CheckServiceUpdates();
            // False covers both "no newer version" and any failure while reading or parsing, so
            // this log message cannot tell them apart.
            if (!availableUpdates)
            {
                System.Diagnostics.Debug.WriteLine("No updates available (task not registered)");

                ServiceUpdaterComponent.EtwLogging.Instance().LogInfo("No updates available (task not registered)");
            }

            System.Diagnostics.Debug.WriteLine("Service Update Task COMPLETED");
            deferral.Complete();

            ServiceUpdaterComponent.EtwLogging.Instance().LogInfo("Background Task Running State set to COMPLETED");
        }

        async Task<bool> CheckServiceUpdates()
        {
            bool serviceUpdatesAvailable = false;
            try
            {
                // The path is relative to the package install folder, giving
                // Updates\MarketplaceUpdates.xml; a missing file throws and is caught below.
                Windows.Storage.StorageFile file = await Windows.ApplicationModel.Package.Current.InstalledLocation.GetFileAsync(UPDATES_DIRECTORY + @"\" + MARKETPLACE_UPDATES_FILE_NAME);
                using (Stream stream = await file.OpenStreamForReadAsync())
                {
                    // The stream is disposed when the using block ends, whether the overload
                    // returns or throws.
                    serviceUpdatesAvailable = CheckServiceUpdates(XDocument.Load(stream));
                }
            }
            catch (Exception e)
            {
                // File access errors, XML load errors and every exception thrown by
                // ParseServiceUpdates or the overload end here, and the result stays false.
                System.Diagnostics.Debug.WriteLine(e);
            }

            return serviceUpdatesAvailable;
        }

        class ServiceUpdate
        {
            public Version ServiceVersion { get; set; }
            public string ServiceName { get; set; }
            public string GroupName { get; set; }
            public Version DefaultVersion { get; set; }
            public Version MinOs { get; set; }
            public Version MaxOs { get; set; }
            public Version MinVersion { get; set; }
            public Version MaxVersion { get; set; }
            public int MinAk { get; set; }
            public int MaxAk { get; set; }
            public Boolean ShowUpdateToast { get; set; }

            public ServiceUpdate()
            {
                ServiceName = "";
                GroupName = "";
                MinOs = new Version(0, 0, 0, 0);
                MaxOs = new Version(0, 0, 0, 0);
                MinAk = 0;
                MaxAk = 0;
                MinVersion = new Version(0, 0, 0, 0);
                MaxVersion = new Version(0, 0, 0, 0);
                DefaultVersion = new Version(1, 0, 0, 0);
                ServiceVersion = new Version(0, 0, 0, 0);
                ShowUpdateToast = false;
            }
        }

        const string MARKETPLACE_UPDATES_FILE_NAME = "MarketplaceUpdates.xml";
        const string TAG_MARKETPLACEUPDATES = "MarketplaceUpdates";
        const string TAG_SERVICE = "Service";

        const string ATTRIBUTE_PATH = "Path";
        const string ATTRIBUTE_SHOW_UPDATE_TOAST = "ShowUpdateToast";
        const string VALUE_TRUE = "true";
        const string ATTRIBUTE_NAME = "Name";
        const string ATTRIBUTE_GROUP = "Group";
        const string ATTRIBUTE_VERSION = "Version";
        const string ATTRIBUTE_DEFAULT_VERSION = "DefaultVersion";
        const string ATTRIBUTE_MINAK = "MinAK";
        const string ATTRIBUTE_MINVERSION = "MinVersion";
        const string ATTRIBUTE_MAXVERSION = "MaxVersion";
        const string ATTRIBUTE_MAXAK = "MaxAK";
        const string ATTRIBUTE_MINOS = "MinOS";
        const string ATTRIBUTE_MAXOS = "MaxOS";

        const string OEM_DIRECTORY_PATH = @"\Data\SharedData\OEM\Public\";
        /// <summary>
        /// Registry key prefix; each service's key is this prefix plus GroupName, a backslash and
        /// ServiceName.
        /// </summary>
        const string SERVICE_HOST_PLUGINS_PATH = @"Software\OEM\Nokia\NokiaSvcHost\Plugins\";

        const string REGISTRY_VALUE_PLUGIN_PATH = "Path";  // Indicates plugin availability
        const string REGISTRY_VALUE_PLUGIN_VERSION = "Version";    // Version of plugin
        const string UPDATES_DIRECTORY = "Updates";

        /// <summary>
        /// Returns one ServiceUpdate per Service element found below the root, in document order.
        /// The root must be MarketplaceUpdates, and each entry needs non-blank Name, Group and
        /// Version. A wrong root, a missing required attribute, or any unparsable number or version
        /// throws, so one bad entry discards the whole list. Optional attributes that are absent
        /// keep the constructor defaults.
        /// </summary>
        private static IList<ServiceUpdate> ParseServiceUpdates(XDocument confXml)
        {
            LogInfo("ParseAvailableServiceUpdates: enter");

            // XName.ToString() puts a namespace in braces before the local name when one is set,
            // so a namespaced root fails this check.
            if (!confXml.Root.Name.ToString().Equals(TAG_MARKETPLACEUPDATES))
            {
                LogError("ParseAvailableServiceUpdates: Invalid root element name");
                throw new Exception("Invalid root element name");
            }

            List<ServiceUpdate> serviceUpdates = new List<ServiceUpdate>();

            // Descendants matches Service elements at any depth, not only direct children, and
            // only those without a namespace.
            foreach (XElement exePath in confXml.Descendants(TAG_SERVICE))
            {
                ServiceUpdate entry = new ServiceUpdate();
                string versionStr = "";
                string showUpdateToast = "";
                try
                {
                    if (exePath.Attribute(ATTRIBUTE_NAME) != null)
                    {
                        entry.ServiceName = exePath.Attribute(ATTRIBUTE_NAME).Value;
                    }
                    if (exePath.Attribute(ATTRIBUTE_GROUP) != null)
                    {
                        entry.GroupName = exePath.Attribute(ATTRIBUTE_GROUP).Value;
                    }
                    if (exePath.Attribute(ATTRIBUTE_VERSION) != null)
                    {
                        versionStr = exePath.Attribute(ATTRIBUTE_VERSION).Value;
                    }
                    if (exePath.Attribute(ATTRIBUTE_MINVERSION) != null)
                    {
                        entry.MinVersion = new Version(exePath.Attribute(ATTRIBUTE_MINVERSION).Value);
                    }
                    if (exePath.Attribute(ATTRIBUTE_MINAK) != null)
                    {
                        // Int32.Parse throws on text such as "5a", and Version throws on "1.x" or
                        // on a lone "2" because it needs at least major and minor; the catch below
                        // turns all of these into one generic parse failure.
                        entry.MinAk = Int32.Parse(exePath.Attribute(ATTRIBUTE_MINAK).Value);
                    }
                    if (exePath.Attribute(ATTRIBUTE_MINOS) != null)
                    {
                        entry.MinOs = new Version(exePath.Attribute(ATTRIBUTE_MINOS).Value);
                    }
                    if (exePath.Attribute(ATTRIBUTE_MAXVERSION) != null)
                    {
                        entry.MaxVersion = new Version(exePath.Attribute(ATTRIBUTE_MAXVERSION).Value);
                    }
                    if (exePath.Attribute(ATTRIBUTE_MAXAK) != null)
                    {
                        entry.MaxAk = Int32.Parse(exePath.Attribute(ATTRIBUTE_MAXAK).Value);
                    }
                    if (exePath.Attribute(ATTRIBUTE_MAXOS) != null)
                    {
                        entry.MaxOs = new Version(exePath.Attribute(ATTRIBUTE_MAXOS).Value);
                    }
                    if (exePath.Attribute(ATTRIBUTE_DEFAULT_VERSION) != null)
                    {
                        entry.DefaultVersion = new Version(exePath.Attribute(ATTRIBUTE_DEFAULT_VERSION).Value);
                    }
                    if (exePath.Attribute(ATTRIBUTE_SHOW_UPDATE_TOAST) != null)
                    {
                        showUpdateToast = exePath.Attribute(ATTRIBUTE_SHOW_UPDATE_TOAST).Value;
                    }
                }
                catch (Exception)
                {
                    LogError("ParseAvailableServiceUpdates: Failed to parse configuration");
                    throw new Exception("Failed to parse configuration");
                }

                // Only Name, Group and Version are required, and whitespace-only values count as
                // missing.
                if (String.IsNullOrWhiteSpace(entry.ServiceName) ||
                    String.IsNullOrWhiteSpace(entry.GroupName) ||
                    String.IsNullOrWhiteSpace(versionStr))
                {
                    LogError("ParseAvailableServiceUpdates: Missing attribute(s)");
                    throw new Exception("Missing attribute(s)");
                }

                LogInfo("ParseAvailableServiceUpdates: Service entry, group = " + entry.GroupName + ", name = " + entry.ServiceName + ", version = " + versionStr);
                try
                {
                    // Version is parsed after the required-attribute check, so an absent value
                    // reports "Missing attribute(s)" rather than a parse failure.
                    entry.ServiceVersion = new Version(versionStr);
                }
                catch (Exception)
                {
                    LogError("ParseAvailableServiceUpdates: Failed to parse configuration");
                    throw new Exception("Failed to parse configuration");
                }

                // The comparison ignores case, so "True" or "TRUE" enables the toast; an absent
                // attribute leaves the empty string and gives false.
                entry.ShowUpdateToast = showUpdateToast.ToLower().Equals(VALUE_TRUE.ToLower());

                serviceUpdates.Add(entry);
            }
            return serviceUpdates;
        }

        /// <summary>
        /// Checks available service updates
        /// </summary>
        /// <param name="confXml"></param>
        /// <returns></returns>
        bool CheckServiceUpdates(XDocument confXml)
        {
            // Visits every parsed entry and logs each decision. The flag is set once any entry
            // passes all filters with a ServiceVersion above the installed one. A failed filter
            // skips the entry with continue; in this method, only an unparsable installed version
            // in the registry throws and ends the whole check.
            LogInfo("CheckServiceUpdates: enter");

            bool availableUpdates = false;

            IList<ServiceUpdate> serviceUpdates = ParseServiceUpdates(confXml);
            foreach (ServiceUpdate update in serviceUpdates)
            {
                // Entries without ShowUpdateToast="true" are never compared, whatever their
                // versions.
                if (update.ShowUpdateToast == false)
                {
                    LogInfo("CheckServiceUpdates: No update toast enabled for this service, skipping");
                    continue;
                }

                String path = SERVICE_HOST_PLUGINS_PATH + update.GroupName + @"\" + update.ServiceName;
                // A blank or absent Path value under the service key means the plugin is not
                // installed, so there is nothing to update.
                if (String.IsNullOrWhiteSpace(ServiceUpdaterUtils.GetRegistryString(path, REGISTRY_VALUE_PLUGIN_PATH)))
                {
                    LogInfo("CheckServiceUpdates: Service not present in device, skipping");
                    continue;
                }

                // Read current version
                string versionStr = ServiceUpdaterUtils.GetRegistryString(path, REGISTRY_VALUE_PLUGIN_VERSION);
                Version currentVersion;
                if (String.IsNullOrWhiteSpace(versionStr))
                {
                    currentVersion = update.DefaultVersion;
                }
                else
                {
                    try
                    {
                        currentVersion = new Version(versionStr);
                    }
                    catch (Exception)
                    {
                        LogError("CheckServiceUpdates: Failed to parse current service version");
                        throw new Exception("Failed to parse current service version");
                    }
                }
                LogInfo("CheckServiceUpdates: Current version = " + currentVersion);

                // Check min current version
                if (!update.MinVersion.Equals(new Version(0, 0, 0, 0)))
                {
                    // Both bounds are inclusive. With MinVersion 2.0 and MaxVersion 3.0, installed
                    // versions 2.0 and 3.0 pass, while 1.9 and 3.1 are skipped.
                    if (currentVersion < update.MinVersion)
                    {
                        LogInfo("CheckServiceUpdates: Min current service version doesn't match. Minimum = " + update.MinVersion + ", current = " + currentVersion);
                        continue;
                    }
                }
                // Check max current version
                if (!update.MaxVersion.Equals(new Version(0, 0, 0, 0)))
                {
                    if (currentVersion > update.MaxVersion)
                    {
                        LogInfo("CheckServiceUpdates: Max current service doesn't match. Maximum = " + update.MaxVersion + ", current = " + currentVersion);
                        continue;
                    }
                }

                // Read OS version
                int osMajor = 0;
                int osMinor = 0;
                // The OS query runs once per entry. A nonzero result code matters only when an OS
                // bound is set, and then it skips the entry rather than failing the check.
                uint resultCode = ServiceUpdaterUtils.GetOSVersion(ref osMajor, ref osMinor);

                // Check min OS version
                if (!update.MinOs.Equals(new Version(0, 0, 0, 0)))
                {
                    if (resultCode != 0)
                    {
                        LogError("CheckServiceUpdates: Failed to query OS version, error = " + resultCode);
                        continue;
                    }
                    // Build and revision are fixed at 0, so only major and minor decide; with
                    // MinOs 8.10, an OS reported as 8.0 is skipped.
                    Version os = new Version(osMajor, osMinor, 0, 0);
                    if (os < update.MinOs)
                    {
                        LogInfo("CheckServiceUpdates: Min OS doesn't match. Minimum = " + update.MinOs.ToString(2) + ", current = " + os.ToString(2));
                        continue;
                    }
                }
                // Check max OS version
                if (!update.MaxOs.Equals(new Version(0, 0, 0, 0)))
                {
                    if (resultCode != 0)
                    {
                        LogError("CheckServiceUpdates: Failed to query OS version, error = " + resultCode);
                        continue;
                    }
                    Version os = new Version(osMajor, osMinor);
                    if (os > update.MaxOs)
                    {
                        LogInfo("CheckServiceUpdates: Max OS doesn't match. Maximum = " + update.MaxOs.ToString(2) + ", current = " + os.ToString(2));
                        continue;
                    }
                }

                // Read akVersion    
                int akVersion = 0;

                // As with the OS query, a failed AK query skips the entry only if MinAk or MaxAk
                // is nonzero.
                resultCode = ServiceUpdaterUtils.GetAKVersion(ref akVersion);
                // Check min AK version
                if (!(update.MinAk == 0))
                {
                    if (resultCode != 0)
                    {
                        LogError("CheckServiceUpdates: Failed to query AK version, error = " + resultCode);
                        continue;
                    }
                    // AK bounds are inclusive integers: MinAk 3 with MaxAk 5 accepts 3, 4 and 5.
                    if (akVersion < update.MinAk)
                    {
                        LogInfo("CheckServiceUpdates: Min AK doesn't match. Minimum = " + update.MinAk + ", current = " + akVersion);
                        continue;
                    }
                }

                // Check max AK version
                if (!(update.MaxAk == 0))
                {
                    if (resultCode != 0)
                    {
                        LogError("CheckServiceUpdates: Failed to query AK version, error = " + resultCode);
                        continue;
                    }
                    if (akVersion > update.MaxAk)
                    {
                        LogInfo("CheckServiceUpdates: Max AK doesn't match. Maximum = " + update.MaxAk + ", current = " + akVersion);
                        continue;
                    }
                }

                // Only a strictly newer version counts: installed 1.2 with ServiceVersion 1.3 sets
                // the flag, while 1.3 against 1.3 leaves it unchanged.
                if (update.ServiceVersion > currentVersion)
                {
                    availableUpdates = true;
                }
            }
            LogInfo("CheckServiceUpdates: Updates available: " + availableUpdates);
            return availableUpdates;
        }

        /// <summary>
        /// These wrappers are static so that the static ParseServiceUpdates can log through the
        /// shared EtwLogging instance as well.
        /// </summary>
        internal static void LogInfo(string message)
        {
            ServiceUpdaterComponent.EtwLogging.Instance().LogInfo(message);
        }

        internal static void LogWarning(string message)
        {
            ServiceUpdaterComponent.EtwLogging.Instance().LogWarning(message);
        }

        internal static void LogError(string message)
        {
            ServiceUpdaterComponent.EtwLogging.Instance().LogError(message);
        }
    }
}
