using System;
using System.IO;
using PhoneHost;
using Tests.TALLERIASourcesPages;
using Xunit;

namespace Tests.MelreVel
{
    [Collection("PhoneHost")]
    public class AgentTests
    {
        // A SyncML server alert (version 1.2) for a two-way sync of "contacts": digest, header, body.
        private const string Alert = "00000000000000000000000000000000\n030000000000010473796e63\n106000000008636f6e7461637473\n";

        private static void AddContact(string name)
        {
            new global::Windows.Phone.PersonalInformation.StoredContact(new Phonebackup.ContactStoreUtils().getStore()) { DisplayName = name }.SaveAsync().AsTask().Wait();
        }

        private static string RunAgent(BackupPhone phone, string message = null)
        {
            string file = Path.GetTempFileName();
            try
            {
                if (message != null) File.WriteAllText(file, message);
                return phone.Start("MelreVel").Execute("agent MelreVel" + (message != null ? " " + file : ""));
            }
            finally
            {
                File.Delete(file);
            }
        }

        [Fact]
        public void PeriodicAgent_BacksUpChangedContactsAndUpdatesTheTile()
        {
            using (BackupPhone phone = new BackupPhone(BackupPhone.ValidSim, true, "Ann Lee"))
            {
                phone.Provisioned();
                AddContact("Dan Moe");
                string output = RunAgent(phone);
                Assert.Contains("[tile] Update / FlipTileData Title=Contact backup", output);
                Assert.Contains("[toast] Backup done", output);
                Assert.Equal(new[] { "Ann Lee", "Dan Moe" }, phone.Backup(phone.Start("MelreVel"), 2));
            }
        }

        [Fact]
        public void PeriodicAgent_LeavesTheContactsWhenTheDailyBackupIsOff()
        {
            using (BackupPhone phone = new BackupPhone(BackupPhone.ValidSim, true, "Ann Lee"))
            {
                Host host = phone.Provisioned();
                ((TALLERIA.App)host.App).Client.writeScheduleMode(1);
                AddContact("Dan Moe");
                Assert.DoesNotContain("[toast]", RunAgent(phone));
                Assert.Equal(new[] { "Ann Lee" }, phone.Backup(host, 1));
            }
        }

        [Fact]
        public void PushMessage_StartsABackup_AndAnAlertOfAnotherVersionIsIgnored()
        {
            using (BackupPhone phone = new BackupPhone(BackupPhone.ValidSim, true, "Ann Lee"))
            {
                phone.Provisioned();
                AddContact("Dan Moe");
                Assert.DoesNotContain("[toast]", RunAgent(phone, Alert.Replace("\n0300", "\n0400")));
                Assert.Contains("[toast] Backup done", RunAgent(phone, Alert));
                Assert.Equal(new[] { "Ann Lee", "Dan Moe" }, phone.Backup(phone.Start("MelreVel"), 2));
            }
        }
    }
}
