using System;
using System.IO;
using PhoneHost;
using PhoneHostRuntime;
using RcseHub;
using RcseObaEngineWrapper;
using Xunit;

namespace Tests.RcseHub
{
    [Collection("PhoneHost")]
    public class RcseServiceAgentTests
    {
        [Fact]
        public void Boot_StartsTheEngine_AndAChatMessageBecomesAToastAndATile()
        {
            string file = Path.Combine(Path.GetTempPath(), "rcse-" + Guid.NewGuid().ToString("N") + ".txt");
            File.WriteAllText(file, "53|+15550100|Are we still on for lunch?|Anna|\n");
            Environment.SetEnvironmentVariable("PHONE_RCSE", file);
            try
            {
                Host host = new Host();
                host.Start("RcseHub");
                string output = host.Execute("agent RcseServiceAgent") + host.Execute("show");

                Assert.Contains("[toast] Chat from +15550100 Are we still on for lunch? -> /MainPage.xaml?RcseIncomingChat=%2B15550100", output);
                Assert.Contains("Count=\"1\", WideContent1=\"+15550100\", WideContent2=\"Are we still on for lunch?\"", output);
            }
            finally
            {
                Environment.SetEnvironmentVariable("PHONE_RCSE", null);
                File.Delete(file);
            }
        }

        // Through the handler's interface the toast still shows its title and its content, opening the given page.
        [Fact]
        public void ShowToast_ThroughTheInterface_KeepsTitleContentAndPage()
        {
            HostRecords.Clear();
            IServiceAgentHandler handler = new RcseServiceAgentHandler(new RcseEngine());
            handler.ShowToast("Welcome", "Start chatting", "/MainPage.xaml");
            Assert.Contains("toast: Welcome Start chatting -> /MainPage.xaml", HostRecords.All);
        }
    }
}
