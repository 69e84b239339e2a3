using System;
using System.IO;
using System.IO.IsolatedStorage;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Threading;
using AccountServer;
using lanmeVo;
using lanmeVo.WebServices.Common_Response;
using PhoneHost;
using telneLia;
using telneLia.Model;
using Xunit;

namespace Tests.telneLia
{
    [Collection("PhoneHost")]
    public class AccountAppTests
    {
        private static readonly AccountService Server = new AccountService(File.ReadAllText(Path.Combine(RepoRoot(), "stubs/AccountServer/account.json")), 0);

        private static string RepoRoot()
        {
            string dir = AppContext.BaseDirectory;
            while (!File.Exists(Path.Combine(dir, "PhoneApps.sln"))) dir = Path.GetDirectoryName(dir);
            return dir;
        }

        /// <summary>Starts the app with its tier settings pointed at the replacement server and no saved login.</summary>
        private static Host Start()
        {
            webServiceURL.WEB_SERVICE_URL = webServiceURL.DSS_PREFIX = webServiceURL.MOBNAV_PREFIX = Server.Address;
            Server.Data["upgrade"] = "";
            var host = new Host();
            host.Start("telneLia");
            foreach (Login login in App.LoginsVM.AllLogins.ToList()) App.LoginsVM.DeleteLogin(login, true);
            var wrapper = (MainControl)((App)App.Current).theMainPage.FindName("mainWrapperControl");
            ((global::telneLia.Views.LoginControl)wrapper.FindName("LoginView")).initOrResetLoginScreen();
            return host;
        }

        /// <summary>Runs the commands, then shows the page until it holds the text (the server answers on another thread).</summary>
        private static string Run(Host host, string until, params string[] commands)
        {
            string output = string.Join("\n", commands.Select(host.Execute));
            for (var end = DateTime.UtcNow.AddSeconds(10); !output.Contains(until) && DateTime.UtcNow < end; Thread.Sleep(20))
                output += host.Execute("show");
            Assert.Contains(until, output);
            return output;
        }

        private static void NewLogin(Host host, string password, bool save, string until)
        {
            host.Execute("text userIDTxtBx 4255550100");
            host.Execute("text passwordPassBx " + password);
            if (save) Run(host, "YesBtn (Button) content=\"Save\"", "tap savePassSwitch");
            Run(host, until, save ? "tap YesBtn" : "show", "tap loginBtn");
        }

        [Fact]
        public void Login_WrongThenSaved_ThenWithTheSavedLogin_ThenEditedAndDeleted()
        {
            var host = Start();
            NewLogin(host, "wrong", false, "The user ID or password is not correct.");
            host.Execute("answer OK");
            Assert.Empty(App.LoginsVM.AllLogins);

            NewLogin(host, "secret1", true, "nativeLogin?token=");
            Assert.Equal("(425) 555-0100", App.LoginsVM.AllLogins.Single().UserNameToDisplay);

            Run(host, "Log in with a saved account", "tap MenuBtn", "tap LogoutBtn");
            Run(host, "nativeLogin?token=", "select savedLoginsListBox 0");

            Run(host, "Log in with a saved account", "tap MenuBtn", "tap LogoutBtn");
            Run(host, "The user ID or password is not correct.", "tap editBtn", "select savedLoginsListBox 0", "text passwordPassBx nope", "tap updateBtn");
            host.Execute("answer OK");
            Run(host, "Delete Login", "tap deleteBtn");
            host.Execute("answer OK");
            Assert.Empty(App.LoginsVM.AllLogins);
        }

