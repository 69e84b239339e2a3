// Stands in for the phone's Bluetooth stack as the accessory framework sees it: the accessories' status events are
// the lines of the file that PHONE_ACCESSORIES names (taken from where the program runs), one event a line, in order:
//   ADDRESS|NAME|CLASS-OF-DEVICE|STATUS|SERVICES|BATTERY
// e.g. 103C544F575C|Nokia BH-505|2360324|3|0,7|80 then 103C544F575C|Nokia BH-505|2360324|5|0,7|80 (pairing, then
// connected). STATUS is the Bluetooth device state (2 paired, 3 pairing, 5 connected, 6 disconnecting, 7 unpairing);
// SERVICES the accessory services it answers (0 the maker's, 1-7 the models); BATTERY its level in percent. A
// device's state is its last line; lines added to the file while the program runs are new events.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace NokiaFrameworkOBAWinPRT
{
    internal static class Accessories
    {
        internal sealed class Device
        {
            public string Address;
            public string Name;
            public int ClassOfDevice;
            public int Status;
            public int[] Services;
            public uint Battery;
        }

        public static IList<Device> Events()
        {
            string file = Environment.GetEnvironmentVariable("PHONE_ACCESSORIES");
            if (string.IsNullOrEmpty(file) || !File.Exists(file)) return new Device[0];
            string[] lines;
            try
            {
                lines = File.ReadAllLines(file);
            }
            catch (IOException)
            {
                return new Device[0];
            }
            return lines.Select(l => l.Split('|')).Where(f => f.Length >= 4 && f[0].Trim().Length > 0).Select(f => new Device
            {
                Address = f[0].Trim(),
                Name = f[1].Trim(),
                ClassOfDevice = int.Parse(f[2].Trim()),
                Status = int.Parse(f[3].Trim()),
                Services = f.Length > 4 ? f[4].Split(new[] { ',' }, StringSplitOptions.RemoveEmptyEntries).Select(s => int.Parse(s.Trim())).ToArray() : new int[0],
                Battery = f.Length > 5 && f[5].Trim().Length > 0 ? uint.Parse(f[5].Trim()) : 0
            }).ToList();
        }

        /// <summary>The device's state now: its last event; null when it has none.</summary>
        public static Device Find(string address)
        {
            string clean = address.Trim('(', ')');
            return Events().LastOrDefault(d => string.Equals(d.Address, clean, StringComparison.OrdinalIgnoreCase));
        }

        public const int Connected = 5;
    }
}
