using System;
using System.Globalization;
using System.IO;
using System.Windows;
using Nokia.SilentInstaller.Runtime;
using Nokia.SilentInstaller.TestUI;
using PhoneHost;
using Xunit;

namespace Tests.NokiaSilentInstallerTestUI
{
    public class SilentInstallerTestUITests
    {
        [Fact]
        public void MainPage_ListsTheInstallsOfTheChosenSet_WithTheirCounts()
        {
            string file = Path.GetTempFileName();
            try
            {
                File.WriteAllText(file,
                    "[SOFTWARE\\OEM\\Nokia\\SIAgent\\Tier3]\n\"TotalAppCount\"=dword:00000004\n\"WorkCompletedForSession\"=dword:00000001\n" +
                    "[SOFTWARE\\OEM\\Nokia\\SIAgent\\Tier3\\{a1}]\n\"Installed\"=dword:00000002\n\"Progress\"=dword:00000064\n" +
                    "\"InstallStartTime\"=\"2026-01-01 10:00:01.500\"\n\"InstallEndTime\"=\"2026-01-01 10:00:04.000\"\n" +
                    "[SOFTWARE\\OEM\\Nokia\\SIAgent\\Tier3\\{a2}]\n\"Installed\"=dword:00000001\n\"Progress\"=dword:00000014\n" +
                    "[SOFTWARE\\OEM\\Nokia\\SIAgent\\Tier3\\{a3}]\n\"Installed\"=dword:00000000\n" +
                    "[SOFTWARE\\OEM\\Nokia\\SIAgent\\Multivariant\\{m1}]\n\"Installed\"=dword:00000002\n");
                Environment.SetEnvironmentVariable("PHONE_REGISTRY", file);
                Host host = new Host();
                host.Start("Nokia.SilentInstaller.TestUI");
                Assert.Contains("ItemListBox (ListBox) items=3", host.Execute("show"));
                ApplicationViewModel model = (ApplicationViewModel)((FrameworkElement)host.Page).DataContext;
                Assert.Equal("Total Applications (4)\r\nInstalled (1), Staged (1), Failed (1), Others (1)", model.SubTitle);
                Assert.Equal("Total installation time is 2.5 s", model.TotalTime);

                host.Execute("tap hyperlink");
                string page = host.Execute("show");
                Assert.Contains("titleTextBlock (TextBlock) text=\"Multivariant Status\"", page);
                Assert.Contains("ItemListBox (ListBox) items=1", page);
            }
            finally
            {
                Environment.SetEnvironmentVariable("PHONE_REGISTRY", null);
                File.Delete(file);
            }
        }

        [Fact]
        public void ViewItem_Times_ParseOrFallBack_AndUpdatesOnlyTakeTheSameApp()
        {
            ApplicationViewItem item = new ApplicationViewItem(new AppData { Id = "a", InstallStartTime = "2026-01-01 10:00:05", InstallEndTime = "2026-01-01 10:00:04" });
            Assert.Equal(-1, item.TotalTime);
            Assert.Equal("", new ApplicationViewItem(new AppData { Id = "b", InstallEndTime = "" }).InstallEndTime);
            Assert.Equal("Unknown", new ApplicationViewItem(new AppData { Id = "c", InstallEndTime = "late" }).InstallEndTime);
            Assert.Equal(0, new ApplicationViewItem(new AppData { Id = "d", InstallStartTime = "x", InstallEndTime = "y" }).TotalTime);
            Assert.Throws<ArgumentNullException>(() => new ApplicationViewItem(null));

            item.UpdateApplicationViewItem(new AppData { Id = "other", Installed = 2 });
            Assert.Equal(0, item.Installed);
            item.UpdateApplicationViewItem(new AppData { Id = "a", Installed = 2 });
            Assert.Equal(2, item.Installed);
        }

        [Fact]
        public void ViewItem_Times_ShowAnAfternoonOnTheTwentyFourHourClock()
        {
            ApplicationViewItem item = new ApplicationViewItem(new AppData { Id = "a", InstallStartTime = "2014-05-01 14:05:07.250", InstallEndTime = "2014-05-01 14:05:09.750" });
            Assert.Equal("14:05:07.250", item.InstallStartTime);
            Assert.Equal("14:05:09.750", item.InstallEndTime);
        }

        [Fact]
        public void Converters_NameTheKnownStatuses_AndShowPercent()
        {
            InstallationStatusConverter status = new InstallationStatusConverter();
            Assert.Equal("Staged", status.Convert(1, typeof(string), null, CultureInfo.InvariantCulture));
            Assert.Null(status.Convert(7, typeof(string), null, CultureInfo.InvariantCulture));
            Assert.Equal("Unknown", status.Convert(null, typeof(string), null, CultureInfo.InvariantCulture));
            Assert.Equal("42 %", new InstallationProgressConverter().Convert(42, typeof(string), null, CultureInfo.InvariantCulture));
        }
    }
}
