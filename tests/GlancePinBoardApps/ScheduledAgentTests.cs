using System;
using System.IO;
using GlancePinBoardRunTime;
using PhoneHost;
using Xunit;

namespace Tests.GlancePinBoardApps
{
    [Collection("PhoneHost")]
    public class ScheduledAgentTests
    {
        private const string StandbyKey = @"Software\OEM\Nokia\lpmSDK\";

        // The registry that the agent reads is the file the host is given; the lock screen's texts are a setting.
        [Fact]
        public void Boot_RegistersTheGlanceApps_AndDrawsTheLockInfoWhileStandbyIsActive()
        {
            string file = Path.Combine(Path.GetTempPath(), "glance-" + Guid.NewGuid().ToString("N") + ".reg");
            File.WriteAllText(file, "[Software\\OEM\\Nokia\\lpmSDK]\n\"StandbyMode\"=dword:00000001\n"
                + "[Software\\OEM\\Nokia\\GlanceProvider]\n\"OBAProvider\"=dword:00000000\n\"AppGUID\"=\"{5B04B775-356B-4AA0-AAF8-6491FFEA5631}\"\n");
            Environment.SetEnvironmentVariable("PHONE_REGISTRY", file);
            Environment.SetEnvironmentVariable("PHONE_LOCKSCREEN", "Meeting 10:00|Room 4|");
            try
            {
                Host host = new Host();
                host.Start("GlancePinBoardApps");
                Assert.Contains("[registry] Software\\OEM\\Nokia\\GlanceApps\\0\\Name = \"Lock info\"", host.Execute("agent ScheduledAgent"));

                GlanceRuntimeComponent phone = new GlanceRuntimeComponent();
                phone.SetRegistryValue(StandbyKey, "StandbyScreenActive", 1);
                Assert.Contains("[standby] system graphic 720x320 shows \"Meeting 10:00 | Room 4\"", host.Execute("show"));

                // The same texts are not drawn again; blank texts clear the graphic; another provider clears it too.
                phone.SetRegistryValue(StandbyKey, "StandbyScreenActive", 0);
                phone.SetRegistryValue(StandbyKey, "StandbyScreenActive", 1);
                Assert.DoesNotContain("[standby]", host.Execute("show"));
                Environment.SetEnvironmentVariable("PHONE_LOCKSCREEN", " | | ");
                phone.SetRegistryValue(StandbyKey, "StandbyScreenActive", 2);
                phone.SetRegistryValue(StandbyKey, "StandbyScreenActive", 1);
                Assert.Contains("[standby] system graphic cleared", host.Execute("show"));
                phone.SetRegistryValue(@"Software\OEM\Nokia\GlanceProvider\", "OBAProvider", -1);
                Assert.Contains("[standby] system graphic cleared", host.Execute("show"));
                phone.SetRegistryValue(StandbyKey, "StandbyScreenActive", 0);
                phone.SetRegistryValue(StandbyKey, "StandbyScreenActive", 1);
                Assert.DoesNotContain("[standby]", host.Execute("show"));
            }
            finally
            {
                Environment.SetEnvironmentVariable("PHONE_REGISTRY", null);
                Environment.SetEnvironmentVariable("PHONE_LOCKSCREEN", null);
                File.Delete(file);
            }
        }
    }
}
