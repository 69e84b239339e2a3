using System;
using System.IO;
using System.Threading;
using PhoneHost;
using Xunit;

namespace Tests.eMMCCleaner
{
    /// <summary>The storage check's map data page over the phone's drives and the storage daemon's summary.</summary>
    [Collection("PhoneHost")]
    public class MapDataTests : IDisposable
    {
        private readonly string data = Path.Combine(Path.GetTempPath(), "emmc-" + Guid.NewGuid().ToString("N"));
        private readonly string cwd = Directory.GetCurrentDirectory();

        public MapDataTests()
        {
            Directory.CreateDirectory(Path.Combine(data, "C:", "Data", "Maps", "europe"));
            File.WriteAllBytes(Path.Combine(data, "C:", "Data", "Maps", "europe", "finland.map"), new byte[3 * 1024 * 1024]);
            File.WriteAllLines(Path.Combine(data, "drives.txt"), new[] { "c:/data|32000000000|12884901888", "d:/|64000000000|60129542144" });
            Environment.SetEnvironmentVariable("PHONE_APPDATA", data);
            Directory.SetCurrentDirectory(data);
            Environment.SetEnvironmentVariable("PHONE_EMMC", Path.Combine(data, "drives.txt"));
            Environment.SetEnvironmentVariable("PHONE_REGISTRY", Path.Combine(data, "phone.reg"));
        }

        public void Dispose()
        {
            Environment.SetEnvironmentVariable("PHONE_APPDATA", null);
            Directory.SetCurrentDirectory(cwd);
            Directory.Delete(data, true);
            Environment.SetEnvironmentVariable("PHONE_EMMC", null);
            Environment.SetEnvironmentVariable("PHONE_REGISTRY", null);
        }

        [Fact]
        public void MapData_ShowsTheMapsAndFreeSpaceOfEachDrive_AndMovesMapStorageToTheSDCard()
        {
            Host host = new Host();
            host.Start("eMMCCleaner", "/MapData.xaml");
            string page = host.Execute("show");
            for (int wait = 0; wait < 50 && !page.Contains("MapsPhoneValue (TextBlock) text=\"3 MB\""); wait++)
            {
                Thread.Sleep(100);
                page = host.Execute("show");
            }
            Assert.Contains("MapsPhoneValue (TextBlock) text=\"3 MB\"", page);
            Assert.Contains("FreeSpaceValue (TextBlock) text=\"12 GB\"", page);
            Assert.Contains("FreeSpaceSDCardValue (TextBlock) text=\"56 GB\"", page);
            Assert.Contains("MapsPhone (TextBlock) text=\"Maps on Phone:\"", page);
            Assert.Contains("MapDownloaderButton (Button) content=\"Maps\"", page);

            string moved = host.Execute("select TargetStorageListPicker 1");
            Assert.Contains("[registry] System\\Maps\\Storage\\UseExternalStorage = 1", moved);
            Assert.Contains("[registry] Software\\OEM\\Nokia\\eMMCCleaner\\2.0\\uSD = 1", moved);
            // The choice is written into the registry file, which the next start reads.
            Assert.Contains("[System\\Maps\\Storage]\n\"UseExternalStorage\"=dword:00000001", File.ReadAllText(Path.Combine(data, "phone.reg")).Replace("\r", ""));
            Assert.Contains("[registry] System\\Maps\\Storage\\UseExternalStorage = 0", host.Execute("select TargetStorageListPicker 0"));
        }
    }
}
