using System;
using System.Globalization;
using System.IO;
using System.Reflection;
using System.Threading;
using PhoneHost;
using Xunit;

namespace Tests.PhoneHost
{
    [Collection("PhoneHost")]
    public class AppJobsTests
    {
        [Fact]
        public void DalreZa_ShowsTheUpgradeNotice_AndUpgradeOpensTheOffer()
        {
            Host host = new Host();
            host.Start("DalreZa");
            string page = host.Execute("show");
            Assert.Contains("serviceHeader (TextBlock) text=\"Upgrade your service\"", page);
            Assert.Contains("BtnUpgade (Button) content=\"Upgrade\"", page);
            Assert.Contains("[launcher] WebBrowserTask http://offers.example/tethering/upsell.do", host.Execute("tap BtnUpgade"));
        }

        [Fact]
        public void DalreZa_ChoosingALanguage_ReLaysTheMainPage()
        {
            CultureInfo culture = Thread.CurrentThread.CurrentCulture, uiCulture = Thread.CurrentThread.CurrentUICulture;
            try
            {
                Host host = new Host();
                host.Start("DalreZa");
                host.Execute("go /ChangeLanguage.xaml");
                host.Execute("select lpkCountry 3");
                Assert.Contains("Changed language to French 4", host.Execute("tap btnSubmit"));
                Assert.Equal("DalreZa.MainPage", host.Page.GetType().FullName);
                Assert.Equal("fr-FR", Thread.CurrentThread.CurrentCulture.Name);
                Assert.DoesNotContain("RightToLeft", host.Execute("show"));

                ((DalreZa.App)host.App).ChangeLanguage("ar-SA");
                host.Execute("go /ChangeLanguage.xaml");
                host.Execute("back");
                Assert.Contains("DalreZa.MainPage /MainPage.xaml RightToLeft", host.Execute("show"));
            }
            finally
            {
                Thread.CurrentThread.CurrentCulture = culture;
                Thread.CurrentThread.CurrentUICulture = uiCulture;
                DalreZa.L10n.Resx.AppResources.Culture = null;
            }
        }

        [Fact]
        public void ElroZa_TheButtonOpensTheStorePage()
        {
            Host host = new Host();
            host.Start("ElroZa");
            Assert.Contains("[launcher] MarketplaceDetailTask", host.Execute("tap GetAppBtn"));
        }

        [Fact]
        public void Switch2Settings_WithoutTheSettingsPackage_OpensTheStore()
        {
            Host host = new Host();
            Assert.Contains("zune:navigate?appid=appdc08943b-7b3d-4ee5-aa3c-30f1a826af02", host.Start("Switch2Settings"));
        }

        [Fact]
        public void Switch2Settings_LaunchesTheSettingsPackage_WhenInstalled()
        {
            Environment.SetEnvironmentVariable("PHONE_PACKAGES", "Settings|{dc08943b-7b3d-4ee5-aa3c-30f1a826af02}");
            try
            {
                string started = new Host().Start("Switch2Settings");
                Assert.Contains("package Settings", started);
                Assert.DoesNotContain("zune:navigate", started);
            }
            finally
            {
                Environment.SetEnvironmentVariable("PHONE_PACKAGES", null);
            }
        }

        [Fact]
        public void ZalneRex_OpensTheUserGuide_ThenTerminates()
        {
            Host host = new Host();
            string started = host.Start("ZalneRex");
            Assert.Contains("[launcher] WebBrowserTask http://helpguides.example/mobile/?pa=", started);
            Assert.True(started.IndexOf("WebBrowserTask") < started.IndexOf("[app] Terminate"));
        }

        [Fact]
        public void Ixvono_TheCounterShowsMemoryFigures_WhenEnabled()
        {
            Host host = new Host();
            host.Start("ixvono");
            ixvono.Counter.EnableMemoryCounter = true;
            try
            {
                string shown = host.Execute("show");
                Assert.Contains("popup: ixvono.CounterDisplay", shown);
                Assert.Matches("txtTotalMemory \\(TextBlock\\) text=\"[1-9][0-9]*\"", shown);
            }
            finally
            {
                ixvono.Counter.EnableMemoryCounter = false;
            }
        }

