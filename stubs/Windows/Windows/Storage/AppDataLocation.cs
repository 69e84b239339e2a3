// Stand-in for the phone's app data location: where the app's Windows.Storage folders live on this machine.
// The root is the PHONE_APPDATA environment variable when set, else
// <LocalApplicationData>/PhoneApps/<app name> (the app name as Package.Current.Id.Name gives it).
using System;
using System.IO;
using Windows.ApplicationModel;

namespace Windows.Storage
{
    internal static class AppDataLocation
    {
        public static string Root
        {
            get
            {
                string root = Environment.GetEnvironmentVariable("PHONE_APPDATA");
                if (string.IsNullOrEmpty(root))
                {
                    root = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData, Environment.SpecialFolderOption.DoNotVerify), "PhoneApps", Package.Current.Id.Name);
                }
                return root;
            }
        }

        public static StorageFolder Folder(params string[] parts)
        {
            string path = Path.Combine(Root, Path.Combine(parts));
            Directory.CreateDirectory(path);
            return new StorageFolder(path);
        }

        // The phone's paths use '\'; here they become the machine's separator.
        public static string Normalize(string path)
        {
            return path == null ? null : path.Replace('\\', Path.DirectorySeparatorChar);
        }
    }
}
