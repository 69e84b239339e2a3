// Stands in for the native MyRoute (commute) engine of Nokia.NMAA. Places and commutes are kept in
// myroute.json in the settings folder (the phone's C:\Data\Users\DefApps\AppData\<id>\Local\ is the
// app's local folder here). A commute's track is the straight leg from its start to its end at 50 km/h;
// there is no traffic feed, so a traffic update finds the road free. Pull and Push exchange the places
// and commutes with the sync service named by SetMelsanorOptions (the EVVOLOR_SERVICE_URL setting
// overrides its address). Events are raised on the UI dispatcher.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Text;
using System.Text.Json;
using System.Text.Json.Nodes;
using System.Threading.Tasks;
using System.Windows;

namespace Nokia.NMAA
{
    public sealed class MyRoute : IMyRoute
    {
        private const double SpeedMetresPerSecond = 50 / 3.6;
        private const double NearMetres = 2000;
        private const long SuggestWindowSeconds = 3 * 3600;
        private static MyRoute instance;

        private readonly object sync = new object();
        private readonly Dictionary<uint, Commute> pendingTraffic = new Dictionary<uint, Commute>();
        private Store store = new Store();
        private string file;
        private string userId, authorization, serviceUrl;
        private uint nextRequest;

        public event EventHandler<MyRouteError> Synchronized;
        public event EventHandler<ICommuteCreatedArgs> CommuteCreated;
        public event EventHandler<ICommuteCreatedArgs> CommuteCreatedEvent { add { CommuteCreated += value; } remove { CommuteCreated -= value; } }
        public event EventHandler<ITrafficUpdatedArgs> TrafficUpdated;

        public static IMyRoute Instance()
        {
            return instance ?? (instance = new MyRoute());
        }

