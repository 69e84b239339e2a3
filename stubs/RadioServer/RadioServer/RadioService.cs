// Replaces the radio service that the radio app (015, 018, 096) calls: launch data, menus, Icecast streams, billing
// and PIN replies, personal radio and reports. Answers HTTP on 127.0.0.1 from its own data, an XML document:
//   <radio>
//     <song disc="1001" cut="1" artist="..." album="..." title="..." seconds="20" writer="..." copyright="...">lyrics</song>
//     <artist name="..." similar="name;name"/>
//     <menu id="genre|newstalk|local"> <folder id="..." title="..."> ... </folder>
//       <station id="..." title="..." songs="1001_1 1002_3" [playlist="pls|m3u"] [seconds="300"] [metaint="1024"]/> </menu>
//   </radio>
// Replies are computed from the requests and from what each listener (by X_MIROVIA_ID) did before: personal stations,
// loves and bans, number, PIN and subscription. Streams are silent MP3 frames (the app plays every station as MP3),
// sent at playing speed, with ICY metadata naming each song in turn. Billing answers unpaid: only SetPaid, called in
// process, makes a number paid.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Security.Cryptography;
using System.Text;
using System.Threading;
using System.Xml.Linq;

namespace RadioServer
{
    public sealed class RadioService : IDisposable
    {
        private sealed class Listener
        {
            public string Mdn;
            public bool Subscribed;
            public DateTime SubscribedOn;
            public readonly List<string[]> Stations = new List<string[]>(); // id, artist, name
            public readonly HashSet<string> Loved = new HashSet<string>(), Hated = new HashSet<string>();
        }

        private readonly XElement data;
        private readonly HttpListener http = new HttpListener();
        private readonly Dictionary<string, Listener> listeners = new Dictionary<string, Listener>();
        private readonly Dictionary<string, string> pins = new Dictionary<string, string>();
        private readonly HashSet<string> paid = new HashSet<string>();
        private readonly List<Dictionary<string, string>> reports = new List<Dictionary<string, string>>();
        private int nextId;

        /// <summary>Each line the service prints: the SMS it would send, the reports it receives.</summary>
        public event Action<string> Log;

        public RadioService(string xml, int port = 0)
        {
            data = XElement.Parse(xml);
            if (port == 0)
            {
                TcpListener probe = new TcpListener(IPAddress.Loopback, 0);
                probe.Start();
                port = ((IPEndPoint)probe.LocalEndpoint).Port;
                probe.Stop();
            }
            Address = new Uri("http://127.0.0.1:" + port + "/");
            http.Prefixes.Add(Address.ToString());
            http.Start();
            new Thread(Serve) { IsBackground = true, Name = "RadioService" }.Start();
        }

        public Uri Address { get; private set; }

        /// <summary>The numbers' PINs sent by SMS and not used yet.</summary>
        public IDictionary<string, string> Pins
        {
            get { lock (this) return new Dictionary<string, string>(pins); }
        }

        /// <summary>The report batches received, each its headers by name.</summary>
        public IList<Dictionary<string, string>> Reports
        {
            get { lock (this) return reports.ToList(); }
        }

        /// <summary>When the last report batch came (UTC).</summary>
        public DateTime LastReport { get; private set; }

        /// <summary>The billing says the number's subscription is paid.</summary>
        public void SetPaid(string mdn)
        {
            lock (this) paid.Add(mdn);
        }

        public void Dispose()
        {
            http.Close();
        }

        private void Serve()
        {
            while (http.IsListening)
            {
                HttpListenerContext ctx;
                try { ctx = http.GetContext(); }
                catch (Exception) { return; }
                // A thread of its own: a stream is sent at playing speed for minutes.
                new Thread(() =>
                {
                    try { Answer(ctx); }
                    catch (Exception) { }
                    finally { try { ctx.Response.Close(); } catch (Exception) { } }
                }) { IsBackground = true }.Start();
            }
        }

