// Stands in for the phone's native RPCeMMCCleaner.WindowsPhoneRuntimeComponent: the client of the storage daemon
// (version 2.0, which also scans the SD card). The drives are the lines `DRIVE|TOTAL|FREE` (bytes; DRIVE as the app
// names it, e.g. c:/data or d:/, the SD card) of the file that PHONE_EMMC names; a drive not listed is not there.
// A trigger makes the daemon write its storage summary, C:/Data/SharedData/OEM/Public/emmcdata/emmccleaner.xml in
// the data folder, with the map data it finds: MapsCache is the files under C:/Data/Maps, uSDMapData those under
// D:/Maps. Calls return 0 on success.
using System;
using System.IO;
using System.Linq;
using System.Xml.Linq;

namespace RPCeMMCCleaner
{
    public sealed class WindowsPhoneRuntimeComponent
    {
        private const uint ErrorPathNotFound = 3;
        private const string SummaryFile = "C:/Data/SharedData/OEM/Public/emmcdata/emmccleaner.xml";

        public WindowsPhoneRuntimeComponent()
        {
            Directory.CreateDirectory("C:/Data/SharedData/OEM/Public/emmccleaner/2.0");
        }

        public uint DiskFreeSpace(string drive, out ulong total, out ulong free)
        {
            total = 0;
            free = 0;
            string file = Environment.GetEnvironmentVariable("PHONE_EMMC");
            string[] line = string.IsNullOrEmpty(file) || !File.Exists(file) ? null : File.ReadAllLines(file)
                .Select(l => l.Split('|')).FirstOrDefault(l => l.Length == 3 && string.Equals(l[0].Trim(), drive, StringComparison.OrdinalIgnoreCase));
            if (line == null)
                return ErrorPathNotFound;
            total = ulong.Parse(line[1].Trim());
            free = ulong.Parse(line[2].Trim());
            return 0;
        }

        public uint Trigger()
        {
            Directory.CreateDirectory(Path.GetDirectoryName(SummaryFile));
            new XDocument(new XElement("EmmcMemorySummary",
                new XElement("eMMCCleanerService", new XAttribute("Version", "2.0")),
                new XElement("DirSummary", Entry("MapsCache", "C:/Data/Maps"), Entry("uSDMapData", "D:/Maps")))).Save(SummaryFile);
            return 0;
        }

        public uint Busy()
        {
            return 0;
        }

        private static XElement Entry(string id, string folder)
        {
            bool there = Directory.Exists(folder);
            FileInfo[] files = there ? new DirectoryInfo(folder).GetFiles("*", SearchOption.AllDirectories) : new FileInfo[0];
            return new XElement("SummaryEntry", new XAttribute("id", id), new XAttribute("size", files.Sum(f => f.Length)),
                new XAttribute("numDirs", there ? Directory.GetDirectories(folder, "*", SearchOption.AllDirectories).Length : 0),
                new XAttribute("numFiles", files.Length));
        }
    }
}
