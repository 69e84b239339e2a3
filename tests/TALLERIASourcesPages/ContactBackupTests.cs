using System;
using System.IO;
using System.IO.IsolatedStorage;
using System.Linq;
using System.Text.Json.Nodes;
using com.quavizo.MelvoBex;
using PhoneHost;
using Xunit;

namespace Tests.TALLERIASourcesPages
{
    [Collection("PhoneHost")]
    public class ContactBackupTests
    {
        [Fact]
        public void DebugPage_SwitchesToTheManualServers()
        {
            using (BackupPhone phone = new BackupPhone(BackupPhone.ValidSim, false))
            {
                string output = phone.PointAtServers(phone.Start());
                Assert.Contains("page: TALLERIA.Sources.Pages.DebugPage", output);
                Assert.Equal("manual", DebugSettingsManager.getCurrSyncConfig());
                Assert.Equal(phone.Server.Address + "soap", DebugSettingsManager.getManualSoapUrl());
            }
        }

        [Fact]
        public void FirstUse_ShowsTheTerms_ValidatesTheNewSubscriberAndActivatesItWithThem()
        {
            using (BackupPhone phone = new BackupPhone(BackupPhone.ValidSim, false, "Ann Lee"))
            {
                phone.PointAtServers(phone.Start());
                Host host = phone.Start();
                BackupPhone.Until(host, "FirstUseWelcome");
                Assert.Contains("TC_TextMsg1 (TextBlock) text=\"Contacts are kept on the server.\"", BackupPhone.Until(host, "Contacts are kept", "tap HplFirstUseTC"));
                BackupPhone.Until(host, "FirstUseWelcome", "back");
                string output = BackupPhone.Until(host, "RemoveExistingContacts", "tap FirstUseButtonStart");
                Assert.Contains("page: TALLERIA.Sources.Pages.RemoveExistingContacts", output);
                JsonObject subscriber = phone.Data["subscribers"][BackupPhone.ValidImsi].AsObject();
                Assert.True((bool)subscriber["activated"]);
                Assert.Equal("3_eng", (string)subscriber["versionID"]);
            }
        }

        [Fact]
        public void FirstUse_ShowsTheRefusalOfAPrepaidLine()
        {
            using (BackupPhone phone = new BackupPhone(BackupPhone.PrepaidSim, false))
            {
                phone.PointAtServers(phone.Start());
                Host host = phone.Start();
                BackupPhone.Until(host, "FirstUseWelcome");
                string output = BackupPhone.Until(host, "OtherError", "tap FirstUseButtonStart");
                Assert.Contains("ErrorText (TextBlock) text=\"Prepaid lines cannot subscribe.\"", output);
                Assert.Equal(1, RetrySettingsManager.getCurErrorCount());
            }
        }

        [Fact]
        public void SyncNow_BacksUpTheStoresContactsAndKeepsAHistoryEntry()
        {
            using (BackupPhone phone = new BackupPhone(BackupPhone.ValidSim, true, "Ann Lee", "Bob Stone"))
            {
                Host host = phone.Provisioned();
                new global::Windows.Phone.PersonalInformation.StoredContact(new Phonebackup.ContactStoreUtils().getStore()) { DisplayName = "Carla Diaz" }.SaveAsync().AsTask().Wait();
                BackupPhone.Until(host, "lstMainMenu", "go /Sources/Pages/MainMenu.xaml");
                host.Execute("select lstMainMenu 0");
                Assert.Equal(new[] { "Ann Lee", "Bob Stone", "Carla Diaz" }, phone.Backup(host, 3));
                Assert.Contains("Last backup: ", BackupPhone.Until(host, "Last backup: "));

                Assert.Contains("listBox1 (ListBox) items=2", BackupPhone.Until(host, "listBox1", "select lstMainMenu 1"));
                string output = BackupPhone.Until(host, "HistoryDetailsPage", "select listBox1 0");
                Assert.Contains("ValueStatus1 (TextBlock) text=\"Backup complete\"", output);
            }
        }

