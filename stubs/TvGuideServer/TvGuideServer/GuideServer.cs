// Replaces the TV guide service ("guide/v3" REST paths) for the phone's agents: answers HTTP on
// 127.0.0.1, directly or as the HTTP proxy the phone is set to use, from its own data, a JSON object:
//   { "<carrier>/<product>/<version>": { "channels": [ {channel}, ... ],
//                                         "programs": { "<inventoryId>": [ {program}, ... ] } } }
// GET guide/v3/lineup/<carrier>/<product>/<version>/tv-live.json gives the channels;
// GET guide/v3/program/<carrier>/<product>/<version>/<inventoryId>/<start>.<seconds>.json gives the
// programs of that channel that overlap the window (startTime in Unix seconds, duration in minutes),
// in start order.
// For the TV app the same keys may hold "vod": [ {"id", "title", "description", "genre", "duration" (minutes),
// "premium"}, ... ]:
// GET guide/v3/vod/<carrier>/<product>/<version>/catalog.json gives that catalogue;
// GET guide/v3/search/<carrier>/<product>/<version>/<text>.json gives the VOD entries, the channels and the
// programs whose title holds the text (any case), as [ {"type": "vod"|"channel"|"program", "id", "title", ...} ];
// GET stream/<variant>/<id>/<command>/<arg>[.fmp4] gives the short MP4 that Mp4Maker makes (video/mp4) for a VOD
// id or a channel's inventoryId of any key. Anything else is 404.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace TvGuideServer
{
    public sealed class GuideServer : IDisposable
    {
        private readonly JObject data;
        private readonly TcpListener listener;
        private readonly List<string> requests = new List<string>();

        public GuideServer(string json, int port = 0)
        {
            data = JObject.Parse(json);
            listener = new TcpListener(IPAddress.Loopback, port);
            listener.Start();
            new Thread(Serve) { IsBackground = true, Name = "TvGuideServer" }.Start();
        }

        /// <summary>The server's own address, e.g. http://127.0.0.1:5123/ (also to be used as the HTTP proxy).</summary>
        public Uri Address
        {
            get { return new Uri("http://127.0.0.1:" + ((IPEndPoint)listener.LocalEndpoint).Port + "/"); }
        }

        /// <summary>The paths asked for so far, in order.</summary>
        public IList<string> Requests
        {
            get { lock (requests) return requests.ToArray(); }
        }

        /// <summary>The status and JSON body for a path (without host), e.g. "guide/v3/lineup/c/p/4.0/tv-live.json".</summary>
        public KeyValuePair<int, string> Answer(string path)
        {
            string[] parts = path.Trim('/').Split('/');
            if (parts.Length == 7 && parts[0] == "guide" && parts[1] == "v3" && parts[2] == "lineup" && parts[6] == "tv-live.json")
            {
                JToken channels = data.SelectToken(Key(parts, 3) + ".channels");
                if (channels != null) return new KeyValuePair<int, string>(200, channels.ToString(Formatting.None));
            }
            else if (parts.Length == 8 && parts[0] == "guide" && parts[1] == "v3" && parts[2] == "program")
            {
                string[] window = parts[7].Split('.');
                long start, seconds;
                JArray programs = data.SelectToken(Key(parts, 3) + ".programs") is JObject all ? all[parts[6]] as JArray : null;
                if (programs != null && window.Length == 3 && window[2] == "json" && long.TryParse(window[0], out start) && long.TryParse(window[1], out seconds))
                {
                    JArray overlapping = new JArray(programs
                        .Where(p => (long)p["startTime"] < start + seconds && (long)p["startTime"] + 60L * (long)p["duration"] > start)
                        .OrderBy(p => (long)p["startTime"]));
                    return new KeyValuePair<int, string>(200, overlapping.ToString(Formatting.None));
                }
            }
            else if (parts.Length == 7 && parts[0] == "guide" && parts[1] == "v3" && parts[2] == "vod" && parts[6] == "catalog.json")
            {
                JToken vod = data.SelectToken(Key(parts, 3) + ".vod");
                if (vod != null) return new KeyValuePair<int, string>(200, vod.ToString(Formatting.None));
            }
            else if (parts.Length == 7 && parts[0] == "guide" && parts[1] == "v3" && parts[2] == "search" && parts[6].EndsWith(".json"))
            {
                JObject product = data.SelectToken(Key(parts, 3)) as JObject;
                if (product != null) return new KeyValuePair<int, string>(200, Search(product, Uri.UnescapeDataString(parts[6].Substring(0, parts[6].Length - 5))).ToString(Formatting.None));
            }
            return new KeyValuePair<int, string>(404, "{\"error\":\"not found\"}");
        }

        private static JArray Search(JObject product, string text)
        {
            Func<JToken, string, bool> holds = (t, field) => ((string)t[field] ?? "").IndexOf(text, StringComparison.OrdinalIgnoreCase) >= 0;
            JArray hits = new JArray();
            foreach (JToken v in product["vod"] ?? new JArray())
                if (holds(v, "title")) hits.Add(new JObject { ["type"] = "vod", ["id"] = v["id"], ["title"] = v["title"], ["description"] = v["description"] });
            foreach (JToken c in product["channels"] ?? new JArray())
                if (holds(c, "displayName")) hits.Add(new JObject { ["type"] = "channel", ["id"] = c["inventoryId"], ["title"] = c["displayName"] });
            foreach (JProperty channel in (product["programs"] as JObject ?? new JObject()).Properties())
                foreach (JToken p in channel.Value)
                    if (holds(p, "title")) hits.Add(new JObject { ["type"] = "program", ["id"] = channel.Name, ["title"] = p["title"], ["startTime"] = p["startTime"] });
            return hits;
        }

        /// <summary>The MP4 for a stream path (e.g. "stream/main/m1/start/0.fmp4"), or null when the path names none.</summary>
        public byte[] Stream(string path)
        {
            string[] parts = path.Trim('/').Split('/');
            if (parts.Length < 4 || parts[0] != "stream") return null;
            string id = parts[2];
            foreach (JProperty product in data.Properties())
            {
                if ((product.Value["vod"] ?? new JArray()).Any(v => (string)v["id"] == id)
                    || (product.Value["channels"] ?? new JArray()).Any(c => (string)c["inventoryId"] == id))
                    return Mp4Maker.Make(2, 320, 240);
            }
            return null;
        }

        private static string Key(string[] parts, int from)
        {
            return "['" + parts[from] + "/" + parts[from + 1] + "/" + parts[from + 2] + "']";
        }

        private void Serve()
        {
            while (true)
            {
                TcpClient client;
                try { client = listener.AcceptTcpClient(); }
                catch (Exception) { return; }
                ThreadPool.QueueUserWorkItem(_ => Handle(client));
            }
        }

        private void Handle(TcpClient client)
        {
            using (client)
            using (NetworkStream stream = client.GetStream())
            {
                StreamReader reader = new StreamReader(stream, Encoding.ASCII);
                string[] line = (reader.ReadLine() ?? "").Split(' ');
                while (!string.IsNullOrEmpty(reader.ReadLine())) { }
                if (line.Length < 2) return;
                // A proxied request names the whole URL; a direct one only the path.
                Uri target;
                string path = Uri.TryCreate(line[1], UriKind.Absolute, out target) ? target.AbsolutePath : line[1].Split('?')[0];
                lock (requests) requests.Add(path);
                bool get = string.Equals(line[0], "GET", StringComparison.OrdinalIgnoreCase);
                byte[] video = get ? Stream(path) : null;
                KeyValuePair<int, string> answer = video != null ? new KeyValuePair<int, string>(200, null) : get
                    ? Answer(path) : new KeyValuePair<int, string>(405, "{\"error\":\"method not allowed\"}");
                byte[] body = video ?? Encoding.UTF8.GetBytes(answer.Value);
                byte[] head = Encoding.ASCII.GetBytes("HTTP/1.1 " + answer.Key + " " + (answer.Key == 200 ? "OK" : "Error") + "\r\nContent-Type: "
                    + (video != null ? "video/mp4" : "application/json") + "\r\nContent-Length: " + body.Length + "\r\nConnection: close\r\n\r\n");
                stream.Write(head, 0, head.Length);
                stream.Write(body, 0, body.Length);
            }
        }

        public void Dispose()
        {
            listener.Stop();
        }
    }
}
