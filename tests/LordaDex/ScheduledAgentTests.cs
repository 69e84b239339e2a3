using System;
using System.Diagnostics;
using System.IO;
using PhoneHost;
using Xunit;

namespace Tests.LordaDex
{
    [Collection("PhoneHost")]
    public class ScheduledAgentTests
    {
        // The accessories' status events come from the file, a fifth of a second apart; the agent handles each on its
        // own thread, so the host is asked until what is awaited has been printed.
        private static string Until(Host host, string expected)
        {
            string output = "";
            Stopwatch watch = Stopwatch.StartNew();
            while (!output.Contains(expected) && watch.Elapsed < TimeSpan.FromSeconds(20))
            {
                System.Threading.Thread.Sleep(200);
                output += host.Execute("show");
            }
            return output;
        }

        [Fact]
        public void DeviceStatusChanges_WriteTheAccessoryState_AndUpdateTheAccessoryTiles()
        {
            string file = Path.Combine(Path.GetTempPath(), "accessories-" + Guid.NewGuid().ToString("N") + ".txt");
            File.WriteAllText(file, "A1B2C3D4E5F6|Nokia BH-505|2360324|3|0,7|60\nA1B2C3D4E5F6|Nokia BH-505|2360324|5|0,7|60\n"
                + "0011223344AA|Car kit|2360324|3|3|\n0011223344AA|Car kit|2360324|5|3|\n");
            Environment.SetEnvironmentVariable("PHONE_ACCESSORIES", file);
            try
            {
                Host host = new Host();
                host.Start("LordaDex");
                string output = host.Execute("agent ScheduledAgent") + Until(host, "[tile] /Pages/AngelSettingsView.xaml?address=A1B2C3D4E5F6");
                output += Until(host, "0011223344AA IsNokia = 0");

                // The maker's accessory is identified by the services it answers, welcomed by a toast, and connected.
                Assert.Contains("[accessory] A1B2C3D4E5F6 DeviceType = Angel", output);
                Assert.Contains("[toast] Nokia BH-505 connected -> ", output);
                Assert.Contains("[accessory] A1B2C3D4E5F6 IsConnected = 1", output);
                output += Until(host, "BackContent=\"Nokia BH-505 is connected\"");
                Assert.Contains("Title=\"Nokia BH-505\", Count=\"60\"", output);
                // Another maker's device is only marked, with no type and no welcome.
                Assert.DoesNotContain("0011223344AA DeviceType", output);

                File.AppendAllText(file, "A1B2C3D4E5F6|Nokia BH-505|2360324|6|0,7|60\n");
                output = Until(host, "angel_not_connect_small_hd.png");
                Assert.Contains("[accessory] A1B2C3D4E5F6 IsConnected = 0", output);
                Assert.Contains("[accessory] A1B2C3D4E5F6 IsProtocolConnected = 0", output);
            }
            finally
            {
                Environment.SetEnvironmentVariable("PHONE_ACCESSORIES", null);
                File.Delete(file);
            }
        }
    }
}
