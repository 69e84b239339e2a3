// Stands in for the phone backup's native sync engine (SyncEngineWrapper.SyncLauncher). It keeps the
// engine's preferences and sync history in the app's isolated store, and syncs the phone's contacts (the
// Windows.Phone.PersonalInformation contact store) with the sync server of the sync account: one HTTP POST
// of the database's items as JSON ({"account","device","database","mode","items":[{"id","fields"}]}); the
// server answers with what it added and updated and the items the phone lacks ({"added","updated","items"}),
// which are saved to the contact store. States and the result go to the observers as INativeToManagedEngine
// events. Exit statuses: 0 done, 104 nothing changed, 100 stopped, -50 no answer, else the server's HTTP status.
// A sync's size in the history is the bytes of the requests and answers it exchanged.
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.IsolatedStorage;
using System.Linq;
using System.Net.Http;
using System.Text;
using System.Text.Json;
using System.Text.Json.Nodes;
using Windows.Phone.PersonalInformation;

namespace SyncEngineWrapper
{
    public sealed class SyncLauncher : IDisposable
    {
        private const string Folder = "SyncEngine";
        private const string PreferencesFile = Folder + "/preferences";
        private const string HistoryFile = Folder + "/history";
        private const int EngineRetained = 26, EngineReleased = 27, SyncCannotStart = 28;
        private static readonly object sync = new object();
        private static volatile bool processing;

        private readonly string deviceId;
        private readonly Dictionary<string, INativeToManagedEngine> observers = new Dictionary<string, INativeToManagedEngine>();
        private volatile bool stopRequested;

        public SyncLauncher(EngineCaller caller, string manufacturer, string model, string deviceId, string osMajor, string osMinor, INativeToManagedEngine observer)
        {
            this.deviceId = deviceId;
            if (observer != null) observer.SendEvent(0, processing ? EngineRetained : EngineReleased, null, null, null, 0, 0, 0, 0, 0, 0);
        }

        // ---- preferences ----

        public static string GetPreference(PreferenceManagerKeys key, string defaultValue)
        {
            string value;
            lock (sync) return ReadPreferences().TryGetValue(key.ToString(), out value) ? value : defaultValue;
        }

        public static void SetPreference(PreferenceManagerKeys key, string value)
        {
            lock (sync)
            {
                Dictionary<string, string> preferences = ReadPreferences();
                preferences[key.ToString()] = value ?? "";
                WriteLines(PreferencesFile, preferences.Select(p => p.Key + "\t" + p.Value.Replace("\n", " ")));
            }
        }

        private static Dictionary<string, string> ReadPreferences()
        {
            return ReadLines(PreferencesFile).Select(l => l.Split(new[] { '\t' }, 2)).Where(f => f.Length == 2)
                .GroupBy(f => f[0]).ToDictionary(g => g.Key, g => g.Last()[1]);
        }

        public string GetLogin() { return GetPreference(PreferenceManagerKeys.SYNC_LOGIN, ""); }
        public string GetPassword() { return GetPreference(PreferenceManagerKeys.SYNC_PASSWORD, ""); }
        public string GetServerUrl3G() { return GetPreference(PreferenceManagerKeys.SYNC_URL, ConfigurationParameter.GetUrl()); }
        public string GetServerUrlWifi() { return GetPreference(PreferenceManagerKeys.SYNC_URL_WIFI, ConfigurationParameter.GetUrlWifi()); }
        public void SetLogin(string value) { SetPreference(PreferenceManagerKeys.SYNC_LOGIN, value); }
        public void SetPassword(string value) { SetPreference(PreferenceManagerKeys.SYNC_PASSWORD, value); }
        public void SetServerUrl3G(string value) { SetPreference(PreferenceManagerKeys.SYNC_URL, value); }
        public void SetServerUrlWifi(string value) { SetPreference(PreferenceManagerKeys.SYNC_URL_WIFI, value); }

        private string ServerUrl()
        {
            string url = GetServerUrl3G();
            return string.IsNullOrEmpty(url) ? GetServerUrlWifi() : url;
        }

        /// <summary>The engine can sync once its sync account names a server.</summary>
        public bool isInitialized() { return !string.IsNullOrEmpty(ServerUrl()); }

        /// <summary>The slow-sync form of a sync mode (200 two-way becomes 201).</summary>
        public static int ToSlowMode(int mode) { return mode == 200 ? 201 : mode; }

        // ---- observers ----

        public void registerObserver(string name, INativeToManagedEngine observer)
        {
            lock (observers) observers[name] = observer;
        }

        public void unregisterObserver(string name)
        {
            lock (observers) observers.Remove(name);
        }

        private void Send(SyncEngineState state, string item = null, string database = null, long status = 0, long current = 0, long count = 0)
        {
            Send((int)state, item, database, status, current, count);
        }

