// Stands in for the phone's native LorsaRex runtime (LorsaRexCellularBridge): the device's data is the file that
// PHONE_LORSAREX names, one entry a line (an item belongs to the group above it):
//   group|ID|NAME[|FLAGS]   FLAGS, comma-separated: dynamic (polled values); reset or reboot (writing the group asks
//                           the device to reset or reboot: recorded, not done); code=DIGITS (the group takes the lock
//                           code: a write is right only with that code, and is not kept)
//   item|ID|NAME|UITYPE|EDITABLE|VALUE[|VALID;VALUES]   UITYPE 0 text, 1 password, 2 list, 3 toggle, 4 custom;
//                           EDITABLE 0 or 1
// A group written with SetGroup has its modified items checked against the file's (editable; a list's or toggle's value
// one of its valid values) and, if all pass, saved back into the file; the operation result is then 0, else E_FAIL.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using PhoneHostRuntime;

namespace LorsaRex.Runtime
{
    public sealed class LorsaRexCellularBridge
    {
        private const int Ok = 0, Failed = unchecked((int)0x80004005);
        private static LorsaRexCellularBridge instance;
        private int result;

        public static LorsaRexCellularBridge GetInstance()
        {
            return instance ?? (instance = new LorsaRexCellularBridge());
        }

        public LorsaRexGroup[] Groups { get; private set; }

        public int GetOperationResult()
        {
            return result;
        }

        public void DeInit() { }

        public Task GetGroupsAsync()
        {
            string[][] lines = Lines();
            result = lines == null ? Failed : Ok;
            Groups = (lines ?? new string[0][]).Where(f => f[0] == "group" && f.Length >= 3)
                .Select(f => new LorsaRexGroup(int.Parse(f[1]), f[2], f.Length > 3 ? f[3] : "")).ToArray();
            return Task.CompletedTask;
        }

        public LorsaRexGroup GroupFromId(int id)
        {
            return Groups == null ? null : Groups.FirstOrDefault(g => g.Id == id);
        }

        /// <summary>Reads the group's items from the device into the group's items, dropping edits not yet written.</summary>
        public Task GetItemsAsync(LorsaRexGroup group, bool refresh)
        {
            if (group == null) throw new ArgumentNullException("group");
            string[][] lines = Lines() ?? new string[0][];
            List<LorsaRexItem> read = ItemLines(lines, group.Id).Select(i => Item(lines[i])).ToList();
            if (group.Items == null) group.Items = read;
            foreach (LorsaRexItem item in group.Items)
            {
                LorsaRexItem stored = read.FirstOrDefault(r => r.Id == item.Id);
                if (stored != null) item.Read(stored.Value);
            }
            result = Ok;
            return Task.CompletedTask;
        }

        public Task SetGroupAsync(LorsaRexGroup group)
        {
            SetGroup(group);
            return Task.CompletedTask;
        }

        public int SetGroup(LorsaRexGroup group)
        {
            result = Write(group) ? Ok : Failed;
            return result;
        }

        public void SystemReboot()
        {
            HostRecords.Add("device", "reboot");
        }

        /// <summary>Checks the modified items against the device's own (the file's) and, if all pass, saves them.</summary>
        private bool Write(LorsaRexGroup group)
        {
            List<LorsaRexItem> modified = group.Items.Where(i => i.IsValueModified).ToList();
            string code = group.Flags.Split(',').Where(f => f.StartsWith("code=")).Select(f => f.Substring(5)).FirstOrDefault();
            if (code != null) return modified.Count > 0 && modified.All(i => i.Value == code);
            string[][] lines = Lines();
            if (lines == null) return false;
            List<int> stored = ItemLines(lines, group.Id).ToList();
            foreach (LorsaRexItem item in modified)
            {
                LorsaRexItem own = stored.Select(i => Item(lines[i])).FirstOrDefault(i => i.Id == item.Id);
                bool listed = own != null && (own.UIType == 2 || own.UIType == 3);
                if (own == null || !own.IsEditable || (listed && !own.ValidValues.Contains(item.Value))) return false;
            }
            foreach (int i in stored)
            {
                LorsaRexItem item = modified.FirstOrDefault(m => m.Id == int.Parse(lines[i][1]));
                if (item != null) lines[i][5] = item.Value;
            }
            File.WriteAllLines(Environment.GetEnvironmentVariable("PHONE_LORSAREX"), lines.Select(f => string.Join("|", f)));
            if (group.HasFlag("reset")) HostRecords.Add("device", "reset to factory defaults (" + group.Name + ")");
            if (group.HasFlag("reboot")) HostRecords.Add("device", "reboot (" + group.Name + ")");
            return true;
        }

        private static LorsaRexItem Item(string[] f)
        {
            return new LorsaRexItem(int.Parse(f[1]), f[2], int.Parse(f[3]), f[4] == "1", f[5], f.Length > 6 ? f[6].Split(';') : new string[0]);
        }

        /// <summary>The indexes of the group's item lines.</summary>
        private static IEnumerable<int> ItemLines(string[][] lines, int groupId)
        {
            int current = -1;
            for (int i = 0; i < lines.Length; i++)
            {
                if (lines[i][0] == "group" && lines[i].Length >= 3) current = int.Parse(lines[i][1]);
                else if (lines[i][0] == "item" && lines[i].Length >= 6 && current == groupId) yield return i;
            }
        }

        private static string[][] Lines()
        {
            string path = Environment.GetEnvironmentVariable("PHONE_LORSAREX");
            if (string.IsNullOrEmpty(path) || !File.Exists(path)) return null;
            return File.ReadAllLines(path).Select(l => l.Split('|')).ToArray();
        }
    }
}
