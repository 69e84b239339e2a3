// Stands in for the phone's native NrsRuntime.CNrsRuntime component: registry values are read from a
// registry file in the .reg text form (the file named by PHONE_REGISTRY, else phone.reg in the current
// folder; no file is an empty registry), for example:
//   [Software\Qualcomm\RIL\Common]
//   "SprintEnabled"=dword:00000001
//   [SYSTEM\Platform\DeviceTargetingInfo]
//   "PhoneMobileOperatorName"="SPT-US"
// A key may also be written with its root, [HKEY_LOCAL_MACHINE\Software\...], as regedit exports it.
// Key and value names are matched without regard to case, as the registry does. Values written go back into the
// registry file (the one named, made if it is not there yet, or ./phone.reg when there is one), so the next start
// reads them.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using PhoneHostRuntime;

namespace NrsRuntime
{
    public sealed class CNrsRuntime
    {
        private readonly Dictionary<string, object> values = new Dictionary<string, object>(StringComparer.OrdinalIgnoreCase);

        public CNrsRuntime()
        {
            string path = Environment.GetEnvironmentVariable("PHONE_REGISTRY");
            if (string.IsNullOrEmpty(path))
                path = "phone.reg";
            if (!File.Exists(path))
                return;
            string key = "";
            foreach (string raw in File.ReadAllLines(path))
            {
                string line = raw.Trim();
                if (line.StartsWith("[") && line.EndsWith("]"))
                {
                    key = line.Substring(1, line.Length - 2).Trim();
                    if (key.StartsWith("HKEY_LOCAL_MACHINE\\", StringComparison.OrdinalIgnoreCase)) key = key.Substring(19);
                    continue;
                }
                int eq = line.IndexOf("\"=", StringComparison.Ordinal);
                if (!line.StartsWith("\"") || eq < 0)
                    continue;
                string name = line.Substring(1, eq - 1);
                string data = line.Substring(eq + 2).Trim();
                if (data.StartsWith("dword:", StringComparison.OrdinalIgnoreCase))
                    values[key + "\\" + name] = uint.Parse(data.Substring(6), NumberStyles.HexNumber, CultureInfo.InvariantCulture);
                else if (data.Length >= 2 && data.StartsWith("\"") && data.EndsWith("\""))
                    values[key + "\\" + name] = data.Substring(1, data.Length - 2).Replace("\\\"", "\"").Replace("\\\\", "\\");
            }
        }

        public bool FindRegDwordValue(string key, string valueName)
        {
            object value;
            return values.TryGetValue(key + "\\" + valueName, out value) && value is uint;
        }

        public uint GetRegDwordValue(string key, string valueName)
        {
            object value;
            if (values.TryGetValue(key + "\\" + valueName, out value) && value is uint)
                return (uint)value;
            throw new KeyNotFoundException(key + "\\" + valueName);
        }

        public bool FindRegStringValue(string key, string valueName)
        {
            object value;
            return values.TryGetValue(key + "\\" + valueName, out value) && value is string;
        }

        public string GetRegStringValue(string key, string valueName)
        {
            object value;
            if (values.TryGetValue(key + "\\" + valueName, out value) && value is string)
                return (string)value;
            throw new KeyNotFoundException(key + "\\" + valueName);
        }

        public void SetRegDwordValue(string key, string valueName, uint value)
        {
            Set(key, valueName, value, "dword:" + value.ToString("x8", CultureInfo.InvariantCulture));
        }

        public void SetRegStringValue(string key, string valueName, string value)
        {
            Set(key, valueName, value, "\"" + value.Replace("\\", "\\\\").Replace("\"", "\\\"") + "\"");
        }

        public void DeleteValue(string key, string valueName)
        {
            if (values.Remove(key + "\\" + valueName)) Store(key, valueName, null);
        }

        private void Set(string key, string valueName, object value, string data)
        {
            values[key + "\\" + valueName] = value;
            Store(key, valueName, data);
        }

        /// <summary>Writes the value's line (data null: removes it) into the last section of its key in the named file;
        /// a file that this does not change is not written.</summary>
        private static void Store(string key, string valueName, string data)
        {
            string path = Environment.GetEnvironmentVariable("PHONE_REGISTRY");
            if (string.IsNullOrEmpty(path) && !File.Exists(path = "phone.reg"))
                return;
            string[] old = File.Exists(path) ? File.ReadAllLines(path) : new string[0];
            List<string> lines = old.ToList();
            bool inKey = false;
            int end = -1;
            for (int i = 0; i < lines.Count; i++)
            {
                string line = lines[i].Trim();
                if (line.StartsWith("[") && line.EndsWith("]"))
                {
                    string section = line.Substring(1, line.Length - 2).Trim();
                    if (section.StartsWith("HKEY_LOCAL_MACHINE\\", StringComparison.OrdinalIgnoreCase)) section = section.Substring(19);
                    inKey = string.Equals(section, key, StringComparison.OrdinalIgnoreCase);
                    if (inKey) end = i + 1;
                }
                else if (inKey && line.StartsWith("\"" + valueName + "\"=", StringComparison.OrdinalIgnoreCase))
                    lines.RemoveAt(i--);
                else if (inKey && line.Length > 0)
                    end = i + 1;
            }
            if (data != null)
            {
                if (end < 0)
                {
                    lines.Add("[" + key + "]");
                    end = lines.Count;
                }
                lines.Insert(end, "\"" + valueName + "\"=" + data);
            }
            if (!lines.SequenceEqual(old))
                File.WriteAllLines(path, lines);
        }

        /// <summary>The names of the keys directly below the given key that hold values.</summary>
        public IList<string> GetSubKeyNames(string key)
        {
            List<string> names = new List<string>();
            foreach (string path in values.Keys)
            {
                if (!path.StartsWith(key + "\\", StringComparison.OrdinalIgnoreCase))
                    continue;
                string rest = path.Substring(key.Length + 1);
                int slash = rest.IndexOf('\\');
                if (slash > 0 && !names.Contains(rest.Substring(0, slash), StringComparer.OrdinalIgnoreCase))
                    names.Add(rest.Substring(0, slash));
            }
            return names;
        }

        /// <summary>The names of the values that the key itself holds.</summary>
        public IList<string> GetValueNames(string key)
        {
            return values.Keys.Where(path => path.StartsWith(key + "\\", StringComparison.OrdinalIgnoreCase) && path.IndexOf('\\', key.Length + 1) < 0)
                .Select(path => path.Substring(key.Length + 1)).ToList();
        }

        /// <summary>The reset is the device's: it is recorded for the host to print.</summary>
        public void SpecialPhoneReset()
        {
            HostRecords.Add("device", "SpecialPhoneReset");
        }
    }
}
