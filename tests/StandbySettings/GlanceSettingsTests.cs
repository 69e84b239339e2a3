using System;
using System.IO;
using Nokia.StandbySettings;
using PhoneHost;
using PhoneHostRuntime;
using Xunit;

namespace Tests.StandbySettings
{
    /// <summary>The glance screen settings over the glance service's settings file.</summary>
    [Collection("PhoneHost")]
    public class GlanceSettingsTests : IDisposable
    {
        private readonly string glance = Path.Combine(Path.GetTempPath(), "glance-" + Guid.NewGuid().ToString("N") + ".txt");

        public GlanceSettingsTests()
        {
            Environment.SetEnvironmentVariable("PHONE_GLANCE", glance);
            Environment.SetEnvironmentVariable("PHONE_OS_VERSION", "8.10.14219.0");
            App.StandbyScreenApi = null;
        }

        public void Dispose()
        {
            Environment.SetEnvironmentVariable("PHONE_GLANCE", null);
            Environment.SetEnvironmentVariable("PHONE_OS_VERSION", null);
            HostRecords.Answer = null;
            File.Delete(glance);
        }

        private string started;

        private Host Start(string mode = "Full", string features = "", string nightMode = "Off", string nightFeatures = "NightModeColor,NightModeHide,")
        {
            File.WriteAllLines(glance, new[] { "Features=Date,AppStatus,AppGraphic,LockScreenSettings," + nightFeatures + "PanelProperties" + features,
                "Panel=OLED", "PanelWidthMm=60", "PanelHeightMm=100", "PanelWidthPixels=720", "ServiceVersion=1.2.10491.0", "Mode=" + mode,
                "DrawElements=107", "NightMode=" + nightMode, "NightModeStartHour=23", "NightModeStartMinute=0", "NightModeEndHour=7", "NightModeEndMinute=0",
                "AlwaysOnInCharger=0", "Apps={11111111-1111-1111-1111-111111111111}|Clock;{22222222-2222-2222-2222-222222222222}|Weather",
                "CurrentAppGraphicProvider={11111111-1111-1111-1111-111111111111}" });
            Host host = new Host();
            started = host.Start("StandbySettings", "/Pages/MainPageBlue.xaml");
            return host;
        }

        [Fact]
        public void GlanceMode_IsWrittenAndNamesTheTile()
        {
            string changed = Start().Execute("select StandbyScreenModeList.MultiValue 3");
            Assert.Contains("[glance] Mode = AlwaysOn", changed);
            Assert.Contains("Title=Always on", changed);
            Assert.Contains("Mode=AlwaysOn", File.ReadAllText(glance));
        }

        [Fact]
        public void NightMode_TheColourAndTheTimesAreWritten()
        {
            Host host = Start();
            Assert.Contains("SetTimePanel (Grid) collapsed", host.Execute("show"));
            string red = host.Execute("select NightModeSelector.MultiValue 1");
            Assert.Contains("[glance] NightMode = Scheduled", red);
            Assert.Contains("[glance] NightModeCustomColor = #FFFF0000", red);

            string start = host.Execute("text StartTime.TimeValue 22:30");
            Assert.Contains("[glance] NightModeStartHour = 22", start);
            Assert.Contains("[glance] NightModeStartMinute = 30", start);
            Assert.DoesNotContain("[glance]", host.Execute("text EndTime.TimeValue 07:00"));

            string hide = host.Execute("select NightModeSelector.MultiValue 4");
            Assert.Contains("[glance] SwitchOffInNightMode = 1", hide);
            Assert.Contains("[glance] NightModeCustomColor = ", hide);
        }

        [Fact]
        public void NightMode_WithoutColourSupport_AScheduledNightModeShowsAsOn()
        {
            Host host = Start(nightMode: "Scheduled", nightFeatures: "");
            Assert.Contains("MultiValue (ListPicker) items=2 selected=\"Night mode\"", host.Execute("show"));
            Assert.Contains("[glance] NightMode = Off", host.Execute("select NightModeSelector.MultiValue 0"));
        }

        [Fact]
        public void AlwaysOnWhileCharging_IsOfferedForTheFullAndQuickModesOnly()
        {
            Host host = Start(features: ",Builtinhardwarelight");
            Assert.Contains("[glance] AlwaysOnInCharger = 1", host.Execute("tap AlwaysOnCharging"));

            App.StandbyScreenApi = null;
            Assert.Contains("AlwaysOnChargingPanel (StackPanel) collapsed", Start("AlwaysOn", ",Builtinhardwarelight").Execute("show"));
        }

        [Fact]
        public void GlanceApps_TheAppsThatDrawOnTheScreenAreListed()
        {
            Host host = Start();
            host.Execute("tap See which apps");
            string page = host.Execute("show");
            Assert.Contains("GlanceAppsPage", page);
            Assert.Contains("\"Weather\"", page);
            Assert.Contains("[Launcher] uri ms-settings-lock:", host.Execute("tap lock screen settings"));
        }

        [Fact]
        public void ServiceUpdate_IsInstalledForThisPanelAndTheRestartIsAsked()
        {
            HostRecords.Answer = box => box == "Guide.MessageBox" ? (object)0 : null;
            using (UpdatePackage update = new UpdatePackage("2.0.0.0", true, "<RegString Path=\"Software\\Glance\" KeyName=\"Density\" KeyValue=\"x{HIDENSITY}\"/>"))
            {
                Host host = Start();
                Assert.Contains("[messagebox] Restart needed", started);
                Assert.Equal("2.0.0.0", update.Registered("Version"));
                Assert.Equal("x_hi", ServiceUpdaterPRT.ServiceUpdaterUtils.GetRegistryString("Software\\Glance", "Density"));
                Assert.Contains("RebootPage", host.Execute("show"));
            }
        }

        [Fact]
        public void ServiceUpdate_WithABadHashIsRolledBackAndReported()
        {
            using (UpdatePackage update = new UpdatePackage("1.1.0.0", false))
            {
                Host host = Start();
                Assert.Contains("[messagebox] Update failed", started);
                Assert.Equal("1.0.0.0", update.Registered("Version"));
                Assert.Contains("MainPageBlue", host.Execute("show"));
            }
        }
    }
}
