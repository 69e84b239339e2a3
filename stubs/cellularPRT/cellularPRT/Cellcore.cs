// Stands in for the phone's native cellular radio interface (cellularPRT.Cellcore): the radio's service
// pages, groups and items are read from the file that PHONE_RADIO_SERVICE names, one a line:
//   spc|CODE|RETRIES    page|TYPE|TITLE    group|TITLE    item|TYPE|ATTR|TITLE|VALUE[|OPTION;OPTION...]
// (a group belongs to the page above it, an item to the group above it). Detail calls read and fill the
// caller's query record in place; a function request (group ID 901 and up) is recorded, not run.
using System;
using System.Collections.Generic;
using System.IO;
using System.Runtime.InteropServices;
using System.Text;
using PhoneHostRuntime;

namespace cellularPRT
{
    public sealed class Cellcore
    {
        private const uint Ok = 0, Failed = 1, FirstFunction = 901;
        private const int TitleLength = 64, ValueLength = 256;

        private sealed class Item { public uint Type, Attr; public string Title, Value; public string[] Options; }
        private sealed class Group { public string Title; public List<Item> Items = new List<Item>(); }
        private sealed class Page { public uint Type; public string Title; public List<Group> Groups = new List<Group>(); }

        private readonly List<Page> pages = new List<Page>();
        private string spc = "";
        private uint retries = 15;

        public static Cellcore Factory()
        {
            return new Cellcore();
        }

        public void Initialize()
        {
            pages.Clear();
            string path = Environment.GetEnvironmentVariable("PHONE_RADIO_SERVICE");
            if (string.IsNullOrEmpty(path) || !File.Exists(path)) return;
            foreach (string line in File.ReadAllLines(path))
            {
                string[] f = line.Split('|');
                if (f[0] == "spc" && f.Length >= 3) { spc = f[1]; retries = uint.Parse(f[2]); }
                else if (f[0] == "page" && f.Length >= 3) pages.Add(new Page { Type = uint.Parse(f[1]), Title = f[2] });
                else if (f[0] == "group" && f.Length >= 2 && pages.Count > 0) pages[pages.Count - 1].Groups.Add(new Group { Title = f[1] });
                else if (f[0] == "item" && f.Length >= 5 && pages.Count > 0 && pages[pages.Count - 1].Groups.Count > 0)
                {
                    List<Group> groups = pages[pages.Count - 1].Groups;
                    groups[groups.Count - 1].Items.Add(new Item
                    {
                        Type = uint.Parse(f[1]), Attr = uint.Parse(f[2]), Title = f[3], Value = f[4],
                        Options = f.Length > 5 ? f[5].Split(';') : new string[0]
                    });
                }
            }
        }

        public void Shutdown()
        {
        }

        public void GetPageCount(out uint total, out uint result)
        {
            total = (uint)pages.Count;
            result = Ok;
        }

        public void GetPageDetail(IntPtr query, out uint result)
        {
            Page page = FindPage(Read(query, 0));
            result = page == null ? Failed : Ok;
            if (page == null) return;
            Write(query, 4, page.Type);
            WriteText(query, 8, page.Title, TitleLength);
        }

        public void GetGroupCount(uint pageID, out uint total, out uint result)
        {
            Page page = FindPage(pageID);
            total = page == null ? 0 : (uint)page.Groups.Count;
            result = page == null ? Failed : Ok;
        }

        public void GetGroupName(IntPtr query, out uint result)
        {
            Group group = FindGroup(Read(query, 0), Read(query, 4));
            result = group == null ? Failed : Ok;
            if (group != null) WriteText(query, 8, group.Title, TitleLength);
        }

        public void GetItemCount(uint pageID, uint groupID, out uint total, out uint result)
        {
            Group group = FindGroup(pageID, groupID);
            total = group == null ? 0 : (uint)group.Items.Count;
            result = group == null ? Failed : Ok;
        }

        public void GetItemDetail(IntPtr query, out uint result)
        {
            Item item = FindItem(Read(query, 0), Read(query, 4), Read(query, 8));
            result = item == null ? Failed : Ok;
            if (item == null) return;
            Write(query, 12, item.Type);
            Write(query, 16, item.Attr);
            Write(query, 20, (uint)item.Options.Length);
            WriteText(query, 24, item.Title, TitleLength);
            WriteText(query, 24 + TitleLength * CharSize, item.Value, ValueLength);
        }

        public void SetItemDetail(IntPtr update, out uint result)
        {
            uint groupID = Read(update, 4);
            if (groupID >= FirstFunction)
            {
                HostRecords.Add("radio", "function " + groupID);
                result = Ok;
                return;
            }
            Item item = FindItem(Read(update, 0), groupID, Read(update, 8));
            result = item == null ? Failed : Ok;
            if (item != null) item.Value = ReadText(update, 12, ValueLength);
        }

        public void GetItemOptions(IntPtr query, out uint result)
        {
            Item item = FindItem(Read(query, 0), Read(query, 4), Read(query, 8));
            uint index = Read(query, 12);
            result = item == null || index >= item.Options.Length ? Failed : Ok;
            if (result == Ok) WriteText(query, 16, item.Options[index], ValueLength);
        }

        public void CheckSPC(string input, out uint result)
        {
            result = spc.Length > 0 && input == spc ? Ok : Failed;
        }

        public void GetMaxSPCRetry(out uint count, out uint result)
        {
            count = retries;
            result = Ok;
        }

        private Page FindPage(uint pageID)
        {
            return pageID < pages.Count ? pages[(int)pageID] : null;
        }

        private Group FindGroup(uint pageID, uint groupID)
        {
            Page page = FindPage(pageID);
            return page != null && groupID < page.Groups.Count ? page.Groups[(int)groupID] : null;
        }

        private Item FindItem(uint pageID, uint groupID, uint itemID)
        {
            Group group = FindGroup(pageID, groupID);
            return group != null && itemID < group.Items.Count ? group.Items[(int)itemID] : null;
        }

        private static uint Read(IntPtr record, int offset)
        {
            return (uint)Marshal.ReadInt32(record, offset);
        }

        private static void Write(IntPtr record, int offset, uint value)
        {
            Marshal.WriteInt32(record, offset, (int)value);
        }

        // Text fields are fixed-length, in the characters the caller's records use (CharSet.Auto: UTF-16 on
        // Windows, UTF-8 elsewhere), ending with a terminator.
        private static readonly int CharSize = OperatingSystem.IsWindows() ? 2 : 1;

        private static Encoding TextEncoding
        {
            get { return CharSize == 1 ? Encoding.UTF8 : Encoding.Unicode; }
        }

        private static void WriteText(IntPtr record, int offset, string text, int length)
        {
            int size = CharSize;
            byte[] field = new byte[length * size];
            byte[] bytes = TextEncoding.GetBytes(text ?? "");
            Array.Copy(bytes, field, Math.Min(bytes.Length, field.Length - size));
            Marshal.Copy(field, 0, record + offset, field.Length);
        }

        private static string ReadText(IntPtr record, int offset, int length)
        {
            byte[] field = new byte[length * CharSize];
            Marshal.Copy(record + offset, field, 0, field.Length);
            return TextEncoding.GetString(field).Split('\0')[0];
        }
    }
}