        private void Answer(HttpListenerContext ctx)
        {
            HttpListenerRequest req = ctx.Request;
            string path = req.Url.AbsolutePath;
            string host = "http://" + req.Url.Authority;
            Func<string, string> q = name => req.QueryString[name] ?? string.Empty;
            string mid = req.Headers["X_MIROVIA_ID"] ?? req.QueryString["mid"];
            lock (this)
            {
                switch (path)
                {
                    case "/radio/launch": Launch(ctx, mid); return;
                    case "/radio/billingtype": Code(ctx, User(mid).Mdn != null ? 201 : 202, "billing type"); return;
                    case "/radio/mdn": Mdn(ctx, req.Headers["MDN_NUMBER"] ?? string.Empty); return;
                    case "/radio/subscribe": Subscribe(ctx, User(mid), req.Headers["X_MIROVIA_SUBSCRIBER_MDN_ID"], req.Headers["X_MIROVIA_BILLING_MDN"]); return;
                    case "/radio/hlog": Report(ctx); return;
                    case "/content/menu": Menu(ctx, host, mid, q("id")); return;
                    case "/content/RMENU": Menu(ctx, host, mid, "personal"); return;
                    case "/personal/PPCREATE": Create(ctx, User(mid), q("artist_seed"), q("playlist_name")); return;
                    case "/personal/PPREMOVE": User(mid).Stations.RemoveAll(s => s[0] == q("pid")); Xml(ctx, new XElement("result", "removed")); return;
                    case "/personal/PPPREF": Prefer(ctx, User(mid), q("dc"), q("type")); return;
                    case "/personal/PPSIMILAR": Similar(ctx, q("output"), q("artist"), q("title")); return;
                    case "/personal/MATCH": Match(ctx, q("artist"), q("album"), q("title")); return;
                    case "/personal/LYRICS": Lyrics(ctx, q("disc") + "_" + q("cut")); return;
                    case "/personal/station": Playlist(ctx, host, User(mid), q("playlist")); return;
                }
            }
            XElement song = path.StartsWith("/song/") ? Song(path.Substring("/song/".Length)) : null;
            if (path.StartsWith("/stream/"))
                Station(ctx, host, path.Substring("/stream/".Length));
            else if (song != null)
                Stream(ctx, new[] { song }, Seconds(song, 20), 0);
            else
                ctx.Response.StatusCode = 404;
        }

        private Listener User(string mid)
        {
            Listener listener;
            if (mid == null || !listeners.TryGetValue(mid, out listener))
                listeners[mid ?? string.Empty] = listener = new Listener();
            return listener;
        }

        // ---- launch, billing, reports ----

        /// <summary>The launch data: a new phone gets its listener id; a subscriber is told so, anyone else gets the trial.</summary>
        private void Launch(HttpListenerContext ctx, string mid)
        {
            if (string.IsNullOrEmpty(mid))
                mid = "m" + (++nextId) + "-" + (ctx.Request.Headers["X_MIROVIA_HARDWARE_ID"] ?? string.Empty);
            Listener listener = User(mid);
            byte[] body = Encoding.UTF8.GetBytes(new XElement("launch", new XElement(listener.Subscribed ? "SUBSCRIBED" : "TRIALALERT")).ToString(SaveOptions.DisableFormatting));
            ctx.Response.Headers["X_MIROVIA_ID"] = mid;
            ctx.Response.Headers["X_MIROVIA_IMAGE_OFFSET"] = body.Length.ToString();
            ctx.Response.Headers["X_MIROVIA_IMAGE_LENGTH"] = "0";
            Bytes(ctx, "text/xml", body);
        }

        /// <summary>A valid 10 digit number is sent a PIN by SMS (printed here); any other is not known.</summary>
        private void Mdn(HttpListenerContext ctx, string mdn)
        {
            bool valid = mdn.Length == 10 && mdn.All(char.IsDigit) && mdn[0] != '0' && mdn[0] != '1';
            if (valid)
            {
                pins[mdn] = RandomNumberGenerator.GetInt32(10000).ToString("0000");
                Print("SMS to " + mdn + ": your radio PIN is " + pins[mdn]);
            }
            Xml(ctx, new XElement("ACK", new XElement("CODE", valid ? 0 : 1), new XElement("MESSAGE", valid ? "A PIN was sent to " + mdn + "." : "The number " + mdn + " is not known.")));
        }

        /// <summary>
        /// With a PIN (the number's first subscription): 603 when it is wrong, 604 when none was sent to the number.
        /// Then, or without a PIN for a listener whose number is known, the number is billed: 200 when its billing is
        /// paid, else 601.
        /// </summary>
        private void Subscribe(HttpListenerContext ctx, Listener listener, string pin, string mdn)
        {
            mdn = mdn ?? listener.Mdn;
            string sent = null;
            int code = mdn == null || (pin != null && !pins.TryGetValue(mdn, out sent)) ? 604 : pin != null && sent != pin ? 603 : paid.Contains(mdn) ? 200 : 601;
            if (code == 200 || code == 601)
            {
                pins.Remove(mdn);
                listener.Mdn = mdn;
            }
            if (code == 200)
            {
                listener.Subscribed = true;
                listener.SubscribedOn = DateTime.Today;
            }
            Code(ctx, code, "subscription");
        }