        [Fact]
        public void Launcher_MapsADialCodeToAPage_OrTerminates()
        {
            Host known = new Host();
            string started = known.Start("Launcher", "/MainPage.xaml?DialString=*%23634");
            Assert.Contains("page: Regulatory.ColorVariantPage /Regulatory;component/ColorVariantPage.xaml", started + known.Execute("show"));

            Host unknown = new Host();
            Assert.Contains("[app] Terminate", unknown.Start("Launcher", "/MainPage.xaml?DialString=999"));
        }

        [Fact]
        public void FieldTestSettings_OpenedAgain_SendTheModemNoMode_AndListTheLteBandsByName()
        {
            string modem = Path.GetTempFileName();
            File.WriteAllLines(modem, new[] { "modes|14", "mode|14", "lteavailable|0x5", "ltelocked|0x1" });
            Environment.SetEnvironmentVariable("PHONE_FTD", modem);
            Type settings = typeof(Nokia.FTD.Views.MainPage).Assembly.GetType("Nokia.FTD.ViewModels.SettingsModel");
            settings.GetField("instance", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, Activator.CreateInstance(settings, true));
            try
            {
                Host host = new Host();
                host.Start("Launcher", "/MainPage.xaml?DialString=*%233282");
                host.Execute("tap continue");
                host.Execute("appbar settings");
                Assert.Contains("[modem] mode = 0x8", host.Execute("select networkTypePicker 3"));
                Assert.Contains("\"LTE Band 3\"", host.Execute("show"));
                // A band picked twice is picked, then unpicked (or the other way round), each sent to the modem.
                string first = host.Execute("select lteBandsPicker 1"), second = host.Execute("select lteBandsPicker 1");
                Assert.Contains("[modem] ltelocked = ", first);
                Assert.Contains("[modem] ltelocked = ", second);
                Assert.NotEqual(first, second);
                host.Execute("back");
                Assert.DoesNotContain("[modem] mode", host.Execute("appbar settings"));
            }
            finally
            {
                Environment.SetEnvironmentVariable("PHONE_FTD", null);
                File.Delete(modem);
            }
        }

        [Fact]
        public void BeamerSettings_KeepTheQualityTapped()
        {
            using (BeamerServer.BeamerService server = new BeamerServer.BeamerService("{\"latest\":\"1.0.0.0\",\"minimum\":\"0.0.0.0\"}"))
            {
                Environment.SetEnvironmentVariable("BEAMER_SERVER_URL", server.Address.ToString());
                Nokia.Beamer.NextGeneration.AppSettings.AcceptedWelcomeComplete = Nokia.Beamer.NextGeneration.AppSettings.HelpSequenceCompleted = true;
                try
                {
                    Host host = new Host();
                    host.Start("Nokia.Beamer.NextGeneration", "/Views/Menu/Settings.xaml");
                    host.Execute("tap SpeedButton");
                    Assert.Contains("BalancedButton (RadioButton) content=\"balanced\" checked=True", host.Execute("tap BalancedButton") + host.Execute("show"));
                    Assert.Equal(Nokia.Beamer.NextGeneration.AppSettings.QualitySettings.Balanced, Nokia.Beamer.NextGeneration.AppSettings.Quality);
                }
                finally
                {
                    // The app's process ends: its sharing service stops.
                    Nokia.Beamer.NextGeneration.App.ServiceCommunication.Dispose();
                    typeof(Nokia.Beamer.NextGeneration.App).GetProperty("ServiceCommunication").SetValue(null, null);
                    typeof(Nokia.Beamer.NextGeneration.App).GetProperty("ServerCommunication").SetValue(null, null);
                    Environment.SetEnvironmentVariable("BEAMER_SERVER_URL", null);
                }
            }
        }

        [Fact]
        public void Launcher_TheCarrierPagesFollowTheRegistryFile()
        {
            string file = Path.GetTempFileName();
            try
            {
                Environment.SetEnvironmentVariable("PHONE_REGISTRY", file);
                Assert.Equal("/FTDComponent;component/Views/MainPage.xaml", Launcher.Mapper.MatchDialCode("3282"));
                File.WriteAllText(file, "[Software\\Qualcomm\\RIL\\Common]\n\"SprintEnabled\"=dword:00000001\n");
                Assert.Equal("/CyreLia;component/MainPage.xaml?action=data", Launcher.Mapper.MatchDialCode("*#3282"));
                Assert.Null(Launcher.Mapper.MatchDialCode("777"));
            }
            finally
            {
                Environment.SetEnvironmentVariable("PHONE_REGISTRY", null);
                File.Delete(file);
            }
        }
    }
}
