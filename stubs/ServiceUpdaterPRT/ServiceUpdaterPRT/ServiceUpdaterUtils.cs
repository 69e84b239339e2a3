// Stands in for the phone's native ServiceUpdaterPRT.ServiceUpdaterUtils component: the maker's public data
// folder is a real folder under PHONE_OEMFOLDER, else <LocalApplicationData>/PhoneApps/OEM (names use '\');
// registry writes are kept for the process and go back into the registry file that the NrsRuntime stand-in reads.
// File calls return 0 on success, else the Win32 error (2: not found, 5: access failed, 145: directory
// not empty, 183: already exists).
using System;
using System.Collections.Generic;
using System.IO;
using NrsRuntime;

namespace ServiceUpdaterPRT
{
    public static class ServiceUpdaterUtils
    {
        private const uint ErrorFileNotFound = 2;
        private const uint ErrorAccessDenied = 5;
        private const uint ErrorDirNotEmpty = 145;
        private const uint ErrorAlreadyExists = 183;

        // Written or deleted values by "key\value name"; a null entry is a deleted value.
        private static readonly Dictionary<string, object> written = new Dictionary<string, object>(StringComparer.OrdinalIgnoreCase);

        private static string PathOf(string name)
        {
            string root = Environment.GetEnvironmentVariable("PHONE_OEMFOLDER");
            if (string.IsNullOrEmpty(root))
                root = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData, Environment.SpecialFolderOption.DoNotVerify), "PhoneApps", "OEM");
            return Path.Combine(root, name.Replace('\\', Path.DirectorySeparatorChar).Trim(Path.DirectorySeparatorChar));
        }

        public static bool CheckIfFileExists(string name)
        {
            return File.Exists(PathOf(name));
        }

        public static uint LoadOEMFile(string name, out byte[] data)
        {
            data = null;
            string path = PathOf(name);
            if (!File.Exists(path))
                return ErrorFileNotFound;
            try { data = File.ReadAllBytes(path); return 0; }
            catch (Exception) { return ErrorAccessDenied; }
        }

        public static uint StoreOEMFile(string name, byte[] data, long length)
        {
            try
            {
                string path = PathOf(name);
                Directory.CreateDirectory(Path.GetDirectoryName(path));
                using (FileStream file = File.Create(path))
                    file.Write(data, 0, (int)length);
                return 0;
            }
            catch (Exception) { return ErrorAccessDenied; }
        }

        public static uint DeleteOEMFile(string name)
        {
            string path = PathOf(name);
            if (!File.Exists(path))
                return ErrorFileNotFound;
            try { File.Delete(path); return 0; }
            catch (Exception) { return ErrorAccessDenied; }
        }

        public static uint CreateOEMSubdirectory(string name)
        {
            string path = PathOf(name);
            if (Directory.Exists(path))
                return ErrorAlreadyExists;
            try { Directory.CreateDirectory(path); return 0; }
            catch (Exception) { return ErrorAccessDenied; }
        }

        public static uint RemoveOEMSubdirectory(string name)
        {
            string path = PathOf(name);
            if (!Directory.Exists(path))
                return ErrorFileNotFound;
            if (Directory.EnumerateFileSystemEntries(path).GetEnumerator().MoveNext())
                return ErrorDirNotEmpty;
            try { Directory.Delete(path); return 0; }
            catch (Exception) { return ErrorAccessDenied; }
        }

        private static bool TryRead(string key, string valueName, out object value)
        {
            lock (written)
            {
                if (written.TryGetValue(key + "\\" + valueName, out value))
                    return value != null;
            }
            CNrsRuntime registry = new CNrsRuntime();
            if (registry.FindRegStringValue(key, valueName))
                value = registry.GetRegStringValue(key, valueName);
            else if (registry.FindRegDwordValue(key, valueName))
                value = (int)registry.GetRegDwordValue(key, valueName);
            else
                value = null;
            return value != null;
        }

        public static bool CheckIfRegistryKeyExists(string key, string valueName)
        {
            object value;
            return TryRead(key, valueName, out value);
        }

        /// <summary>The string value; null when it is not there or not a string.</summary>
        public static string GetRegistryString(string key, string valueName)
        {
            object value;
            TryRead(key, valueName, out value);
            return value as string;
        }

        public static string GetRegistryString(string key, string valueName, out bool completed)
        {
            object value;
            completed = TryRead(key, valueName, out value) && value is string;
            return value as string;
        }

        public static int GetRegistryValue(string key, string valueName, out bool completed)
        {
            object value;
            completed = TryRead(key, valueName, out value) && value is int;
            return completed ? (int)value : 0;
        }

        public static bool SetRegistryString(string key, string valueName, string value)
        {
            lock (written) written[key + "\\" + valueName] = value;
            if (value != null) new CNrsRuntime().SetRegStringValue(key, valueName, value);
            return value != null;
        }

        public static bool SetRegistryValue(string key, string valueName, int value)
        {
            lock (written) written[key + "\\" + valueName] = value;
            new CNrsRuntime().SetRegDwordValue(key, valueName, unchecked((uint)value));
            return true;
        }

        public static bool DeleteRegistryKey(string key, string valueName)
        {
            if (!CheckIfRegistryKeyExists(key, valueName))
                return false;
            lock (written) written[key + "\\" + valueName] = null;
            new CNrsRuntime().DeleteValue(key, valueName);
            return true;
        }
    }
}