        private void Report(HttpListenerContext ctx)
        {
            Dictionary<string, string> batch = ctx.Request.Headers.AllKeys.Where(k => k.StartsWith("X_MIROVIA_HLOG_")).ToDictionary(k => k, k => ctx.Request.Headers[k]);
            reports.Add(batch);
            LastReport = DateTime.UtcNow;
            foreach (KeyValuePair<string, string> list in batch)
                Print("report " + list.Key + ": " + list.Value);
            Bytes(ctx, "text/plain", Encoding.UTF8.GetBytes("OK"));
        }

        // ---- menus ----

        private void Menu(HttpListenerContext ctx, string host, string mid, string id)
        {
            Listener listener = User(mid);
            XElement menu = new XElement("menu");
            if (id == "subscription")
            {
                menu.Add(new XElement("content", new XElement("id", id), new XElement("title", "VALDARIX Radio"), new XElement("subscribed", listener.Subscribed),
                    new XElement("cost", "4.99 a month"), new XElement("info", listener.Mdn ?? string.Empty),
                    new XElement("purdate", listener.Subscribed ? listener.SubscribedOn.ToString("yyyy-MM-dd") : string.Empty), new XElement("rendate", string.Empty)));
            }
            else if (id == "personal")
            {
                foreach (string[] station in listener.Stations)
                    menu.Add(new XElement("content", new XElement("id", station[0]), new XElement("title", station[2]),
                        new XElement("uri", host + "/personal/station?mid=" + Uri.EscapeDataString(mid ?? string.Empty) + "&playlist=" + station[0]),
                        new XElement("formattype", "http/personal"), new XElement("genre", station[1])));
            }
            else
            {
                XElement node = data.Descendants().FirstOrDefault(e => (e.Name == "menu" || e.Name == "folder") && (string)e.Attribute("id") == id);
                if (node == null)
                {
                    ctx.Response.StatusCode = 404;
                    return;
                }
                foreach (XElement child in node.Elements())
                {
                    string childId = (string)child.Attribute("id");
                    if (child.Name == "folder")
                        menu.Add(new XElement("folder", new XElement("id", childId), new XElement("title", (string)child.Attribute("title")),
                            new XElement("uri", host + "/content/menu?id=" + childId + "&mid=" + Uri.EscapeDataString(mid ?? string.Empty))));
                    else if (child.Name == "station")
                        menu.Add(new XElement("content", new XElement("id", childId), new XElement("title", (string)child.Attribute("title")),
                            new XElement("uri", host + "/stream/" + childId + (child.Attribute("playlist") != null ? "." + (string)child.Attribute("playlist") : string.Empty)),
                            new XElement("formattype", "http/live"), new XElement("genre", id)));
                }
            }
            Xml(ctx, menu);
        }

        // ---- personal radio ----

        private void Create(HttpListenerContext ctx, Listener listener, string artist, string name)
        {
            string id = (++nextId).ToString();
            listener.Stations.Add(new[] { id, artist, name });
            Xml(ctx, new XElement("playlist", new XElement("result", new XElement("id", id))));
        }

        private void Prefer(HttpListenerContext ctx, Listener listener, string disccut, string type)
        {
            listener.Loved.Remove(disccut);
            listener.Hated.Remove(disccut);
            if (type == "love") listener.Loved.Add(disccut);
            if (type == "hate") listener.Hated.Add(disccut);
            Xml(ctx, new XElement("result", type));
        }

        /// <summary>A personal station plays its artist's songs and its similar artists', loved first, never a banned one.</summary>
        private void Playlist(HttpListenerContext ctx, string host, Listener listener, string id)
        {
            string[] station = listener.Stations.FirstOrDefault(s => s[0] == id);
            if (station == null)
            {
                ctx.Response.StatusCode = 404;
                return;
            }
            List<string> artists = new List<string> { station[1] };
            artists.AddRange(SimilarArtists(station[1]));
            XElement playlist = new XElement("playlist", new XElement("sequence", 1));
            foreach (XElement song in data.Elements("song")
                .Where(s => artists.Contains((string)s.Attribute("artist"), StringComparer.OrdinalIgnoreCase) && !listener.Hated.Contains(Key(s)))
                .OrderBy(s => listener.Loved.Contains(Key(s)) ? 0 : 1))
            {
                playlist.Add(new XElement("item", new XElement("disc", (string)song.Attribute("disc")), new XElement("cut", (string)song.Attribute("cut")),
                    new XElement("title", (string)song.Attribute("title")), new XElement("artist", (string)song.Attribute("artist")),
                    new XElement("album", (string)song.Attribute("album")), new XElement("length", Seconds(song, 20)),
                    new XElement("contenturi", host + "/song/" + Key(song)), new XElement("contenttype", "audio/mpeg")));
            }
            Xml(ctx, playlist);
        }