        private void Send(int state, string item, string database, long status, long current, long count)
        {
            INativeToManagedEngine[] targets;
            lock (observers) targets = observers.Values.ToArray();
            foreach (INativeToManagedEngine target in targets)
                target.SendEvent(0, state, null, item, database, status, current, count, 0, 0, 0);
        }

        // ---- sync ----

        public bool IsProcessing() { return processing; }

        public bool wasLastSyncSuspended()
        {
            return GetPreference(PreferenceManagerKeys.SYNC_SUSPEND_STATE, "0") == "2";
        }

        public void StopSync(bool closeConnection, bool suspend)
        {
            stopRequested = true;
        }

        /// <summary>Runs one sync of the databases (all configured ones when null) and returns when it has ended.</summary>
        public void startSync(string[] databases, int[] modes, bool stopIfNoChange)
        {
            lock (sync)
            {
                if (processing)
                {
                    Send(SyncCannotStart, null, null, -1, 0, 0);
                    return;
                }
                processing = true;
            }
            stopRequested = false;
            DateTimeOffset start = DateTimeOffset.UtcNow;
            long[] counts = new long[7];
            long status;
            try
            {
                if (databases == null || modes == null)
                {
                    ConfigurationDatabase[] conf = ConfigurationParameter.GetDatabasesConf();
                    databases = conf.Select(c => c.GetDatabaseName()).ToArray();
                    modes = conf.Select(c => c.GetDatabaseSyncMode()).ToArray();
                }
                if (!isInitialized())
                {
                    Send(SyncCannotStart, null, null, 404, 0, 0);
                    return;
                }
                Send(SyncEngineState.STATE_CONNECTING);
                status = 0;
                for (int i = 0; i < databases.Length && status == 0; i++)
                    status = SyncDatabase(databases[i], modes[i], stopIfNoChange, counts);
            }
            catch (AggregateException)
            {
                status = -50;
            }
            finally
            {
                processing = false;
            }
            if (status == 100) Send(SyncEngineState.STATE_SUSPENDED);
            SetPreference(PreferenceManagerKeys.SYNC_SUSPEND_STATE, status == 100 ? "2" : "0");
            AddHistory(start, status, counts);
            Send(SyncEngineState.STATE_FINALIZING);
            Send(SyncEngineState.STATE_END, null, null, status);
        }

        private long SyncDatabase(string database, int mode, bool stopIfNoChange, long[] counts)
        {
            ContactStore store = ContactStore.CreateOrOpenAsync(ContactStoreSystemAccessMode.ReadWrite, ContactStoreApplicationAccessMode.ReadOnly).AsTask().Result;
            string anchor = store.RevisionNumber.ToString();
            if (stopIfNoChange && GetPreference(PreferenceManagerKeys.CONTACTSTORE_REVISION_NUMBER, "") == anchor) return 104;

            Send(SyncEngineState.STATE_CONNECTED);
            Send(SyncEngineState.STATE_AUTHENTICATING);
            IReadOnlyList<StoredContact> contacts = store.CreateContactQuery().GetContactsAsync().AsTask().Result;
            bool fromClient = mode != 204 && mode != 205;
            JsonArray items = new JsonArray();
            if (fromClient)
            {
                for (int i = 0; i < contacts.Count; i++)
                {
                    if (stopRequested) return 100;
                    JsonObject fields = new JsonObject();
                    foreach (KeyValuePair<string, object> p in contacts[i].GetPropertiesAsync().AsTask().Result)
                        fields[p.Key] = Convert.ToString(p.Value);
                    items.Add(new JsonObject { ["id"] = contacts[i].DisplayName, ["fields"] = fields });
                    Send(SyncEngineState.STATE_SENDING_ITEMS, contacts[i].DisplayName, database, 0, i + 1, contacts.Count);
                }
            }
            JsonObject request = new JsonObject
            {
                ["account"] = string.IsNullOrEmpty(GetLogin()) ? deviceId : GetLogin(),
                ["device"] = deviceId,
                ["database"] = database,
                ["mode"] = mode,
                ["items"] = items
            };
            JsonObject answer;
            using (HttpClient client = new HttpClient { Timeout = TimeSpan.FromSeconds(30) })
            {
                string body = request.ToJsonString();
                HttpResponseMessage response = client.PostAsync(ServerUrl(), new StringContent(body, Encoding.UTF8, "application/json")).Result;
                byte[] reply = response.Content.ReadAsByteArrayAsync().Result;
                counts[6] += Encoding.UTF8.GetByteCount(body) + reply.Length;
                if (!response.IsSuccessStatusCode) return (long)response.StatusCode;
                answer = JsonNode.Parse(reply).AsObject();
            }
            counts[3] += (long?)answer["added"] ?? 0;
            counts[4] += (long?)answer["updated"] ?? 0;

            JsonArray received = answer["items"] as JsonArray ?? new JsonArray();
            Send(SyncEngineState.STATE_RECEIVING_NUMBER_OF_ITEMS, null, database, 0, 0, received.Count);
            if (mode == 205)
            {
                counts[2] += contacts.Count;
                store.DeleteAsync().AsTask().Wait();
            }
            for (int i = 0; i < received.Count; i++)
            {
                if (stopRequested) return 100;
                JsonObject item = received[i].AsObject();
                StoredContact contact = new StoredContact(store) { DisplayName = (string)item["id"] };
                IDictionary<string, object> properties = contact.GetPropertiesAsync().AsTask().Result;
                foreach (KeyValuePair<string, JsonNode> f in item["fields"] as JsonObject ?? new JsonObject())
                    properties[f.Key] = (string)f.Value;
                contact.SaveAsync().AsTask().Wait();
                counts[0]++;
                Send(SyncEngineState.STATE_RECEIVING_ITEMS, contact.DisplayName, database, 0, i + 1, received.Count);
            }
            Send(SyncEngineState.STATE_ENDING_CONNECTOR, null, database, 0, 0, items.Count + received.Count);
            SetPreference(PreferenceManagerKeys.CONTACTSTORE_REVISION_NUMBER, store.RevisionNumber.ToString());
            return 0;
        }