        public void Initialize(string settingsPath)
        {
            const string phoneData = @"C:\Data\Users\DefApps\AppData\";
            string folder = settingsPath;
            int local = settingsPath.IndexOf(@"\Local\", StringComparison.OrdinalIgnoreCase);
            if (settingsPath.StartsWith(phoneData, StringComparison.OrdinalIgnoreCase) && local >= 0)
                folder = Path.Combine(Windows.Storage.ApplicationData.Current.LocalFolder.Path, settingsPath.Substring(local + 7));
            folder = folder.Replace('\\', Path.DirectorySeparatorChar);
            Directory.CreateDirectory(folder);
            lock (sync)
            {
                file = Path.Combine(folder, "myroute.json");
                store = File.Exists(file) ? JsonSerializer.Deserialize<Store>(File.ReadAllText(file)) : new Store();
            }
        }

        public void SetMelsanorOptions(string userId, string authorization, string serviceUrl)
        {
            this.userId = userId;
            this.authorization = authorization;
            string setting = Environment.GetEnvironmentVariable("EVVOLOR_SERVICE_URL");
            this.serviceUrl = string.IsNullOrEmpty(setting) ? serviceUrl : setting;
        }

        public IList<ICommute> Commutes
        {
            get { lock (sync) return store.Commutes.Select(Bind).ToList<ICommute>(); }
        }

        public ICommute GetCommuteById(uint id)
        {
            return Commutes.FirstOrDefault(c => c.Id == id);
        }

        public IList<ICommute> GetCommutesStartingNear(IGeoCoordinates position)
        {
            return Commutes.Where(c => GeoCoordinates.Distance(c.Start.Coordinates, position) <= NearMetres).ToList();
        }

        /// <summary>The commutes that start near the position within three hours of the time of day of the given Unix time, nearest time first.</summary>
        public IList<ICommute> SuggestCommutes(IGeoCoordinates position, long time)
        {
            long secondOfDay = (long)DateTimeOffset.FromUnixTimeSeconds(time).ToLocalTime().TimeOfDay.TotalSeconds;
            Func<ICommute, long> gap = c => Math.Min(Math.Abs(c.StartTime - secondOfDay), 86400 - Math.Abs(c.StartTime - secondOfDay));
            return GetCommutesStartingNear(position).Where(c => gap(c) <= SuggestWindowSeconds).OrderBy(gap).ToList();
        }

        public void CreateCommute(IMyPlace start, IMyPlace end, long startTime)
        {
            Commute created;
            lock (sync)
            {
                created = new Commute
                {
                    Id = ++store.LastId,
                    StartId = start.Id,
                    EndId = end.Id,
                    StartTime = (long)DateTimeOffset.FromUnixTimeSeconds(startTime).ToLocalTime().TimeOfDay.TotalSeconds
                };
                store.Commutes.Add(created);
                Save();
                created = Bind(created);
            }
            Raise(() => CommuteCreated, new CommuteCreatedArgs { Commute = created, UserCreatedCommute = true });
        }

        public void CancelCommuteCreation() { }

        public bool DeleteCommute(ICommute commute)
        {
            lock (sync)
            {
                var stored = store.Commutes.FirstOrDefault(c => c.Id == commute.Id);
                if (stored == null) return false;
                store.Commutes.Remove(stored);
                if (stored.RemoteId != null) store.RemovedCommutes.Add(stored.RemoteId);
                Save();
                return true;
            }
        }

        public IList<IMyPlace> GetPlaces()
        {
            lock (sync) return store.Places.ToList<IMyPlace>();
        }

        public MyRouteError CreatePlace(IGeoCoordinates coordinates, string name, string favouriteId, out IMyPlace place)
        {
            lock (sync)
            {
                var created = new Place { Id = ++store.LastId, Name = name, FavouriteId = favouriteId, Latitude = coordinates.Latitude, Longitude = coordinates.Longitude };
                store.Places.Add(created);
                Save();
                place = created;
            }
            return MyRouteError.None;
        }

        public void RenamePlace(IMyPlace place, string name)
        {
            Change(place, p => p.Name = name);
        }

        public void SetPlaceFavourite(IMyPlace place, string favouriteId)
        {
            Change(place, p => p.FavouriteId = favouriteId);
        }

        /// <summary>Deletes the place and the commutes that start or end at it.</summary>
        public void DeletePlace(IMyPlace place)
        {
            lock (sync)
            {
                foreach (var commute in store.Commutes.Where(c => c.StartId == place.Id || c.EndId == place.Id).ToList())
                    DeleteCommute(Bind(commute));
                var stored = store.Places.FirstOrDefault(p => p.Id == place.Id);
                if (stored == null) return;
                store.Places.Remove(stored);
                if (stored.RemoteId != null) store.RemovedPlaces.Add(stored.RemoteId);
                Save();
            }
        }

        public uint UpdateTraffic(ICommute commute)
        {
            lock (sync)
            {
                pendingTraffic[++nextRequest] = (Commute)commute;
                return nextRequest;
            }
        }

        public void CancelTraffic(uint requestId)
        {
            lock (sync) pendingTraffic.Remove(requestId);
        }

        public bool HasValidTraffic(ICommute commute)
        {
            return commute.LastTrafficUpdate > DateTime.Now.AddMinutes(-15);
        }

        /// <summary>Answers the pending traffic requests: the roads are free, so each track's estimate is its travel time.</summary>
        public void Poll()
        {
            List<KeyValuePair<uint, Commute>> due;
            lock (sync)
            {
                due = pendingTraffic.ToList();
                pendingTraffic.Clear();
            }
            foreach (var request in due)
            {
                request.Value.LastTrafficUpdate = DateTime.Now;
                var handler = TrafficUpdated;
                if (handler != null)
                    handler(this, new TrafficUpdatedArgs { Commute = request.Value, RequestId = request.Key });
            }
        }

        public void Pull() { Sync(false); }

        public void Push() { Sync(true); }

        public void CancelSync() { Raise(() => Synchronized, MyRouteError.Cancelled); }

        public void DeleteRemoteData()
        {
            Run(client =>
            {
                Check(client.DeleteAsync("myRoutePlace").Result);
                Check(client.DeleteAsync("myRouteCommute").Result);
            });
        }

        public void DeleteLocalData()
        {
            lock (sync)
            {
                store = new Store { LastId = store.LastId };
                Save();
            }
        }

        private void Sync(bool push)
        {
            Run(client =>
            {
                Store copy;
                lock (sync) copy = JsonSerializer.Deserialize<Store>(JsonSerializer.Serialize(store));
                if (push)
                {
                    foreach (var id in copy.RemovedPlaces) client.DeleteAsync("myRoutePlace/" + id).Wait();
                    foreach (var id in copy.RemovedCommutes) client.DeleteAsync("myRouteCommute/" + id).Wait();
                    copy.RemovedPlaces.Clear();
                    copy.RemovedCommutes.Clear();
                    foreach (var place in copy.Places)
                        place.RemoteId = Send(client, "myRoutePlace", place.RemoteId, new JsonObject { ["localId"] = place.Id, ["name"] = place.Name, ["favouriteId"] = place.FavouriteId, ["latitude"] = place.Latitude, ["longitude"] = place.Longitude });
                    foreach (var commute in copy.Commutes)
                        commute.RemoteId = Send(client, "myRouteCommute", commute.RemoteId, new JsonObject
                        {
                            ["start"] = copy.Places.First(p => p.Id == commute.StartId).RemoteId,
                            ["end"] = copy.Places.First(p => p.Id == commute.EndId).RemoteId,
                            ["startTime"] = commute.StartTime
                        });
                }
                else
                {
                    var places = Items(client, "myRoutePlace");
                    var commutes = Items(client, "myRouteCommute");
                    var pulled = new Store { LastId = copy.LastId, RemovedPlaces = copy.RemovedPlaces, RemovedCommutes = copy.RemovedCommutes };
                    foreach (var p in places)
                    {
                        var local = copy.Places.FirstOrDefault(l => l.RemoteId == (string)p["id"]);
                        pulled.Places.Add(new Place
                        {
                            Id = local != null ? local.Id : ++pulled.LastId, RemoteId = (string)p["id"], Name = (string)p["name"],
                            FavouriteId = (string)p["favouriteId"], Latitude = (double)p["latitude"], Longitude = (double)p["longitude"]
                        });
                    }
                    foreach (var c in commutes)
                    {
                        var start = pulled.Places.FirstOrDefault(p => p.RemoteId == (string)c["start"]);
                        var end = pulled.Places.FirstOrDefault(p => p.RemoteId == (string)c["end"]);
                        var local = copy.Commutes.FirstOrDefault(l => l.RemoteId == (string)c["id"]);
                        if (start != null && end != null)
                            pulled.Commutes.Add(new Commute { Id = local != null ? local.Id : ++pulled.LastId, RemoteId = (string)c["id"], StartId = start.Id, EndId = end.Id, StartTime = (long)c["startTime"] });
                    }
                    // What was made here and never pushed stays.
                    pulled.Places.AddRange(copy.Places.Where(p => p.RemoteId == null));
                    pulled.Commutes.AddRange(copy.Commutes.Where(c => c.RemoteId == null && pulled.Places.Any(p => p.Id == c.StartId) && pulled.Places.Any(p => p.Id == c.EndId)));
                    copy = pulled;
                }
                lock (sync)
                {
                    store = copy;
                    Save();
                }
            });
        }

        private void Run(Action<HttpClient> work)
        {
            if (string.IsNullOrEmpty(userId) || string.IsNullOrEmpty(serviceUrl))
            {
                Raise(() => Synchronized, MyRouteError.NotSignedIn);
                return;
            }
            var client = new HttpClient { BaseAddress = new Uri(serviceUrl.EndsWith("/") ? serviceUrl : serviceUrl + "/"), Timeout = TimeSpan.FromSeconds(30) };
            client.DefaultRequestHeaders.TryAddWithoutValidation("Authorization", authorization);
            client.DefaultRequestHeaders.TryAddWithoutValidation("X-MELSANOR-User-ID", userId);
            Task.Run(() =>
            {
                MyRouteError result = MyRouteError.None;
                try { work(client); }
                catch (Exception) { result = MyRouteError.NetworkError; }
                finally { client.Dispose(); }
                Raise(() => Synchronized, result);
            });
        }

        private static string Send(HttpClient client, string model, string remoteId, JsonObject body)
        {
            var content = new StringContent(body.ToJsonString(), Encoding.UTF8, "application/json");
            var response = remoteId == null ? client.PostAsync(model, content).Result : client.PutAsync(model + "/" + remoteId, content).Result;
            if ((int)response.StatusCode == 404 && remoteId != null)
                response = client.PostAsync(model, new StringContent(body.ToJsonString(), Encoding.UTF8, "application/json")).Result;
            Check(response);
            return (string)JsonNode.Parse(response.Content.ReadAsStringAsync().Result)["id"];
        }

        private static JsonArray Items(HttpClient client, string model)
        {
            var response = client.GetAsync(model + "?since=0").Result;
            Check(response);
            return (JsonArray)JsonNode.Parse(response.Content.ReadAsStringAsync().Result)["items"];
        }

        private static void Check(HttpResponseMessage response)
        {
            if (!response.IsSuccessStatusCode)
                throw new HttpRequestException("the sync service answered " + (int)response.StatusCode);
        }

        private void Change(IMyPlace place, Action<Place> change)
        {
            lock (sync)
            {
                var stored = store.Places.FirstOrDefault(p => p.Id == place.Id);
                if (stored == null) return;
                change(stored);
                if (place is Place given && !ReferenceEquals(given, stored)) change(given);
                Save();
            }
        }

        private Commute Bind(Commute commute)
        {
            commute.StartPlace = store.Places.FirstOrDefault(p => p.Id == commute.StartId);
            commute.EndPlace = store.Places.FirstOrDefault(p => p.Id == commute.EndId);
            if (commute.StartPlace != null && commute.EndPlace != null)
            {
                double length = GeoCoordinates.Distance(commute.StartPlace.Coordinates, commute.EndPlace.Coordinates);
                var time = TimeSpan.FromSeconds(Math.Round(length / SpeedMetresPerSecond));
                commute.TrackList = new List<ITrack> { new Track { Id = 1, Length = length, TravelTime = time, EstimatedTime = time } };
            }
            return commute;
        }

        private void Save()
        {
            if (file != null)
                File.WriteAllText(file, JsonSerializer.Serialize(store));
        }

        private void Raise<T>(Func<EventHandler<T>> handler, T args)
        {
            Deployment.Current.Dispatcher.BeginInvoke(() =>
            {
                var h = handler();
                if (h != null) h(this, args);
            });
        }

        private sealed class Store
        {
            public uint LastId { get; set; }
            public List<Place> Places { get; set; } = new List<Place>();
            public List<Commute> Commutes { get; set; } = new List<Commute>();
            public List<string> RemovedPlaces { get; set; } = new List<string>();
            public List<string> RemovedCommutes { get; set; } = new List<string>();
        }
    }
}