        private void Similar(HttpListenerContext ctx, string output, string artist, string title)
        {
            XElement table = new XElement("table");
            if (output == "song")
            {
                XElement seed = data.Elements("song").FirstOrDefault(s => string.Equals((string)s.Attribute("title"), title, StringComparison.OrdinalIgnoreCase));
                foreach (XElement song in seed == null ? new XElement[0] : data.Elements("song").Where(s => SimilarArtists((string)seed.Attribute("artist")).Contains((string)s.Attribute("artist"))))
                    table.Add(new XElement("item", new XElement("artist", (string)song.Attribute("artist")), new XElement("title", (string)song.Attribute("title"))));
            }
            else
            {
                foreach (string name in SimilarArtists(artist))
                    table.Add(new XElement("item", new XElement("artist", name)));
            }
            Xml(ctx, table);
        }

        private IEnumerable<string> SimilarArtists(string artist)
        {
            XElement entry = data.Elements("artist").FirstOrDefault(a => string.Equals((string)a.Attribute("name"), artist, StringComparison.OrdinalIgnoreCase));
            return entry == null ? new string[0] : ((string)entry.Attribute("similar") ?? string.Empty).Split(new[] { ';' }, StringSplitOptions.RemoveEmptyEntries);
        }

        /// <summary>The songs whose given fields contain the asked text; with no title asked, one song an artist.</summary>
        private void Match(HttpListenerContext ctx, string artist, string album, string title)
        {
            Func<XElement, string, string, bool> has = (s, field, text) => ((string)s.Attribute(field) ?? string.Empty).IndexOf(text, StringComparison.OrdinalIgnoreCase) >= 0;
            IEnumerable<XElement> songs = data.Elements("song").Where(s => has(s, "artist", artist) && has(s, "album", album) && has(s, "title", title));
            if (title.Length == 0)
                songs = songs.GroupBy(s => (string)s.Attribute("artist")).Select(g => g.First());
            Xml(ctx, new XElement("table", songs.Select(s => new XElement("item", new XElement("disc", (string)s.Attribute("disc")), new XElement("cut", (string)s.Attribute("cut")),
                new XElement("artist", (string)s.Attribute("artist")), new XElement("album", (string)s.Attribute("album")), new XElement("title", (string)s.Attribute("title"))))));
        }

        private void Lyrics(HttpListenerContext ctx, string key)
        {
            XElement song = Song(key);
            XElement table = new XElement("table");
            if (song != null && song.Value.Trim().Length > 0)
                table.Add(new XElement("item", new XElement("lyrics", song.Value.Trim()), new XElement("writer", (string)song.Attribute("writer")), new XElement("copyright", (string)song.Attribute("copyright"))));
            Xml(ctx, table);
        }

        // ---- streams ----

        /// <summary>A station's stream, or the .pls / .m3u playlist file that names it.</summary>
        private void Station(HttpListenerContext ctx, string host, string name)
        {
            string ext = Path.GetExtension(name);
            XElement station = data.Descendants("station").FirstOrDefault(s => (string)s.Attribute("id") == Path.GetFileNameWithoutExtension(name));
            if (station == null)
            {
                ctx.Response.StatusCode = 404;
            }
            else if (ext == ".pls")
            {
                Bytes(ctx, "audio/x-scpls", Encoding.ASCII.GetBytes("[playlist]\r\nNumberOfEntries=1\r\nFile1=" + host + "/stream/" + station.Attribute("id").Value + "\r\nTitle1=" + station.Attribute("title").Value + "\r\n"));
            }
            else if (ext == ".m3u")
            {
                Bytes(ctx, "audio/x-mpegurl", Encoding.ASCII.GetBytes("#EXTM3U\n" + host + "/stream/" + station.Attribute("id").Value + "\n"));
            }
            else
            {
                XElement[] songs = ((string)station.Attribute("songs") ?? string.Empty).Split(' ').Select(Song).Where(s => s != null).ToArray();
                bool icy = ctx.Request.Headers["Icy-MetaData"] == "1";
                Stream(ctx, songs, Seconds(station, 300), icy ? (int?)station.Attribute("metaint") ?? 1024 : 0);
            }
        }