        // ---- history ----

        private static void AddHistory(DateTimeOffset start, long status, long[] counts)
        {
            long duration = (long)(DateTimeOffset.UtcNow - start).TotalMilliseconds;
            lock (sync)
            {
                List<string> lines = ReadLines(HistoryFile).ToList();
                lines.Insert(0, string.Join("|", new[] { start.UtcTicks, status, duration }.Concat(counts)));
                WriteLines(HistoryFile, lines);
            }
        }

        private static long[][] Histories()
        {
            lock (sync) return ReadLines(HistoryFile).Select(l => l.Split('|').Select(long.Parse).ToArray()).ToArray();
        }

        /// <summary>The dates of the syncs in the history, newest first.</summary>
        public void getHistoriesDates(out DateTimeOffset[] dates)
        {
            dates = Histories().Select(h => new DateTimeOffset(h[0], TimeSpan.Zero)).ToArray();
        }

        /// <summary>One entry's result, size in bytes and counts: client added, updated, deleted, then server added, updated, deleted.</summary>
        public void getHistoryDetails(DateTimeOffset date, out int nbDatabases, out int historyError, out int historySize, out long syncDuration,
            out string[] scopesUsed, out int[] errorCode, out long[] clientAdded, out long[] clientUpdated, out long[] clientDeleted,
            out long[] serverAdded, out long[] serverUpdated, out long[] serverDeleted)
        {
            long[] h = Histories().FirstOrDefault(e => e[0] == date.UtcTicks) ?? new long[10];
            nbDatabases = 1;
            historyError = (int)h[1];
            syncDuration = h[2];
            historySize = (int)h[9];
            scopesUsed = new[] { ConfigurationParameter.GetDatabasesConf()[0].GetDatabaseName() };
            errorCode = new[] { (int)h[1] };
            clientAdded = new[] { h[3] };
            clientUpdated = new[] { h[4] };
            clientDeleted = new[] { h[5] };
            serverAdded = new[] { h[6] };
            serverUpdated = new[] { h[7] };
            serverDeleted = new[] { h[8] };
        }

        public void resetHistories()
        {
            lock (sync) WriteLines(HistoryFile, new string[0]);
        }

        /// <summary>Forgets the sync state (history and anchor), as after a SIM swap or an account's removal.</summary>
        public void CleanService()
        {
            resetHistories();
            SetPreference(PreferenceManagerKeys.CONTACTSTORE_REVISION_NUMBER, "0");
        }

        public void Destroy()
        {
            StopSync(true, false);
        }

        public void Dispose()
        {
            lock (observers) observers.Clear();
        }

        // ---- files ----

        private static string[] ReadLines(string path)
        {
            using (IsolatedStorageFile store = IsolatedStorageFile.GetUserStoreForApplication())
            {
                if (!store.FileExists(path)) return new string[0];
                using (StreamReader reader = new StreamReader(store.OpenFile(path, FileMode.Open, FileAccess.Read)))
                    return reader.ReadToEnd().Split(new[] { '\n' }, StringSplitOptions.RemoveEmptyEntries);
            }
        }

        private static void WriteLines(string path, IEnumerable<string> lines)
        {
            using (IsolatedStorageFile store = IsolatedStorageFile.GetUserStoreForApplication())
            {
                store.CreateDirectory(Folder);
                using (StreamWriter writer = new StreamWriter(store.OpenFile(path, FileMode.Create, FileAccess.Write)))
                    foreach (string line in lines) writer.Write(line + "\n");
            }
        }
    }
}
