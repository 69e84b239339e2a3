using System;
using System.IO;
using System.IO.Pipes;
using System.Reflection;
using System.Text;
using System.Threading.Tasks;
using System.Windows;
using Microsoft.Phone.Controls;
using PhoneHost;
using Telnezo.Api.Cache;
using Telnezo.Common.Controllers;
using Tests.Telnezo;
using Xunit;

namespace Tests.PhoneHost
{
    /// <summary>The host's commands as the user gives them: typing into a box, tapping by text, what is disabled or not
    /// there, the application bar's menu, the back stack after a tombstone, and the phone's loop running while the user
    /// has not typed the next line. The carrier's pages (114) are on a phone with the carrier set and without an SD card.</summary>
    [Collection("PhoneHost")]
    public class CommandTests : IDisposable
    {
        private readonly string deviceFile = Path.GetTempFileName();
        private readonly string registryFile = Path.GetTempFileName();
        private readonly string drivesFile = Path.GetTempFileName();

        public CommandTests()
        {
            File.WriteAllLines(deviceFile, new[] { "group|20|Data prof.", "item|1|NAI|0|1|user@example.net", "group|21|LTE",
                "item|122|APN|4|1|name:internet,pdn:IPv4,rat:LTE,timer:30,user:u,pass:p,auth:0", "item|2|Profile|0|0|3", "group|40|User authentication|code=123456", "item|1|Lock code|1|1|" });
            File.WriteAllText(registryFile, "[Software\\Qualcomm\\RIL\\Common]\n\"SprintEnabled\"=dword:00000001\n");
            File.WriteAllText(drivesFile, "c:/data|32000000000|12884901888\n");
            Environment.SetEnvironmentVariable("PHONE_LORSAREX", deviceFile);
            Environment.SetEnvironmentVariable("PHONE_REGISTRY", registryFile);
            Environment.SetEnvironmentVariable("PHONE_EMMC", drivesFile);
            // The lock code's tries last as long as the app, which a test starts afresh.
            typeof(global::LorsaRex.Views.UserAuthenticationPage).GetField("gAttemptCnt", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, 0);
        }

        public void Dispose()
        {
            foreach (string setting in new[] { "PHONE_LORSAREX", "PHONE_REGISTRY", "PHONE_EMMC" }) Environment.SetEnvironmentVariable(setting, null);
            File.Delete(deviceFile);
            File.Delete(registryFile);
            File.Delete(drivesFile);
        }

        private static Host Dial()
        {
            Host host = new Host();
            host.Start("Launcher", "/MainPage.xaml?DialString=*%233282");
            return host;
        }

        [Fact]
        public void Text_ErasesWhatTheBoxHoldsByBackPresses_AndMayTypeNothing()
        {
            Host host = Dial();
            host.Execute("tap BtnEdit");
            host.Execute("text TxtBlockPwdBox 12");
            Assert.DoesNotContain("error", host.Execute("text TxtBlockPwdBox"));
            host.Execute("tap BtnPwdOk");
            Assert.Contains("Lock code should be 6 digits.", host.Execute("show"));
            host.Execute("text TxtBlockPwdBox 123456");
            host.Execute("tap BtnPwdOk");
            Assert.Equal("LorsaRex.Views.ReadPage", host.Page.GetType().FullName);
        }

        [Fact]
        public void Tap_FindsARowByItsText_EndingInADot()
        {
            Host host = Dial();
            host.Execute("tap BtnView");
            host.Execute("tap Data prof.");
            Assert.Contains("\"NAI | user@example.net\"", host.Execute("show"));
        }

        [Fact]
        public void Disabled_IsShown_AndThePickerOrAppBarItemRefused()
        {
            // The map data page (030) in a data folder of its own; the app, started afresh, looks for the SD card again.
            typeof(global::eMMCCleaner.MapData).Assembly.GetType("eMMCCleaner.Utils").GetField("_isSDCardAvailable", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, null);
            string data = Directory.CreateTempSubdirectory("emmc-").FullName, cwd = Directory.GetCurrentDirectory();
            Environment.SetEnvironmentVariable("PHONE_APPDATA", data);
            Directory.SetCurrentDirectory(data);
            try
            {
                Host maps = new Host();
                maps.Start("eMMCCleaner", "/MapData.xaml");
                Assert.Matches("TargetStorageListPicker \\(ListPicker\\) .* disabled", maps.Execute("show"));
                Assert.Contains("error: TargetStorageListPicker is disabled", maps.Execute("select TargetStorageListPicker 1"));
            }
            finally
            {
                Environment.SetEnvironmentVariable("PHONE_APPDATA", null);
                Directory.SetCurrentDirectory(cwd);
                Directory.Delete(data, true);
            }

            Host video = TelnezoApp.Start();
            TelnezoApp.Until(video, "appbar button: log in (disabled)", "tap loginButton");
            Assert.Contains("error: the application bar item log in is disabled", video.Execute("appbar log in"));
        }

        [Fact]
        public void ARowTheListHasNot_AndADisabledBox_AreRefused_AndAPickerShowsItsItemsContent()
        {
            Host host = Dial();
            host.Execute("tap BtnEdit");
            host.Execute("text TxtBlockPwdBox 123456");
            host.Execute("tap BtnPwdOk");
            host.Execute("select GroupListBox 1");
            Assert.Contains("error: ApnPdnType has no row 3", host.Execute("select ApnPdnType 3"));
            Assert.Contains("error: ItemText is disabled", host.Execute("text ItemText 4"));
            string page = host.Execute("show");
            Assert.Contains("ApnPdnType (ListPicker) items=3 selected=\"IPv4\"", page);
            Assert.Contains("ItemText (TextBox) text=\"3\" disabled", page);
        }