        /// <summary>
        /// Silent frames at playing speed for the given seconds: MPEG-1 layer III (128 kbit/s, 44.1 kHz, 417 bytes a
        /// frame). With a metaint, each metaint bytes of audio are followed by an ICY metadata block naming the song
        /// playing then (empty while it has not changed); each such interval is written whole, as a server's burst.
        /// </summary>
        private void Stream(HttpListenerContext ctx, XElement[] songs, int seconds, int metaint)
        {
            int frameLength = 417;
            double bytesPerSecond = frameLength * 44100.0 / 1152;
            byte[] frame = new byte[frameLength];
            byte[] header = new byte[] { 0xFF, 0xFB, 0x90, 0xC0 };
            header.CopyTo(frame, 0);
            HttpListenerResponse response = ctx.Response;
            response.ContentType = "audio/mpeg";
            response.SendChunked = true;
            if (metaint > 0)
                response.Headers["icy-metaint"] = metaint.ToString();
            int interval = metaint > 0 ? metaint : 4096;
            long total = (long)(seconds * bytesPerSecond), sent = 0;
            string told = null;
            DateTime start = DateTime.UtcNow;
            while (sent < total)
            {
                MemoryStream piece = new MemoryStream();
                for (int i = 0; i < interval && sent < total; i++, sent++)
                    piece.WriteByte(frame[sent % frameLength]);
                if (metaint > 0)
                {
                    XElement song = SongAt(songs, sent / bytesPerSecond);
                    string title = song == null ? null : "StreamTitle='" + song.Attribute("artist").Value + " - " + song.Attribute("title").Value + "';";
                    byte[] meta = Encoding.UTF8.GetBytes(title == told ? string.Empty : title);
                    told = title;
                    int blocks = (meta.Length + 15) / 16;
                    piece.WriteByte((byte)blocks);
                    piece.Write(meta, 0, meta.Length);
                    piece.Write(new byte[blocks * 16 - meta.Length], 0, blocks * 16 - meta.Length);
                }
                // A second of audio goes out at once, the rest at playing speed.
                TimeSpan wait = start.AddSeconds(sent / bytesPerSecond - 1) - DateTime.UtcNow;
                if (wait > TimeSpan.Zero)
                    Thread.Sleep(wait);
                response.OutputStream.Write(piece.GetBuffer(), 0, (int)piece.Length);
                response.OutputStream.Flush();
            }
        }

        private static XElement SongAt(XElement[] songs, double second)
        {
            if (songs.Length == 0)
                return null;
            double cycle = songs.Sum(s => Seconds(s, 20));
            double at = second % cycle;
            foreach (XElement song in songs)
            {
                if (at < Seconds(song, 20))
                    return song;
                at -= Seconds(song, 20);
            }
            return songs[songs.Length - 1];
        }

        // ---- helpers ----

        private XElement Song(string key)
        {
            return data.Elements("song").FirstOrDefault(s => Key(s) == key);
        }

        private static string Key(XElement song)
        {
            return (string)song.Attribute("disc") + "_" + (string)song.Attribute("cut");
        }

        private static int Seconds(XElement e, int otherwise)
        {
            return (int?)e.Attribute("seconds") ?? otherwise;
        }

        /// <summary>A two-byte status (high byte first) and a few words, as the billing replies.</summary>
        private static void Code(HttpListenerContext ctx, int code, string what)
        {
            byte[] text = Encoding.UTF8.GetBytes(" " + what + " " + code);
            byte[] body = new byte[2 + text.Length];
            body[0] = (byte)(code >> 8);
            body[1] = (byte)code;
            text.CopyTo(body, 2);
            Bytes(ctx, "application/octet-stream", body);
        }

        private static void Xml(HttpListenerContext ctx, XElement xml)
        {
            Bytes(ctx, "text/xml", Encoding.UTF8.GetBytes(xml.ToString(SaveOptions.DisableFormatting)));
        }

        private static void Bytes(HttpListenerContext ctx, string type, byte[] body)
        {
            ctx.Response.ContentType = type;
            ctx.Response.ContentLength64 = body.Length;
            ctx.Response.OutputStream.Write(body, 0, body.Length);
        }

        private void Print(string line)
        {
            Action<string> log = Log;
            if (log != null) log(line);
        }
    }
}