        [Fact]
        public void HistoryDetails_BackReturnsToTheLogs_AndBackAgainToTheMenu()
        {
            using (BackupPhone phone = new BackupPhone(BackupPhone.ValidSim, true, "Ann Lee"))
            {
                Host host = phone.Provisioned();
                BackupPhone.Until(host, "lstMainMenu", "go /Sources/Pages/MainMenu.xaml");
                host.Execute("select lstMainMenu 0");
                phone.Backup(host, 1);
                BackupPhone.Until(host, "Last backup: ");
                BackupPhone.Until(host, "listBox1", "select lstMainMenu 1");
                BackupPhone.Until(host, "HistoryDetailsPage", "select listBox1 0");
                Assert.Contains("page: TALLERIA.Sources.Pages.Logs", BackupPhone.Until(host, "page: TALLERIA.Sources.Pages.Logs", "back"));
                Assert.Contains("page: TALLERIA.Sources.Pages.MainMenu", BackupPhone.Until(host, "page: TALLERIA.Sources.Pages.MainMenu", "back"));
            }
        }

        [Fact]
        public void OnWiFi_TheSplashsBoxWaitsOffTheUIThread_AndTakesTheUsersAnswerOnce()
        {
            using (BackupPhone phone = new BackupPhone(BackupPhone.ValidSim, false))
            {
                phone.PointAtServers(phone.Start());
                Environment.SetEnvironmentVariable("PHONE_NETWORK", null);
                // The splash opens its box on a worker thread; the user's lines, read by the host's loop, go to it.
                Host host = phone.Start(input: new StringReader(""));
                string shown = BackupPhone.Until(host, "messagebox: Wi-Fi is on");
                Assert.Contains("messagebox: Wi-Fi is on: Backups go over your mobile network, not Wi-Fi. Turn off Wi-Fi and try again. [ok]", shown);
                Assert.Equal("", host.Execute("answer ok"));
                Assert.DoesNotContain("messagebox:", host.Execute("show"));
                Assert.False(host.Quit);
            }
        }

        [Fact]
        public void SyncNow_WithTheServerDown_ReportsTheNetworkAndSchedulesARetry()
        {
            using (BackupPhone phone = new BackupPhone(BackupPhone.ValidSim, true, "Ann Lee"))
            {
                Host host = phone.Provisioned();
                phone.Server.Dispose();
                string output = BackupPhone.Until(host, "The server couldn't be reached.", "go /Sources/Pages/Sync.xaml?initiated=FromMenu");
                Assert.Contains("[messagebox] Connection problem | The server couldn't be reached. Check your connection and try again.", output);
                Assert.Equal(8233, PhoneBackupPrefDatabase.FlagStateManager.getSyncStatus());
                Assert.Equal(1, RetrySettingsManager.getCurrentCheck());
            }
        }

        [Fact]
        public void Settings_TurnsTheDailyBackupOffAndOn()
        {
            using (BackupPhone phone = new BackupPhone(BackupPhone.ValidSim, true, "Ann Lee"))
            {
                Host host = phone.Provisioned();
                TALLERIA.App app = (TALLERIA.App)host.App;
                BackupPhone.Until(host, "TglSettings", "go /Sources/Pages/Settings.xaml");
                BackupPhone.Until(host, "MainMenu", "tap TglSettings");
                Assert.Equal(1, app.Client.readScheduleMode());
                BackupPhone.Until(host, "MainMenu", "go /Sources/Pages/Settings.xaml", "tap TglSettings");
                Assert.Equal(6, app.Client.readScheduleMode());
            }
        }

        [Fact]
        public void Help_OpensTheHelpPage_WrittenFromTheStringTable()
        {
            using (BackupPhone phone = new BackupPhone(BackupPhone.ValidSim, true, "Ann Lee"))
            {
                Host host = phone.Provisioned();
                Assert.Contains("[browser] Navigate help.html", BackupPhone.Until(host, "Help", "go /Sources/Pages/MainMenu.xaml", "select lstMainMenu 3"));
                using (IsolatedStorageFile store = IsolatedStorageFile.GetUserStoreForApplication())
                using (StreamReader page = new StreamReader(store.OpenFile("help.html", FileMode.Open), System.Text.Encoding.Unicode))
                    Assert.Equal(IXNOTIAAppResources.TextResources.Help_page_html, page.ReadToEnd());
            }
        }
    }
}
