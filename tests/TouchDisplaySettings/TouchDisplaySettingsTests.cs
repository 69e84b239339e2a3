using System;
using System.IO;
using PhoneHost;
using Xunit;

namespace Tests.TouchDisplaySettings
{
    /// <summary>The display and touch settings app over the display driver's settings file.</summary>
    [Collection("PhoneHost")]
    public class TouchDisplaySettingsTests : IDisposable
    {
        private readonly string folder = Path.Combine(Path.GetTempPath(), "display-" + Guid.NewGuid().ToString("N"));
        private readonly string display;
        private readonly string cwd = Directory.GetCurrentDirectory();

        public TouchDisplaySettingsTests()
        {
            Directory.CreateDirectory(folder);
            Directory.SetCurrentDirectory(folder);
            display = Path.Combine(folder, "display.txt");
            Environment.SetEnvironmentVariable("PHONE_DISPLAY", display);
            Environment.SetEnvironmentVariable("PHONE_APPDATA", folder);
            Environment.SetEnvironmentVariable("PHONE_OS_VERSION", "8.10.14219.0");
        }

        public void Dispose()
        {
            Directory.SetCurrentDirectory(cwd);
            Environment.SetEnvironmentVariable("PHONE_DISPLAY", null);
            Environment.SetEnvironmentVariable("PHONE_APPDATA", null);
            Environment.SetEnvironmentVariable("PHONE_OS_VERSION", null);
            Directory.Delete(folder, true);
        }

        private Host Start(params string[] features)
        {
            File.WriteAllLines(display, new[] { "WindowsPhoneSupportedFWVersion=1.5", "DisplayBrightness=1", "DisplaySettingSunlightReadability=0",
                "BrightnessManualHigh=80", "BrightnessManualMedium=40", "BrightnessManualLow=10", "ManualBrightnessHighValue.Max=100",
                "ManualBrightnessMediumValue.Max=100", "ManualBrightnessLowValue.Max=100", "SetBrightnessManualLevel=2", "DisplayColorProfile=0",
                "DisplaySmartCover=0", "DisplaySmartCoverLastShuttingDownTime=" + DateTimeOffset.UtcNow.ToUnixTimeSeconds() });
            File.AppendAllLines(display, features);
            Host host = new Host();
            host.Start("TouchDisplaySettings");
            return host;
        }

        private string Setting(string name)
        {
            foreach (string line in File.ReadAllLines(display))
                if (line.StartsWith(name + "=")) return line.Substring(name.Length + 1);
            return null;
        }

        [Fact]
        public void ColourProfile_IsPickedAndWrittenToTheDisplay()
        {
            Host host = Start("DisplayIsVibrantProfileSupported=1");
            string main = host.Execute("show");
            Assert.Contains("ColorProfileHeader (TextBlock) text=\"Color profile\"", main);
            Assert.Contains("AdjustButton (Button) content=\"adjust\"", main);
            host.Execute("tap AdjustButton");
            Assert.Contains("ProfilePicker (ListPicker) items=4 selected=\"Standard\"", host.Execute("show"));

            Assert.Contains("[display] DisplayColorProfile = 1", host.Execute("select ProfilePicker 1"));
            Assert.Equal("1", Setting("DisplayColorProfile"));
        }

        [Fact]
        public void ColourProfile_WithoutTheVibrantProfileThePickerMapsToTheProfilesThatRemain()
        {
            Host host = Start("WindowsPhoneSupportedFWVersion=1.5", "DisplayColorProfile=3");
            host.Execute("tap AdjustButton");
            string page = host.Execute("show");
            Assert.Contains("ProfilePicker (ListPicker) items=3 selected=\"Advanced\"", page);
            Assert.DoesNotContain("Vivid", page);

            Assert.Contains("[display] DisplayColorProfile = 2", host.Execute("select ProfilePicker 1"));
        }

        [Fact]
        public void BrightnessLevels_TheSliderSetsItsLevelThroughTheEasingCurve()
        {
            Host host = Start();
            string main = host.Execute("show");
            Assert.Contains("BrightnessHeader (TextBlock) text=\"Brightness\"", main);
            Assert.Contains("BrightnessButton (Button) content=\"adjust\"", main);
            host.Execute("tap BrightnessButton");
            Assert.Contains("ManualHighSlider (SliderControl) value=88.34 of 60..100", host.Execute("show"));

            Assert.Contains("[display] BrightnessManualHigh = 40", host.Execute("text ManualHighSlider 60"));
            Assert.Contains("[display] BrightnessManualLow = 11", host.Execute("text ManualLowSlider 20"));
            Assert.Equal("40", Setting("BrightnessManualHigh"));
        }

        [Fact]
        public void SunlightReadability_TheSwitchWritesTheFeature()
        {
            Host host = Start();
            Assert.Contains("SunlightReadability (RegistrySwitchValueControl) content=\"Off\" checked=False", host.Execute("show"));

            Assert.Contains("[display] DisplaySettingSunlightReadability = 1", host.Execute("tap SunlightReadability"));
            Assert.Contains("SunlightReadability (RegistrySwitchValueControl) content=\"On\" checked=True", host.Execute("show"));
        }

        [Fact]
        public void SmartCover_OnlyACoverSeenInTheLastThreeDaysCanBeSwitched()
        {
            Host host = Start();
            Assert.Contains("[display] DisplaySmartCover = 1", host.Execute("tap SmartCoverSwitch"));

            host = Start("DisplaySmartCoverLastShuttingDownTime=" + DateTimeOffset.UtcNow.AddDays(-4).ToUnixTimeSeconds());
            Assert.DoesNotContain("[display]", host.Execute("tap SmartCoverSwitch"));
            Assert.Equal("0", Setting("DisplaySmartCover"));
        }

        [Fact]
        public void FirstStart_InstallsTheEmbeddedApps()
        {
            string apps = Path.Combine(global::Windows.ApplicationModel.Package.Current.InstalledLocation.Path, "Assets", "EmbeddedApps", "Touch");
            Directory.CreateDirectory(apps);
            File.WriteAllText(Path.Combine(apps, "TouchApp.ta1"), "xap");
            File.WriteAllText(Path.Combine(apps, "TouchApp.ta3"), "<wap-provisioningdoc><characteristic type=\"AppInstall\"><parm name=\"InstallInfo\" " +
                "value=\"TouchApp.xap;TouchApp.xml;TouchApp.Settings;{11111111-2222-3333-4444-555555555555};x\"/></characteristic></wap-provisioningdoc>");

            Host host = new Host();
            File.WriteAllText(display, "WindowsPhoneSupportedFWVersion=1.5");
            string started = host.Start("TouchDisplaySettings");
            Directory.Delete(apps, true);
            Assert.Contains("[Install] TouchApp from ", started);
            Assert.True(File.Exists(Path.Combine(folder, "C:\\\\Data\\\\SharedData\\\\Oem\\\\Public\\\\Nokia\\EmbeddedApps\\TouchSettings", "TouchApp.provxml")));
        }
    }
}