        [Fact]
        public void AppBar_AMenuItemIsTappedInTheOpenedMenu()
        {
            // 066 reads Save's state only as its menu opens: after a colour pop Save overwrites the photo.
            string library = Directory.CreateTempSubdirectory("cs-library-").FullName, cwd = Directory.GetCurrentDirectory();
            Tests.NokiaCreativeStudio.ImageEditorTests.WritePhoto(Path.Combine(library, "photo.jpg"));
            Environment.SetEnvironmentVariable("PHONE_MEDIALIBRARY", library);
            Directory.SetCurrentDirectory(Path.GetDirectoryName(global::Windows.Storage.ApplicationData.Current.LocalFolder.Path));
            try
            {
                Host host = new Host();
                host.Start("Nokia.CreativeStudio", "/MainPage.xaml?token=photo.jpg");
                host.Execute("appbar Color pop");
                host.Execute("tap ColorBox1Btn");
                host.Execute("back");
                Assert.DoesNotContain("error", host.Execute("appbar Save"));
                Assert.True(File.Exists(Path.Combine(library, "photo.jpg.orig")));
            }
            finally
            {
                Nokia.CreativeStudio.Model.FiltersPipelineFactory.Release();
                Environment.SetEnvironmentVariable("PHONE_MEDIALIBRARY", null);
                Directory.SetCurrentDirectory(cwd);
                Directory.Delete(library, true);
            }
        }

        [Fact]
        public void Tombstone_KeepsTheBackStack_AndBackMakesThePageAgain()
        {
            Host host = new Host();
            host.Start("DalreZa");
            object first = host.Page;
            host.Execute("go /ChangeLanguage.xaml");
            host.Execute("tombstone");
            host.Execute("back");
            Assert.Equal("DalreZa.MainPage", host.Page.GetType().FullName);
            Assert.NotSame(first, host.Page);
        }

        [Fact]
        public void Back_ClosesAnOpenMessageBoxAsItsCancel()
        {
            // 104's special reset asks first; its cancel (not the back key reaching the page) ends the app.
            Host host = new Host();
            host.Start("Regulatory", "/MainPage.xaml?action=reset");
            string closed = host.Execute("back");
            Assert.Contains("[app] Terminate", closed);
            Assert.DoesNotContain("closed by the back key", closed);
            Assert.Empty(CustomMessageBox.OpenBoxes);
        }

        [Fact]
        public void Terminate_EndsTheRun_AMessageBoxOpenedAfterItAsksNothing()
        {
            // 115 asks to restart after a service update, and again while the glance service runs the old version: later terminates.
            string glance = Path.GetTempFileName();
            File.WriteAllLines(glance, new[] { "Features=PanelProperties", "ServiceVersion=1.2.10491.0", "Mode=Full" });
            Environment.SetEnvironmentVariable("PHONE_GLANCE", glance);
            Environment.SetEnvironmentVariable("PHONE_OS_VERSION", "8.10.14219.0");
            Nokia.StandbySettings.App.StandbyScreenApi = null;
            StringReader typed = new StringReader("answer later\nshow\n");
            try
            {
                using (new Tests.StandbySettings.UpdatePackage("2.0.0.0", true))
                {
                    Host host = new Host { Input = typed, Output = new StringWriter() };
                    host.Start("StandbySettings", "/Pages/MainPageBlue.xaml");
                    Assert.True(host.Quit);
                    Assert.Equal("show", typed.ReadLine());
                }
            }
            finally
            {
                Environment.SetEnvironmentVariable("PHONE_GLANCE", null);
                Environment.SetEnvironmentVariable("PHONE_OS_VERSION", null);
                File.Delete(glance);
            }
        }

        [Fact]
        public void WhileTheUserHasNotTypedTheNextLine_TheAppRunsOn()
        {
            // The splash gives way to the first screen after two seconds, which asks a question: the user answers it.
            Assert.NotNull(TelnezoApp.Server);
            CredentialsProvider.Instance.StoreProtectedCredentials(null, null);
            TelnezoClientFactory.Reset();
            using (AnonymousPipeServerStream keys = new AnonymousPipeServerStream(PipeDirection.Out))
            using (StreamReader typed = new StreamReader(new AnonymousPipeClientStream(PipeDirection.In, keys.ClientSafePipeHandle)))
            {
                StringWriter screen = new StringWriter();
                Host host = new Host { Input = typed, Output = screen };
                host.Start("Telnezo", "/Pages/ExtendedSplashScreen.xaml");
                Action<string, string, MessageBoxButton> answer = (text, caption, button) => { keys.Write(Encoding.ASCII.GetBytes("answer OK\n")); keys.Dispose(); };
                MessageBox.Showing += answer;
                Task.Delay(20000).ContinueWith(t => keys.Dispose());
                try
                {
                    Assert.Null(host.ReadLine());
                }
                finally
                {
                    MessageBox.Showing -= answer;
                }
                Assert.Contains("[messagebox] Run under the lock screen", screen.ToString());
                Assert.Equal("Telnezo.Pages.InitPage", host.Page.GetType().FullName);
            }
        }
    }
}
