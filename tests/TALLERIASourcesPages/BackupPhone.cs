using System;
using System.Collections.Generic;
using System.IO;
using System.IO.IsolatedStorage;
using System.Linq;
using System.Text.Json.Nodes;
using System.Threading;
using PhoneHost;
using PhonebackupServer;
using Windows.Phone.PersonalInformation;

namespace Tests.TALLERIASourcesPages
{
    /// <summary>
    /// A phone with the contact backup app freshly installed (its isolated files and settings gone, the
    /// given contacts in its store, the given SIM on mobile data) and the replacement servers on 127.0.0.1.
    /// </summary>
    internal sealed class BackupPhone : IDisposable
    {
        public const string ValidSim = "310,410,123456789";
        public const string ValidImsi = "310410123456789";
        public const string PrepaidSim = "310,410,555000111";
        private readonly List<Host> hosts = new List<Host>();
        private readonly string dataFile = Path.GetTempFileName();

        public BackupPhone(string sim, bool activated, params string[] contacts)
        {
            using (IsolatedStorageFile store = IsolatedStorageFile.GetUserStoreForApplication())
                foreach (string file in new[] { "IXNOTIASharedData.sdf", "IxtaDorSharedData.sdf", "SyncEngine/preferences", "SyncEngine/history" })
                    if (store.FileExists(file)) store.DeleteFile(file);
            IsolatedStorageSettings.ApplicationSettings.Clear();
            ContactStore contactStore = ContactStore.CreateOrOpenAsync(ContactStoreSystemAccessMode.ReadWrite, ContactStoreApplicationAccessMode.ReadOnly).AsTask().Result;
            contactStore.DeleteAsync().AsTask().Wait();
            foreach (string name in contacts) new StoredContact(contactStore) { DisplayName = name }.SaveAsync().AsTask().Wait();

            File.WriteAllText(dataFile, "{\"terms\":{\"ENGLISH\":{\"versionID\":\"3_eng\",\"text\":\"Contacts are kept on the server.\"}},"
                + "\"subscribers\":{\"" + ValidImsi + "\":{\"activated\":" + (activated ? "true" : "false") + "},"
                + "\"310410555000111\":{\"refused\":\"10402\",\"message\":\"Prepaid lines cannot subscribe.\"}},\"backups\":{}}");
            Server = new BackupServer(dataFile);
            Environment.SetEnvironmentVariable("PHONE_SIM", sim);
            Environment.SetEnvironmentVariable("PHONE_NETWORK", "cellular");
        }

        public BackupServer Server { get; private set; }

        /// <summary>The servers' data as they saved it.</summary>
        public JsonObject Data
        {
            get { return JsonNode.Parse(File.ReadAllText(dataFile)).AsObject(); }
        }

        /// <summary>The names in the server's backup once it holds this many (the host runs meanwhile; 20 s at most).</summary>
        public string[] Backup(Host host, int count)
        {
            string[] names = new string[0];
            for (DateTime end = DateTime.UtcNow.AddSeconds(20); names.Length < count && DateTime.UtcNow < end; host.Execute("show"))
                names = (Data["backups"] as JsonObject ?? new JsonObject()).SelectMany(a => a.Value.AsObject().Select(c => c.Key)).OrderBy(n => n).ToArray();
            return names;
        }

        public Host Start(string part = "TALLERIA", TextReader input = null)
        {
            Host host = new Host { Input = input };
            hosts.Add(host);
            host.Start(part);
            return host;
        }

        /// <summary>Runs the commands, then shows the page until it holds the text (20 s at most); returns all output.</summary>
        public static string Until(Host host, string text, params string[] commands)
        {
            string output = string.Concat(commands.Select(host.Execute));
            for (DateTime end = DateTime.UtcNow.AddSeconds(20); !output.Contains(text) && DateTime.UtcNow < end; Thread.Sleep(100))
                output += host.Execute("show");
            return output;
        }

        /// <summary>The debug job: the hidden switch in Settings, then the manual server environment with these servers' URLs.</summary>
        public string PointAtServers(Host host)
        {
            return Until(host, "DebugPage", "go /Sources/Pages/Settings.xaml", "doubletap Rectangle1", "doubletap Rectangle2",
                "go /Sources/Pages/DebugUrls.xaml", "tap RbManual", "tap BtnSubmit", "text Sync3gUrl " + Server.Address + "sync",
                "text SoapUrl " + Server.Address + "soap", "tap SaveButton");
        }

        /// <summary>An app pointed at the servers and through first use with an activated line, keeping its contacts: the first backup is done.</summary>
        public Host Provisioned()
        {
            PointAtServers(Start());
            Host host = Start();
            Until(host, "Exstfirstuse");
            Until(host, "RemoveExistingContacts", "tap FirstReUseButtonYes");
            Until(host, "ReadyForUse", "tap RemoveContactsButtonNo");
            return host;
        }

        public void Dispose()
        {
            foreach (Host host in hosts)
            {
                TALLERIA.App app = host.App as TALLERIA.App;
                if (app == null) continue;
                app.stopThreadPromptSan();
                // A sync still running would hold the engine for the next test's app.
                for (DateTime end = DateTime.UtcNow.AddSeconds(20); com.tortatra.service.phonebackupClient.PhonebackupSyncCoreServices.isSyncing(app.Client) && DateTime.UtcNow < end; host.Execute("show")) { }
            }
            Server.Dispose();
            // The app and its agent set the process's logging; the other parts' tests expect its defaults.
            global::Logging.LoggingHelper.LogToFile = false;
            global::Logging.LoggingHelper.ShowProcThreadId = true;
            global::Logging.LoggingHelper.SetZone(global::Logging.ZONE_TYPE.ZONE_NONE);
            Environment.SetEnvironmentVariable("PHONE_SIM", null);
            Environment.SetEnvironmentVariable("PHONE_NETWORK", null);
            File.Delete(dataFile);
        }
    }
}
