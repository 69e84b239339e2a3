using System;
using System.IO;
using System.IO.IsolatedStorage;
using System.Linq;
using System.Threading;
using BeamerServer;
using Nokia.Beamer.NextGeneration;
using Nokia.Beamer.NextGeneration.L10n;
using PhoneHost;
using Xunit;

namespace Tests.NokiaBeamerNextGeneration
{
    /// <summary>The screen-sharing app (063) on the host, against the replacement server that BEAMER_SERVER_URL names.</summary>
    [Collection("PhoneHost")]
    public class BeamerAppTests : IDisposable
    {
        private readonly StringWriter messages = new StringWriter();
        private readonly BeamerService server;
        private string printed = "";

        public BeamerAppTests()
        {
            server = new BeamerService("{\"latest\":\"1.0.0.0\",\"minimum\":\"0.0.0.0\"}") { Messages = messages };
        }

        public void Dispose()
        {
            Close();
            Environment.SetEnvironmentVariable("PHONE_CAMERA", null);
            Environment.SetEnvironmentVariable("BEAMER_SERVER_URL", null);
            server.Dispose();
        }

        /// <summary>The app started afresh, as a new process, past its welcome and help.</summary>
        private Host Start(Uri serverUrl)
        {
            Environment.SetEnvironmentVariable("BEAMER_SERVER_URL", serverUrl.ToString());
            Close();
            AppSettings.AcceptedWelcomeComplete = AppSettings.HelpSequenceCompleted = true;
            Host host = new Host();
            printed = host.Start("Nokia.Beamer.NextGeneration", "/Views/Welcome.xaml");
            return host;
        }

        /// <summary>The app's process ends: its sharing service stops, its server connection goes.</summary>
        private static void Close()
        {
            if (App.ServiceCommunication != null) App.ServiceCommunication.Dispose();
            typeof(App).GetProperty("ServiceCommunication").SetValue(null, null);
            typeof(App).GetProperty("ServerCommunication").SetValue(null, null);
        }

        /// <summary>Runs the command, then shows the screen until done (the server answers meanwhile); returns all that was printed since.</summary>
        private string Until(Host host, Func<string, bool> done, string command = "show")
        {
            string output = printed + host.Execute(command);
            printed = "";
            for (DateTime end = DateTime.UtcNow.AddSeconds(20); !done(output) && DateTime.UtcNow < end; Thread.Sleep(50))
                output += host.Execute("show");
            Assert.True(done(output), output);
            return output;
        }

        private string Connect(Host host)
        {
            Until(host, o => server.Sessions.Length == 1 && o.Contains("Views.Home"));
            return server.Sessions[0];
        }

        [Fact]
        public void StartingChecksTheVersionAndCreatesASession()
        {
            Host host = Start(server.Address);
            string session = Connect(host);
            Assert.Contains("version " + App.AppVersion + ":", messages.ToString());
            Assert.Equal(server.Address + "s/" + session, App.ServiceCommunication.ShareSessionUrl);
        }

        [Fact]
        public void ScanningTheBrowsersQrCodeGrantsItTheSession_AndTheScreenIsShared()
        {
            var code = server.NewQrCode();
            string picture = Path.Combine(Path.GetTempPath(), "beamer-qr-" + Environment.ProcessId + ".png");
            File.WriteAllBytes(picture, code.Value);
            Environment.SetEnvironmentVariable("PHONE_CAMERA", picture);
            Host host = Start(server.Address);
            string session = Connect(host);

            Until(host, o => o.Contains("Views.Connected"), "tap ShareNearbyButton");
            Assert.Equal(server.Address + "sb/session/" + session, server.GrantOf(code.Key));
            Until(host, o => server.FramesOf(session) > 0);
        }

        [Fact]
        public void TheLinkIsSharedByEmailAndSms()
        {
            Host host = Start(server.Address);
            string link = server.Address + "s/" + Connect(host);
            Until(host, o => o.Contains("Views.Share"), "tap ShareRemotelyButton");
            string output = host.Execute("tap EmailButton") + host.Execute("tap MessagingButton");
            Assert.Contains("EmailComposeTask", output);
            Assert.Contains("SmsComposeTask", output);
            Assert.Equal(2, output.Split(link).Length - 1);
        }

        [Fact]
        public void StoppingDeletesTheSession()
        {
            Host host = Start(server.Address);
            string session = Connect(host);
            Until(host, o => o.Contains("Views.Connected"), "go /Views/Connected.xaml");
            Until(host, o => o.Contains("Views.Home") && !server.Sessions.Contains(session), "tap StopBeaming");
            Assert.Contains("session " + session + " deleted", messages.ToString());
        }

        [Fact]
        public void AnExpiredVersionSendsTheUserToTheStore()
        {
            using (BeamerService newer = new BeamerService("{\"latest\":\"9.0.0.0\",\"minimum\":\"9.0.0.0\"}") { Messages = messages })
            {
                Host host = Start(newer.Address);
                string output = Until(host, o => o.Contains("MarketplaceDetailTask") && o.Contains("Views.Welcome"));
                Assert.Contains(AppResources.NLBeamerVersionExpiredText, output);
                Assert.Empty(newer.Sessions);
            }
        }

        [Fact]
        public void TheImageQualitySettingIsSaved()
        {
            Host host = Start(server.Address);
            Connect(host);
            host.Execute("appbar settings");
            Assert.Contains("SpeedButton (RadioButton) content=\"speed\" checked=True", host.Execute("tap SpeedButton") + host.Execute("show"));
            Assert.Equal(AppSettings.QualitySettings.Speed, AppSettings.Quality);
            using (IsolatedStorageFile store = IsolatedStorageFile.GetUserStoreForApplication())
            using (StreamReader saved = new StreamReader(store.OpenFile("__ApplicationSettings", FileMode.Open)))
                Assert.Contains(">Speed<", saved.ReadToEnd());
        }

        [Fact]
        public void BackFromSettingsReturnsHome_WithoutSharing()
        {
            Host host = Start(server.Address);
            string session = Connect(host);
            host.Execute("appbar settings");
            string output = Until(host, o => server.Sessions.Length == 2 || o.Contains("Views.Connected"), "back");
            Assert.DoesNotContain("Views.Connected", output);
            Assert.Equal(0, server.FramesOf(session));
        }

        [Fact]
        public void HelpAboutAndTheLicencesOpen()
        {
            Host host = Start(server.Address);
            Connect(host);
            Assert.Contains("Views.Help.Help", host.Execute("appbar help") + host.Execute("show"));
            host.Execute("back");
            Assert.Contains("Version " + App.AppVersion + ", service version 1.0.0.0", host.Execute("appbar about") + host.Execute("show"));
            host.Execute("tap CopyrightLink");
            Assert.Contains("ZXIngLicense", host.Execute("tap ZXingLink") + host.Execute("show"));
        }

        [Fact]
        public void AServerThatAnswersOnlyOverHttpIsReportedAsASecurityProblem()
        {
            Host host = Start(new Uri("https://127.0.0.1:" + server.Address.Port + "/"));
            Until(host, o => o.Contains(AppResources.NLBeamerSecurityProblemText));
            Assert.Contains("version " + App.AppVersion + ":", messages.ToString());
            Assert.Empty(server.Sessions);
        }
    }
}
