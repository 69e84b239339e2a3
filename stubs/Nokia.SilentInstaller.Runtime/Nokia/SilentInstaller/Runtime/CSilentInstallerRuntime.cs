// Stands in for the phone's native silent-installer runtime component: registry values come from the
// registry file that the NrsRuntime stand-in reads (PHONE_REGISTRY, else phone.reg, in .reg form).
// Each app the installer agent handles is a key below the installer's root, named by the app id, with
// "Installed" and "Progress" DWORDs and "InstallStartTime" / "InstallEndTime" strings, for example:
//   [SOFTWARE\OEM\Nokia\SIAgent\Tier3\{app id}]
//   "Installed"=dword:00000002
using System.Collections.Generic;
using NrsRuntime;
using PhoneHostRuntime;

namespace Nokia.SilentInstaller.Runtime
{
    public sealed class CSilentInstallerRuntime
    {
        private static CSilentInstallerRuntime instance;
        private readonly CNrsRuntime registry = new CNrsRuntime();

        /// <summary>The one runtime of the process, so values written by one caller are read by the others.</summary>
        public static CSilentInstallerRuntime GetInstance()
        {
            return instance ?? (instance = new CSilentInstallerRuntime());
        }

        /// <summary>The string value; empty when the key or value is not there.</summary>
        public string GetRegSZValue(string key, string valueName)
        {
            return GetString(key, valueName) ?? "";
        }

        /// <summary>The string value; null when the key or value is not there.</summary>
        public string GetRegSZValueL(string key, string valueName)
        {
            return GetString(key, valueName);
        }

        public bool SetRegDWORDValue(string key, string valueName, uint value)
        {
            registry.SetRegDwordValue(key, valueName, value);
            return true;
        }

        public void SetRegSZValue(string key, string valueName, string value)
        {
            registry.SetRegStringValue(key, valueName, value ?? "");
        }

        /// <summary>Keys exist here once a value is written below them, so there is nothing to make.</summary>
        public void CreateKey(string key)
        {
        }

        public void InstallBeginToast()
        {
            HostRecords.Add("toast", "Installing apps");
        }

        public void InstallEndToast()
        {
            HostRecords.Add("toast", "Apps installed");
        }

        /// <summary>The DWORD value; 0 when the key or value is not there.</summary>
        public uint GetRegDWORDValue(string key, string valueName)
        {
            return registry.FindRegDwordValue(key, valueName) ? registry.GetRegDwordValue(key, valueName) : 0;
        }

        /// <summary>The install state of every app key below the given root.</summary>
        public IList<AppData> QueryInstalledApplications(string rootKey)
        {
            List<AppData> apps = new List<AppData>();
            foreach (string id in registry.GetSubKeyNames(rootKey))
            {
                string key = rootKey + "\\" + id;
                apps.Add(new AppData
                {
                    Id = id,
                    Installed = (int)GetRegDWORDValue(key, "Installed"),
                    Progress = (int)GetRegDWORDValue(key, "Progress"),
                    InstallStartTime = GetString(key, "InstallStartTime"),
                    InstallEndTime = GetString(key, "InstallEndTime")
                });
            }
            return apps;
        }

        private string GetString(string key, string valueName)
        {
            return registry.FindRegStringValue(key, valueName) ? registry.GetRegStringValue(key, valueName) : null;
        }
    }
}
