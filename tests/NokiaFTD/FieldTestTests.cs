using System;
using System.IO;
using System.Reflection;
using System.Windows.Threading;
using PhoneHost;
using Xunit;

namespace Tests.NokiaFTD
{
    /// <summary>The field-test pages, dialled from the launcher (*#3282 on a phone without the carrier set).</summary>
    [Collection("PhoneHost")]
    public class FieldTestTests : IDisposable
    {
        private readonly string modemFile = Path.GetTempFileName();

        public FieldTestTests()
        {
            File.WriteAllLines(modemFile, new[]
            {
                "operator|Example Mobile", "modes|14", "mode|14", "lteavailable|0x5", "ltelocked|0x1",
                "group|1|Serving cell", "item|1|RSRP|-95 dBm", "item|2|Band|LTE 1",
                "group|2|Neighbour cells", "item|1|Count|3",
            });
            Environment.SetEnvironmentVariable("PHONE_FTD", modemFile);
            // The settings model lives as long as the app, which a test starts afresh.
            Type settings = typeof(Nokia.FTD.Views.MainPage).Assembly.GetType("Nokia.FTD.ViewModels.SettingsModel");
            settings.GetField("instance", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, Activator.CreateInstance(settings, true));
        }

        public void Dispose()
        {
            Environment.SetEnvironmentVariable("PHONE_FTD", null);
            File.Delete(modemFile);
        }

        private static Host Dial()
        {
            Host host = new Host();
            host.Start("Launcher", "/MainPage.xaml?DialString=*%233282");
            host.Execute("tap continue");
            return host;
        }

        [Fact]
        public void MainPage_ListsTheModemsGroups_AfterTheWarning()
        {
            Host host = Dial();
            string shown = host.Execute("show");
            Assert.Contains("ApplicationTitle (TextBlock) text=\"Example Mobile\"", shown);
            Assert.Contains("GroupListBox (ListBox) items=2", shown);
            Assert.Contains("\"Neighbour cells\"", shown);
        }

        [Fact]
        public void ItemList_ShowsAGroupsReadings_AndRefreshesThemWhilePolling()
        {
            Host host = Dial();
            host.Execute("select GroupListBox 0");
            Assert.Contains("\"RSRP | -95 dBm\"", host.Execute("show"));

            File.WriteAllText(modemFile, File.ReadAllText(modemFile).Replace("-95 dBm", "-101 dBm"));
            DispatcherLoop.Current.Advance(TimeSpan.FromSeconds(4));
            Assert.Contains("\"RSRP | -101 dBm\"", host.Execute("show"));

            host.Execute("appbar stop");
            File.WriteAllText(modemFile, File.ReadAllText(modemFile).Replace("-101 dBm", "-90 dBm"));
            DispatcherLoop.Current.Advance(TimeSpan.FromSeconds(4));
            Assert.Contains("\"RSRP | -101 dBm\"", host.Execute("show"));
        }

        [Fact]
        public void Settings_OfferEachNetworkModeOnce_AndStartOnAutomatic()
        {
            Host host = Dial();
            host.Execute("appbar settings");
            Assert.Contains("networkTypePicker (ListPicker) items=4 selected=\"automatic\"", host.Execute("show"));
        }

        [Fact]
        public void Settings_SendTheNetworkModeAndTheLockedLteBands_AndNoBandMeansAll()
        {
            Host host = Dial();
            host.Execute("appbar settings");
            Assert.Contains("[modem] mode = 0x8", host.Execute("select networkTypePicker 3"));
            Assert.DoesNotContain("lteBandsPicker (ListPicker) items=2 collapsed", host.Execute("show"));

            // The pick of LTE Band 3 locks it beside Band 1; unpicking both leaves every band locked.
            Assert.Contains("[modem] ltelocked = 0x5", host.Execute("select lteBandsPicker 1"));
            host.Execute("select lteBandsPicker 0");
            Assert.Contains("[modem] ltelocked = 0x5", host.Execute("select lteBandsPicker 1"));
        }
    }
}
