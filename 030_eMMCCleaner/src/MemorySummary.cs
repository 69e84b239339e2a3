/*
 * Reads the storage summary that a background cleaner daemon writes as an XML file, and maps it to
 * the object model declared here for XmlSerializer. SummaryRefresh deletes any old summary files,
 * asks the daemon over RPC to rebuild them, then waits until the daemon is idle and the file
 * exists before parsing it into the static Summary property. If parsing fails, names on Deletable
 * lines are XML-escaped into a second file, and that copy is parsed instead. A lock lets only one
 * refresh run at a time; pages poll Summary and SummaryRefreshed from worker threads to know when
 * data is available.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Xml.Serialization;
using System.Windows;
using System.Threading;

namespace eMMCCleaner
{
    #region Emmc memory summary object model

    /// <summary>
    /// Root of the summary; its element name is supplied by the XmlRootAttribute passed to the
    /// serializer in GetMemorySummary.
    /// </summary>
    [XmlType(AnonymousType = true)]
    public class EmmcMemorySummary
    {
        [XmlElement(ElementName = "eMMCCleanerService")]
        public eMMCCleanerServiceInfo eMMCCleanerService { get; set; }

        [XmlArray(ElementName = "Applications"), XmlArrayItem(ElementName = "ApplicationInfo")]
        public List<ApplicationInfo> Applications { get; set; }

        [XmlArray(ElementName = "DirSummary"), XmlArrayItem(ElementName = "SummaryEntry")]
        public List<SummaryEntry> DirSummary { get; set; }

        [XmlArray(ElementName = "DirectorySizes"), XmlArrayItem(ElementName = "DirEntry")]
        public List<DirEntry> DirectorySizes { get; set; }

        [XmlArray(ElementName = "DeletableFilesSummary"), XmlArrayItem(ElementName = "Deletable")]
        public List<Deletable> DeletableFilesSummary { get; set; }

        //Default constructor initializes collections
        public EmmcMemorySummary()
        {
            // Three of the four lists start empty here, so code reading them gets an empty list
            // rather than null when they hold no entries.
            Applications = new List<ApplicationInfo>();
            DirSummary = new List<SummaryEntry>();
            DirectorySizes = new List<DirEntry>();
        }
    }

    #region Emmc memory summary entries
    public class eMMCCleanerServiceInfo
    {
        [XmlAttribute(AttributeName = "Version")]
        public string Version { get; set; }
    }

    public class ApplicationInfo
    {

        [XmlAttribute(AttributeName = "guid")]
        public string guid { get; set; }

        [XmlAttribute(AttributeName = "size")]
        public ulong size { get; set; }

        [XmlAttribute(AttributeName = "datasize")]
        public ulong datasize { get; set; }

        [XmlAttribute(AttributeName = "ProgDirs")]
        public uint ProgDirs { get; set; }

        [XmlAttribute(AttributeName = "ProgFiles")]
        public uint ProgFiles { get; set; }

        [XmlAttribute(AttributeName = "DataDirs")]
        public uint DataDirs { get; set; }

        [XmlAttribute(AttributeName = "DataFiles")]
        public uint DataFiles { get; set; }

        /// <summary>
        /// Program size plus data size, for example 1000 + 500 = 1500; as a read-only property it
        /// is not serialized.
        /// </summary>
        public ulong TotalBytes { get { return size + datasize; } }
    }

    public class SummaryEntry
    {
        [XmlAttribute(AttributeName = "id")]
        public string id {get; set;}

        [XmlAttribute(AttributeName = "size")]
        public ulong size { get; set; }

        [XmlAttribute(AttributeName = "numDirs")]
        public uint numDirs { get; set; }

        [XmlAttribute(AttributeName = "numFiles")]
        public uint numFiles { get; set; }
    }

    public class DirEntry
    {
        [XmlAttribute(AttributeName = "id")]
        public string id { get; set; }

        [XmlAttribute(AttributeName = "FreeBytes")]
        public ulong FreeBytes { get; set; }

        [XmlAttribute(AttributeName = "TotalBytes")]
        public ulong TotalBytes { get; set; }

        [XmlAttribute(AttributeName = "TotalFreeBytes")]
        public ulong TotalFreeBytes { get; set; }
    }

    public class Deletable
    {
        [XmlAttribute(AttributeName = "id")]
        public string id { get; set; }

        [XmlAttribute(AttributeName = "name")]
        public string name { get; set; }

        [XmlAttribute(AttributeName = "time")]
        public string time { get; set; }

        [XmlAttribute(AttributeName = "size")]
        public ulong size { get; set; }

        [XmlAttribute(AttributeName = "ftL")]
        public uint ftL { get; set; }

        [XmlAttribute(AttributeName = "ftH")]
        public uint ftH { get; set; }

        /// <summary>
        /// Rebuilds a 64-bit Windows file time from its high and low halves, for example ftH = 1
        /// and ftL = 2 give 4294967298.
        /// </summary>
        public ulong FileTime { get { return ((ulong)ftH << 32) | (ulong)ftL; } }
        /// <summary>
        /// DateTime.FromFileTime treats the value as 100-nanosecond ticks since 1601 UTC and
        /// returns local time.
        /// </summary>
        public DateTime FileDateTime { get { return DateTime.FromFileTime((long)FileTime); } }
    }
    #endregion
    #endregion

    /// <summary>
    /// Static class for memory summary data handling
    /// </summary>
    static class MemorySummary
    {
        /// <summary>
        /// True from the start of a maps refresh until it ends, including the time spent waiting
        /// for the lock.
        /// </summary>
        internal static bool MapsRefreshQueued { get; set; }
        /// <summary>
        /// Replaced only after a successful daemon trigger; it becomes null when both the normal
        /// and the fixed parse fail, and keeps its old value when the trigger fails.
        /// </summary>
        internal static EmmcMemorySummary Summary { get; private set; }
        /// <summary>
        /// True once a refresh has ended, whether or not it gave a summary.
        /// </summary>
        internal static bool SummaryRefreshed { get; private set; }
        /// <summary>
        /// Created on first use and held for the life of the process to serialize refreshes.
        /// </summary>
        static Object _thisLock;

        /// <summary>
        /// Refresh summary file before updating data
        /// </summary>
        internal static void SummaryRefresh(RefreshType type)
        {
            if(type == RefreshType.Maps)
            {
                MapsRefreshQueued = true;
            }

            if (_thisLock == null)
            {
                _thisLock = new Object();
            }

            lock (_thisLock)
            {
                if (type != RefreshType.Maps)
                {
                    // Refreshes other than maps wait, polling every 200 ms, until
                    // ApplicationPageContent reports its items ready.
                    while (!ApplicationPageContent.IsApplicationItemsReady)
                    {
                        Thread.Sleep(200);
                    }
                }

                try
                {
                    // Old summary files are removed first so WaitSummaryFile cannot mistake a
                    // stale file for the new one; a failed delete is logged and the refresh goes
                    // on.
                    if (File.Exists("C:/Data/SharedData/OEM/Public/emmcdata/emmccleaner.xml"))
                    {
                        File.Delete("C:/Data/SharedData/OEM/Public/emmcdata/emmccleaner.xml");
                    }
                }
                catch (Exception e)
                {
                    NACUtils.LogNonUIErrorEvent("Storage file delete failure: " + e.ToString());
                }

                try
                {
                    if (File.Exists("C:/Data/SharedData/OEM/Public/emmcdata/emmccleaner_fixed.xml"))
                    {
                        File.Delete("C:/Data/SharedData/OEM/Public/emmcdata/emmccleaner_fixed.xml");
                    }
                }
                catch (Exception e)
                {
                    NACUtils.LogNonUIErrorEvent("Fixed storage file delete failure: " + e.ToString());
                }

                //Trigger the daemon to refresh storage info
                uint ret = Utils.RPCeMMCCleaner.Trigger();
                // A nonzero return is logged in hex and the summary file is not awaited, since the
                // daemon will not write a new one.
                if (ret != 0)
                {
                    NACUtils.LogNonUIErrorEvent("eMMCRPC trigger error 0x" + ret.ToString("X4"));
                }
                else
                {
                    //Get the new summary
                    Summary = GetMemorySummary();
                }
                // Set even when the trigger failed, which ends the polling loop in
                // MapData.OnNavigatedTo.
                SummaryRefreshed = true;

                if (type != RefreshType.Maps)
                {
                    // Only refreshes other than maps force a garbage collection after loading.
                    GC.Collect();
                }
            }

            if (type == RefreshType.Maps)
            {
                MapsRefreshQueued = false;
            }

        }

        /// <summary>
        /// Read memory summary data from summary file
        /// </summary>
        private static EmmcMemorySummary GetMemorySummary()
        {
            //Read the summary file
            EmmcMemorySummary MemoryData = null;

            // Blocks until the daemon reports idle and the new file exists.
            WaitSummaryFile();

            try
            {
                // Any exception from opening or deserializing the file falls through to the
                // fixed-file attempt below.
                XmlSerializer xSerializer = new XmlSerializer(typeof(EmmcMemorySummary), new XmlRootAttribute("EmmcMemorySummary"));

                using (FileStream fs = new FileStream("C:/Data/SharedData/OEM/Public/emmcdata/emmccleaner.xml", FileMode.Open))
                {
                    MemoryData = (EmmcMemorySummary)xSerializer.Deserialize(fs);
                }
            }
            catch
            {
                //Try with fixed summary xml
                try
                {
                    // The fixed copy is written first and then parsed; if that also fails the
                    // error is logged and null is returned.
                    FixSummaryFile("C:/Data/SharedData/OEM/Public/emmcdata/emmccleaner.xml");
                    XmlSerializer xSerializerFixed = new XmlSerializer(typeof(EmmcMemorySummary), new XmlRootAttribute("EmmcMemorySummary"));

                    using (FileStream fs = new FileStream("C:/Data/SharedData/OEM/Public/emmcdata/emmccleaner_fixed.xml", FileMode.Open))
                    {
                        MemoryData = (EmmcMemorySummary)xSerializerFixed.Deserialize(fs);
                    }
                    NACUtils.LogNonUIEvent("emmccleaner_fixed.xml summary file is used.");
                }
                catch (Exception e)
                {
                    NACUtils.LogNonUIErrorEvent("Failed to get storage data: " + e.ToString());
                }
            }

            return MemoryData;
        }

        /// <summary>
        /// Fix the illegal characters in summary file
        /// </summary>
        private static void FixSummaryFile(string filePath)
        {
            // Copies the summary line by line, changing only the name attribute of lines starting
            // with <Deletable.
            using (FileStream inputFs = File.OpenRead(filePath))
            {
                using (StreamReader sr = new StreamReader(inputFs))
                {
                    using (StreamWriter sw = File.CreateText("C:/Data/SharedData/OEM/Public/emmcdata/emmccleaner_fixed.xml"))
                    {
                        string line;
                        while ((line = sr.ReadLine()) != null)
                        {
                            if (line.TrimStart().StartsWith("<Deletable "))
                            {
                                // The name is taken as the text between ` name="` (7 characters,
                                // hence the + 7) and the next `" size=`, so quotes inside the name
                                // are included and escaped.
                                int nameStartPos = line.IndexOf(" name=\"");
                                int nameEndPos = line.IndexOf("\" size=");

                                if (nameStartPos > 0 && nameEndPos > 0 && nameStartPos + 7 < nameEndPos)
                                {
                                    string xmlFileName = line.Substring(nameStartPos + 7, nameEndPos - nameStartPos - 7);
                                    // & is replaced first so the ampersands in entities added
                                    // afterwards are not escaped a second time; for example a&b<c
                                    // becomes a&amp;b&lt;c.
                                    string fixedXmlFileName = xmlFileName.Replace("&", "&amp;").
                                                                          Replace("<", "&lt;").
                                                                          Replace(">", "&gt;").
                                                                          Replace("\"", "&quot;").
                                                                          Replace("\'", "&apos;");
                                    sw.WriteLine(line.Replace(xmlFileName, fixedXmlFileName));
                                }
                            }
                            else
                            {
                                sw.WriteLine(line);
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Wait until the summary file has been created by eMMCCleaner daemon
        /// </summary>
        private static void WaitSummaryFile()
        {
            // Polls every 200 ms with no time limit; it returns only when Busy() gives 0 and the
            // summary file exists.
            while (Utils.RPCeMMCCleaner.Busy() != 0 || !File.Exists("C:/Data/SharedData/OEM/Public/emmcdata/emmccleaner.xml"))
            {
                Thread.Sleep(200);
            }
        }
    }
}
