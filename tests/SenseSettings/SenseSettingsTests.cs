using System;
using System.IO;
using PhoneHost;
using PhoneHostRuntime;
using Tests.StandbySettings;
using Xunit;

namespace Tests.SenseSettings
{
    /// <summary>The motion data (sense) settings over the sense service's state file.</summary>
    [Collection("PhoneHost")]
    public class SenseSettingsTests : IDisposable
    {
        private readonly string sense = Path.Combine(Path.GetTempPath(), "sense-" + Guid.NewGuid().ToString("N") + ".txt");
        private string started;

        public SenseSettingsTests()
        {
            Environment.SetEnvironmentVariable("PHONE_SENSE", sense);
            Environment.SetEnvironmentVariable("PHONE_APPDATA", Path.Combine(Path.GetTempPath(), "sense-app-" + Guid.NewGuid().ToString("N")));
        }

        public void Dispose()
        {
            Environment.SetEnvironmentVariable("PHONE_SENSE", null);
            Environment.SetEnvironmentVariable("PHONE_APPDATA", null);
            Environment.SetEnvironmentVariable("PHONE_OS_VERSION", null);
            HostRecords.Answer = null;
            File.Delete(sense);
        }

        private Host Start(string enabled)
        {
            File.WriteAllText(sense, "Enabled=" + enabled);
            Host host = new Host();
            started = host.Start("SenseSettings");
            return host;
        }

        [Fact]
        public void MotionData_IsSwitchedOnOnlyWithConsent()
        {
            Host host = Start("0");
            Assert.Contains("[messagebox] Turn on motion data?", host.Execute("tap SenseSwitch"));
            host.Execute("answer decline");
            Assert.Contains("SenseSwitch (ToggleSwitch) content=\"Off\" checked=False", host.Execute("show"));

            host.Execute("tap SenseSwitch");
            Assert.Contains("[sense] motion data collection on", host.Execute("answer accept"));
            Assert.Contains("Enabled=1", File.ReadAllText(sense));
        }

        [Fact]
        public void MotionData_IsSwitchedOffAndClearedAfterConfirming()
        {
            Host host = Start("1");
            string page = host.Execute("show");
            Assert.Contains("checked=True", page);
            Assert.Contains("ClearBtn (Button) content=\"clear motion data\"", page);
            host.Execute("tap SenseSwitch");
            Assert.Contains("[sense] motion data collection off", host.Execute("answer ok"));

            host.Execute("tap ClearBtn");
            Assert.Contains("[sense] motion data cleared", host.Execute("answer ok"));
        }

        [Fact]
        public void ServiceUpdate_IsInstalledAndTheRestartIsAsked()
        {
            Environment.SetEnvironmentVariable("PHONE_OS_VERSION", "8.10.14219.0");
            HostRecords.Answer = box => box == "Guide.MessageBox" ? (object)0 : null;
            using (UpdatePackage update = new UpdatePackage("2.0.0.0", true))
            {
                Host host = Start("0");
                Assert.Contains("[messagebox] Restart needed", started);
                Assert.Equal("2.0.0.0", update.Registered("Version"));
                Assert.Contains("RebootPage", host.Execute("show"));
            }
        }
    }
}
