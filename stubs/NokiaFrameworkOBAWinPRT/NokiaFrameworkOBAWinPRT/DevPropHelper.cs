// Stands in for the accessory framework's DevPropHelper: the accessories' properties (the phone keeps them in the
// registry, a key per device address), kept for the process; each change of a value is recorded for the host to
// print. Tiles given as a tile template (the phone's tile XML) and toasts are recorded as the shell shows them.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;
using PhoneHostRuntime;

namespace NokiaFrameworkOBAWinPRT
{
    public sealed class DevPropHelper : IDisposable
    {
        private static readonly Dictionary<string, Dictionary<string, object>> devices =
            new Dictionary<string, Dictionary<string, object>>(StringComparer.OrdinalIgnoreCase);

        /// <summary>Whether the charger sound may play: not on this phone.</summary>
        public static int GetChargerSoundAllowedValue()
        {
            return 0;
        }

        /// <summary>The ringer: 2 (ring, normal mode).</summary>
        public static int GetRingerVibrateState()
        {
            return 2;
        }

        public int GetIntProperty(string device, string name)
        {
            object value = Get(device, name);
            return value is int ? (int)value : 0;
        }

        public string GetStringProperty(string device, string name)
        {
            return Get(device, name) as string ?? "";
        }

        public void SetIntProperty(string device, string name, int value)
        {
            Set(device, name, value);
        }

        public void SetStringProperty(string device, string name, string value)
        {
            Set(device, name, value ?? "");
        }

        public IList<string> GetDevices()
        {
            lock (devices) return devices.Keys.ToList();
        }

        public void RemoveDevice(string device)
        {
            lock (devices) devices.Remove(device);
            HostRecords.Add("accessory", device + " removed");
        }

        public void UpdateAppTile(Guid tileGuid, string template)
        {
            XElement tile = XDocument.Parse(template).Descendants().First(e => e.Name.LocalName == "Tile");
            HostRecords.Add("tile", (string)tile.Attribute("Id") + ": " + string.Join(", ", tile.Elements()
                .Where(e => e.Value.Trim().Length > 0).Select(e => e.Name.LocalName + "=\"" + e.Value.Trim().TrimStart('\uFEFF') + "\"")));
        }

        public void InvokeToast(Guid appGuid, string uri, string title, string content)
        {
            HostRecords.Add("toast", title + (string.IsNullOrEmpty(content) ? "" : " " + content) + " -> " + uri);
        }

        public void Dispose()
        {
        }

        private static object Get(string device, string name)
        {
            lock (devices)
            {
                Dictionary<string, object> values;
                object value;
                return devices.TryGetValue(device, out values) && values.TryGetValue(name, out value) ? value : null;
            }
        }

        private static void Set(string device, string name, object value)
        {
            lock (devices)
            {
                Dictionary<string, object> values;
                if (!devices.TryGetValue(device, out values)) devices[device] = values = new Dictionary<string, object>(StringComparer.OrdinalIgnoreCase);
                object old;
                if (values.TryGetValue(name, out old) && Equals(old, value)) return;
                values[name] = value;
            }
            HostRecords.Add("accessory", device + " " + name + " = " + value);
        }
    }
}