        [Fact]
        public void RightMenu_IsTheServersMenu_AndItsPagesOpen()
        {
            var host = Start();
            NewLogin(host, "secret1", false, "nativeLogin?token=");
            Run(host, "\"Store locations\"", "tap MenuBtn");
            Assert.Contains("Navigate " + Server.Address + "/lanmevo/#/passthrough/Usage/", Run(host, "passthrough", "select rightNavListBox 1"));
            Assert.Contains("End User License Agreement", Run(host, "End User License Agreement", "tap MenuBtn", "tap licenseIXNOTIABtn"));
            // The carrier's privacy page, at its outside address, comes through the phone's HTTP proxy.
            GC.KeepAlive(WebRequest.DefaultWebProxy);
            IWebProxy previous = HttpClient.DefaultProxy;
            HttpClient.DefaultProxy = new WebProxy(Server.ProxyAddress, true);
            try { Run(host, "<h1>Privacy policy</h1>", "tap MenuBtn", "tap privacyIXNOTIABtn"); }
            finally { HttpClient.DefaultProxy = previous; }
        }

        [Fact]
        public void ForgotPasswordAndRegistrationStatus_OpenTheSitesPagesWithoutALogin()
        {
            var host = Start();
            Run(host, "/lanmevo/#/forgotPassword", "tap forgotPassBtn");
            var overlay = (System.Windows.Controls.Grid)((MainControl)((App)App.Current).theMainPage.FindName("mainWrapperControl")).FindName("OverlayGrid");
            var forgot = overlay.Children.OfType<global::telneLia.Views.ForgotUserPasswordControl>().Single().ForgotWebView;
            for (var end = DateTime.UtcNow.AddSeconds(10); !forgot.SaveToString().Contains("<h1>") && DateTime.UtcNow < end; host.Execute("show")) { }
            Assert.Contains("<h1>Forgot password</h1>", forgot.SaveToString());
            Run(host, "/lanmevo/un/mobileRegistration", "tap registrationBtn");
        }

        [Fact]
        public void PdfBill_AskedForByTheBillsPage_IsFetchedAndLaunched()
        {
            var host = Start();
            NewLogin(host, "secret1", false, "nativeLogin?token=");
            string output = Run(host, "bill.pdf", "tap MenuBtn", "select rightNavListBox 0");
            string path = output.Split('\n').First(l => l.Contains("bill.pdf")).Split(new[] { "file " }, 2, StringSplitOptions.None)[1].Trim();
            Assert.Contains("Bill of account 287301234567 dated 2026-11-15: 84.20", File.ReadAllText(path));
        }

        [Fact]
        public void TierSwitch_PointsTheAppAtTheServer()
        {
            var host = Start();
            webServiceURL.WEB_SERVICE_URL = webServiceURL.DSS_PREFIX = "http://127.0.0.1:9";
            Run(host, "dssqa1-m", "tap SetupBtn", "select TierSelectorPicker 3");
            host.Execute("text WebServiceUrlTxt " + Server.Address);
            host.Execute("tap SaveBtn");
            try { NewLogin(host, "secret1", false, "nativeLogin?token="); }
            finally
            {
                IsolatedStorageSettings.ApplicationSettings.Clear();
                IsolatedStorageSettings.ApplicationSettings.Save();
            }
        }

        [Fact]
        public void TierSwitch_SavedWithNoTierPicked_KeepsTheTypedAddress()
        {
            var host = Start();
            Run(host, "SaveBtn", "tap SetupBtn");
            host.Execute("text WebServiceUrlTxt " + Server.Address);
            try
            {
                host.Execute("tap SaveBtn");
                // Saved, the setup view closes.
                Assert.DoesNotContain("SaveBtn", host.Execute("show"));
                NewLogin(host, "secret1", false, "nativeLogin?token=");
            }
            finally
            {
                IsolatedStorageSettings.ApplicationSettings.Clear();
                IsolatedStorageSettings.ApplicationSettings.Save();
            }
        }

        [Fact]
        public void Login_WithTheServerDown_EndsWithAMessage()
        {
            var host = Start();
            webServiceURL.WEB_SERVICE_URL = "http://127.0.0.1:9";
            host.Execute("text userIDTxtBx 4255550100");
            host.Execute("text passwordPassBx secret1");
            Run(host, "[messagebox]", "tap loginBtn");
            Assert.Contains("loginPrgssDialog (StackPanel) collapsed", host.Execute("show"));
        }

