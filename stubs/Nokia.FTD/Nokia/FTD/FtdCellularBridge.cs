// Stands in for the phone's native field-test bridge (Nokia.FTD.FtdCellularBridge): the modem's state comes from the
// file that PHONE_FTD names, one entry a line:
//   group|ID|NAME    item|ID|NAME|VALUE (an item belongs to the group above it)
//   NAME|VALUE for the settings: operator, caps (WMRIL field-test capabilities), nvi (NV item version), mode and
//   modes (current and supported network modes, FtdNetworkMode values), 3g (WCDMA or None), lteavailable,
//   ltelocked, lteband, umtsavailable, umtslocked, umtsband (band masks and bands), ens, cmas (0 or 1), sms.
// Numbers are decimal or 0x hex. Readings are read from the file again on each GetItemsAsync; the settings the app
// changes are kept for the run and recorded for the host.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using PhoneHostRuntime;

namespace Nokia.FTD
{
    public sealed class FtdCellularBridge
    {
        private static FtdCellularBridge instance;
        private readonly Dictionary<string, string> changed = new Dictionary<string, string>();

        public static FtdCellularBridge GetInstance()
        {
            return instance ?? (instance = new FtdCellularBridge());
        }

        public FtdGroup[] Groups { get; private set; }

        public void Init() { }

        public void Deinit() { }

        public Task GetGroupsAsync()
        {
            Groups = Lines().Where(f => f[0] == "group" && f.Length >= 3).Select(f => new FtdGroup(int.Parse(f[1]), f[2])).ToArray();
            return Task.CompletedTask;
        }

        public FtdGroup GroupFromId(int id)
        {
            return Groups == null ? null : Groups.FirstOrDefault(g => g.Id == id);
        }

        /// <summary>Reads the group's items from the modem (the file) again; a changed reading goes to the old item's
        /// ValueChanged.</summary>
        public Task GetItemsAsync(FtdGroup group)
        {
            if (group == null) throw new ArgumentNullException("group");
            List<FtdItem> items = new List<FtdItem>();
            int current = -1;
            foreach (string[] f in Lines())
            {
                if (f[0] == "group" && f.Length >= 3) current = int.Parse(f[1]);
                else if (f[0] == "item" && f.Length >= 4 && current == group.Id) items.Add(new FtdItem(int.Parse(f[1]), f[2], f[3]));
            }
            FtdItem[] old = group.Items ?? new FtdItem[0];
            group.Items = items.ToArray();
            foreach (FtdItem item in old)
            {
                FtdItem reading = items.FirstOrDefault(i => i.Equals(item));
                if (reading != null && reading.Value != item.Value) item.RaiseValueChanged(reading);
            }
            return Task.CompletedTask;
        }

        public Task<string> GetOperatorNameAsync() { return Task.FromResult(Text("operator")); }

        public ulong GetWMRilFtdCapsSync() { return Number("caps"); }

        public Task<ulong> GetNVIVersionInfoAsync() { return Task.FromResult(Number("nvi")); }

        public Task<FtdNetworkMode> GetNetworkModeAsync() { return Task.FromResult((FtdNetworkMode)Number("mode")); }

        public FtdNetworkMode GetSupportedNetworkModes() { return (FtdNetworkMode)Number("modes"); }

        public Ftd3GType Get3GType() { return Text("3g") == "WCDMA" ? Ftd3GType.Ftd3GTypeWCDMA : Ftd3GType.Ftd3GTypeNone; }

        public Task<ulong> GetLTEBandsAvailableAsync() { return Task.FromResult(Number("lteavailable")); }

        public Task<ulong> GetLteBandsLockedAsync() { return Task.FromResult(Number("ltelocked")); }

        public Task<FtdLTEBand> GetLTEBandAsync() { return Task.FromResult((FtdLTEBand)Number("lteband")); }

        public Task<ulong> GetUMTSBandsAvailableAsync() { return Task.FromResult(Number("umtsavailable")); }

        public Task<ulong> GetUMTSBandsLockedAsync() { return Task.FromResult(Number("umtslocked")); }

        public Task<FtdUMTSBand> GetUMTSBandAsync() { return Task.FromResult((FtdUMTSBand)Number("umtsband")); }

        public Task<bool> GetENSModeAsync() { return Task.FromResult(Number("ens") != 0); }

        public Task<bool> GetCMASRMTStatusAsync() { return Task.FromResult(Number("cmas") != 0); }

        public void SetNetworkMode(FtdNetworkMode mode) { Set("mode", (ulong)mode); }

        public void SetLTEBands(ulong mask) { Set("ltelocked", mask); }

        public void SetLTEBand(FtdLTEBand band) { Set("lteband", (ulong)band); }

        public void SetUMTSBands(ulong mask) { Set("umtslocked", mask); }

        public void SetUMTSBand(FtdUMTSBand band) { Set("umtsband", (ulong)band); }

        public void SetENSMode(bool on) { Set("ens", on ? 1UL : 0UL); }

        public void SetCMASRMTStatus(bool on) { Set("cmas", on ? 1UL : 0UL); }

        public void SetSMSStorageLimited(bool limited) { Set("sms", limited ? 1UL : 0UL); }

        private void Set(string name, ulong value)
        {
            changed[name] = "0x" + value.ToString("X");
            HostRecords.Add("modem", name + " = " + changed[name]);
        }

        private string Text(string name)
        {
            string value;
            if (changed.TryGetValue(name, out value)) return value;
            string[] line = Lines().FirstOrDefault(f => f.Length == 2 && f[0] == name);
            return line != null ? line[1] : "";
        }

        private ulong Number(string name)
        {
            string text = Text(name).Trim();
            if (text.StartsWith("0x", StringComparison.OrdinalIgnoreCase)) return ulong.Parse(text.Substring(2), NumberStyles.HexNumber);
            return text.Length == 0 ? 0 : ulong.Parse(text);
        }

        private static IEnumerable<string[]> Lines()
        {
            string path = Environment.GetEnvironmentVariable("PHONE_FTD");
            if (string.IsNullOrEmpty(path) || !File.Exists(path)) return new string[0][];
            return File.ReadAllLines(path).Select(l => l.Split('|')).ToArray();
        }
    }
}
