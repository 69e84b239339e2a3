using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Xml.Linq;
using Nokia.SilentInstaller.Runtime;

namespace Nokia.SilentInstaller.Agent
{
    /// <summary>
    /// The agent's shared helpers: logging, the runtime, and reading the preloaded apps from provxml
    /// files, each app an AppInstall characteristic named by its product id, e.g.
    /// &lt;characteristic type="AppInstall"&gt;&lt;characteristic type="{id}"&gt;
    /// &lt;parm name="XAPPath" value="..."/&gt;&lt;parm name="InstanceID" .../&gt;&lt;parm name="OfferID" .../&gt;
    /// &lt;parm name="LicensePath" .../&gt;&lt;/characteristic&gt;&lt;/characteristic&gt;.
    /// </summary>
    internal static class InstacyvoTro
    {
        public static CSilentInstallerRuntime SiRuntime
        {
            get { return CSilentInstallerRuntime.GetInstance(); }
        }

        public static void LogResult(string message, LogType type, bool flush = false)
        {
            Debug.WriteLine(type + ": " + message);
            Logger.Instance.WriteToLog(type + ": " + message);
        }

        public static void FreeMemory()
        {
            GC.Collect();
            GC.WaitForPendingFinalizers();
        }

        public static void LogMemory()
        {
            LogResult("Memory in use: " + GC.GetTotalMemory(false), LogType.Info);
        }

        /// <summary>Adds the ids of the apps below the root that the registry lists as staged.</summary>
        public static void QueryStagedAppsFromRegistry(List<string> stagedAppIds, string rootPath)
        {
            stagedAppIds.AddRange(SiRuntime.QueryInstalledApplications(rootPath)
                .Where(app => app.Installed == (int)Windows.Management.Deployment.PackageInstallState.Staged)
                .Select(app => app.Id));
        }

        /// <summary>The provxml files of the folder (the registry's, else the default one), less the settings files.</summary>
        public static uint LoadPreloadedApps(InstallDataProvider provider, List<PreloadApplicationInfo> infos)
        {
            string folder = provider.UsePreDeterminedPath ? null
                : SiRuntime.GetRegSZValue(provider.SilentInstallerRootRegistryPath, provider.ProvxmlPathInRegistry);
            if (string.IsNullOrEmpty(folder))
            {
                folder = provider.DefaultProvXMlLocation;
            }
            if (string.IsNullOrEmpty(folder) || !Directory.Exists(folder))
            {
                LogResult("No provxml folder " + folder, LogType.Info);
                return 0;
            }
            IEnumerable<string> files = Directory.GetFiles(folder, "*.provxml")
                .Where(f => string.IsNullOrEmpty(provider.SettingsProvXMLPrefix)
                    || !Path.GetFileName(f).StartsWith(provider.SettingsProvXMLPrefix, StringComparison.OrdinalIgnoreCase));
            return LoadFromFiles(provider, infos, files, null);
        }

        /// <summary>The comma-separated provxml files of the multivariant package paths value.</summary>
        public static uint LoadPreloadedAppsForMultivariant(InstallDataProvider provider, List<PreloadApplicationInfo> infos)
        {
            string paths = SiRuntime.GetRegSZValue(provider.MultivariantMVPackagePathsRootKey, provider.MVPackagePaths);
            return LoadFromFiles(provider, infos, SplitPaths(paths), null);
        }

        /// <summary>The comma-separated provxml files given; when ids are given, only those apps.</summary>
        public static uint LoadPreloadedAppsForInstallAfterFwUpdate(InstallDataProvider provider, List<PreloadApplicationInfo> infos, string packagePaths, List<string> appIds)
        {
            return LoadFromFiles(provider, infos, SplitPaths(packagePaths), appIds != null && appIds.Count > 0 ? appIds : null);
        }

        private static IEnumerable<string> SplitPaths(string paths)
        {
            return (paths ?? "").Split(',').Select(p => p.Trim()).Where(p => p.Length > 0);
        }

        /// <summary>Adds the apps not yet installed; returns the number of apps the files name.</summary>
        private static uint LoadFromFiles(InstallDataProvider provider, List<PreloadApplicationInfo> infos, IEnumerable<string> files, List<string> appIds)
        {
            uint total = 0;
            foreach (string file in files)
            {
                if (!File.Exists(file))
                {
                    LogResult("provxml file not found: " + file, LogType.Warn);
                    continue;
                }
                XElement install = XDocument.Load(file).Descendants("characteristic")
                    .FirstOrDefault(c => (string)c.Attribute("type") == "AppInstall");
                if (install == null)
                {
                    continue;
                }
                foreach (XElement app in install.Elements("characteristic"))
                {
                    string id = (string)app.Attribute("type");
                    if (appIds != null && !appIds.Contains(id, StringComparer.OrdinalIgnoreCase))
                    {
                        continue;
                    }
                    total++;
                    uint installed = SiRuntime.GetRegDWORDValue(provider.SilentInstallerRootRegistryPath + "\\" + id, provider.Installed);
                    if (installed == (uint)Windows.Management.Deployment.PackageInstallState.Installed)
                    {
                        continue;
                    }
                    infos.Add(new PreloadApplicationInfo(Parm(app, "Title"), Parm(app, "XAPPath"), Parm(app, "InstanceID"),
                        Parm(app, "OfferID"), Parm(app, "LicensePath"), id));
                }
            }
            return total;
        }

        private static string Parm(XElement app, string name)
        {
            XElement parm = app.Elements("parm").FirstOrDefault(p => (string)p.Attribute("name") == name);
            return parm != null ? (string)parm.Attribute("value") ?? "" : "";
        }
    }
}