        [Fact]
        public void Login_AnsweredWithNeitherShape_EndsWithAMessage()
        {
            var host = Start();
            using (var server = new LocalServer(ctx => { using (var w = new StreamWriter(ctx.Response.OutputStream)) w.Write("<html>Service unavailable</html>"); }))
            {
                webServiceURL.WEB_SERVICE_URL = server.Url.TrimEnd('/');
                host.Execute("text userIDTxtBx 4255550100");
                host.Execute("text passwordPassBx secret1");
                Run(host, "[messagebox]", "tap loginBtn");
            }
            Assert.Contains("loginPrgssDialog (StackPanel) collapsed", host.Execute("show"));
        }

        [Fact]
        public void HardUpgradeBlock_KeepsTheUserOut()
        {
            var host = Start();
            Server.Data["upgrade"] = "RESLGN0108";
            NewLogin(host, "secret1", false, "Upgrade Required");
            string output = Run(host, "Log in", "tap DismissBtn");
            Assert.DoesNotContain("nativeLogin?token=", output);
            Assert.Equal(App.UpgrageMessageType.NO_BLOCK, ((App)App.Current).upgradeMessageType);
            Assert.Contains("loginBtn", host.Execute("show"));
        }

        [Theory]
        [InlineData("SUCCESS", false, false)]
        [InlineData("FAILURE", true, false)]
        [InlineData("INVALID_INPUT", true, false)]
        [InlineData("SuccessAlert", false, true)]
        [InlineData("UNKNOWN", true, false)]
        public void LoginResponseCodes_MapToFailureOrAlert(string status, bool failed, bool alert)
        {
            var response = new CommonResponse();
            response.responseDetailList.Add(ResponseDetail.ExtractCommonResponse(status, "0", "d", null));
            Assert.Equal(failed, response.failed());
            Assert.Equal(alert, response.hasSuccessAlert());
        }

        [Fact]
        public void SessionError_OfAFailureWithNoCode_NeedsNoFullLogout()
        {
            var response = new CommonResponse();
            response.responseDetailList.Add(ResponseDetail.ExtractCommonResponse("FAILURE", null, "d", null));
            Assert.False(response.handleSessionError());
        }

        [Fact]
        public void LegacySavedPasswords_AreMigratedOnce_PlainOrProtected()
        {
            Start();
            string protectedPassword = Convert.ToBase64String(System.Security.Cryptography.ProtectedData.Protect(System.Text.Encoding.UTF8.GetBytes("pw2"), null));
            using (IsolatedStorageFile store = IsolatedStorageFile.GetUserStoreForApplication())
            {
                store.CreateDirectory("ApplicationInfo");
                using (var writer = new StreamWriter(store.CreateFile("ApplicationInfo/AppInfo.xml")))
                    writer.Write("<AppInfo><AppVersion>3.0.0.0</AppVersion><RememberPassword>true</RememberPassword><loginIDInfo>"
                        + "<loginId Password=\"" + protectedPassword + "\">4255550111</loginId><loginId Password=\"" + protectedPassword + "\">annab</loginId></loginIDInfo></AppInfo>");
            }
            typeof(App).Assembly.GetType("telneLia.PwdMigration.AppInfoMigration").GetMethod("MigratePassword").Invoke(null, null);

            Login wireless = App.LoginsVM.AllLogins.Single(l => l.UserName == "4255550111");
            Assert.Equal("pw2", wireless.LoginToken);
            Assert.Equal("(425) 555-0111", wireless.UserNameToDisplay);
            Assert.Equal("SLID", App.LoginsVM.AllLogins.Single(l => l.UserName == "annab").Type.Name);
            using (IsolatedStorageFile store = IsolatedStorageFile.GetUserStoreForApplication())
                Assert.False(store.FileExists("ApplicationInfo/AppInfo.xml"));
            foreach (Login login in App.LoginsVM.AllLogins.ToList()) App.LoginsVM.DeleteLogin(login, true);
        }
    }
}
