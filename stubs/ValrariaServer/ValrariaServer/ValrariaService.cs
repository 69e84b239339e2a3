// Replaces the video service that the video app (119) and its tiles (122, 125, the agent 120) call: answers
// HTTP on 127.0.0.1 from its own data, a JSON object:
//   { "consumers":  [ { "key", "secret" } ],                       (the applications allowed to sign requests)
//     "users":      [ { "id", "username", "email", "password", "display_name", "realname", "is_plus", "created_on" } ],
//     "categories": [ { "word", "name" } ],
//     "channels":   [ { "id", "alias", "name", "description", "created_on", "creator", "category", "badge_url",
//                       "videos": [ video ids ], "subscribers": [ user ids ] } ],
//     "groups":     [ { "id", "name", "description", "created_on", "creator", "members": [], "videos": [] } ],
//     "albums":     [ { "id", "title", "description", "created_on", "owner", "videos": [] } ],
//     "videos":     [ { "id", "title", "description", "owner", "upload_date", "plays", "duration", "category",
//                       "privacy", "tags": [] } ],
//     "comments":   [ { "id", "video", "author", "text", "datecreate", "reply_to" } ],
//     "likes":      [ { "user", "video", "liked_on" } ],
//     "watchlater": [ { "user", "video" } ],
//     "featured":   [ channel ids ],
//     "upload_space": bytes each user may upload }
// Every call but featured.json, images, streams and the upload endpoint is signed with OAuth 1.0 (HMAC-SHA1):
// the consumer key must be known, the timestamp within 15 minutes, the nonce unused, the token (if any) one
// that /oauth/access_token handed out (xAuth: x_auth_username is a user's email or username, x_auth_password
// its password), and oauth_signature the HMAC-SHA1 of "METHOD&url&sorted parameters" under "consumer
// secret&token secret"; else the answer is 401. REST v2 calls are GET /api/rest/v2/?method=valraria.x.y&...
// answered as the app reads them: {"generated_in","stat":"ok", ...} or {"stat":"fail","err":{code,msg,expl}}.
// Without full_response=1 a video's owner is its owner's id; with it, the owner's record. The signed-in
// user's likes, watch later list, comments, uploads (ticket, multipart POST to the ticket's endpoint,
// complete) and edits are kept for the run. Thumbnails and portraits are PNGs of the size their name gives;
// a video's stream is /play/ID, redirected to /files/ID.mp4 (an uploaded file's bytes).
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Security.Cryptography;
using System.Text;
using System.Threading.Tasks;
using Newtonsoft.Json.Linq;

namespace ValrariaServer
{
    public sealed class ValrariaService : IDisposable
    {
        private readonly JObject data;
        private readonly HttpListener listener = new HttpListener();
        private readonly List<string> requests = new List<string>();
        private readonly Dictionary<string, JObject> tokens = new Dictionary<string, JObject>();
        private readonly HashSet<string> nonces = new HashSet<string>();
        private readonly Dictionary<string, JObject> tickets = new Dictionary<string, JObject>();
        private readonly Dictionary<string, byte[]> files = new Dictionary<string, byte[]>();
        private int nextId = 90000;

        public ValrariaService(string json, int port = 0)
        {
            data = JObject.Parse(json);
            foreach (string list in new[] { "consumers", "users", "categories", "channels", "groups", "albums", "videos", "comments", "likes", "watchlater", "featured" })
                if (data[list] == null) data[list] = new JArray();
            if (port == 0)
            {
                var probe = new TcpListener(IPAddress.Loopback, 0);
                probe.Start();
                port = ((IPEndPoint)probe.LocalEndpoint).Port;
                probe.Stop();
            }
            Address = new Uri("http://127.0.0.1:" + port + "/");
            listener.Prefixes.Add(Address.ToString());
            listener.Start();
            Task.Run(Serve);
        }

        /// <summary>The server's own address, e.g. http://127.0.0.1:5420/, which VALRARIA_SERVER names.</summary>
        public Uri Address { get; private set; }

        /// <summary>The calls made so far (REST methods by name, else the path), in order.</summary>
        public IList<string> Requests
        {
            get { lock (requests) return requests.ToArray(); }
        }

        public void Dispose()
        {
            listener.Close();
        }

        private async Task Serve()
        {
            while (listener.IsListening)
            {
                HttpListenerContext context;
                try { context = await listener.GetContextAsync(); }
                catch (Exception) { return; }
                _ = Task.Run(() => Handle(context));
            }
        }

        private void Handle(HttpListenerContext context)
        {
            try
            {
                var request = context.Request;
                byte[] body;
                using (var buffer = new MemoryStream())
                {
                    request.InputStream.CopyTo(buffer);
                    body = buffer.ToArray();
                }
                Reply reply;
                lock (data)
                {
                    reply = Answer(request.HttpMethod, request.Url.AbsolutePath, Parse(request.Url.Query), "http://" + request.Headers["Host"], request.ContentType, body);
                }
                var response = context.Response;
                response.StatusCode = reply.Status;
                response.ContentType = reply.ContentType;
                if (reply.Location != null) response.RedirectLocation = reply.Location;
                response.ContentLength64 = reply.Body.Length;
                response.OutputStream.Write(reply.Body, 0, reply.Body.Length);
                response.Close();
            }
            catch (Exception)
            {
                try { context.Response.Abort(); } catch (Exception) { }
            }
        }

        private sealed class Reply
        {
            public int Status = 200;
            public string ContentType = "application/json";
            public byte[] Body = new byte[0];
            public string Location;
        }

        /// <summary>The answer to one request: the method, the path, its query (decoded), the address the caller
        /// reached (http://host:port), and the body.</summary>
        private Reply Answer(string method, string path, IDictionary<string, string> q, string host, string contentType, byte[] body)
        {
            lock (requests) requests.Add(path.StartsWith("/api/rest/v2") && q.ContainsKey("method") ? q["method"] : path);
            if (path == "/api/v2/featured.json")
                return Json(200, new JObject { ["item"] = new JArray(Arr("featured").Select(id => Channel((string)id)).Where(c => c != null)
                    .Select(c => new JObject { ["id"] = c["id"], ["title"] = c["name"], ["description"] = c["description"] })) });
            if (path.StartsWith("/thumbnails/") || path.StartsWith("/portraits/"))
                return Image(path);
            if (path.StartsWith("/play/"))
                return new Reply { Status = 302, Location = host + "/files/" + path.Substring("/play/".Length) + ".mp4" };
            if (path.StartsWith("/files/"))
            {
                byte[] file;
                return files.TryGetValue(Path.GetFileNameWithoutExtension(path), out file) ? new Reply { ContentType = "video/mp4", Body = file } : new Reply { Status = 404 };
            }
            if (path == "/upload" && method == "POST")
                return Upload(contentType, body);

            JObject user;
            string refused = Check(method, host + path, q, out user);
            if (refused != null)
                return Json(401, Fail(401, refused));
            if (path == "/oauth/access_token")
                return AccessToken(q);
            if (path == "/stats/mobile")
                return Json(200, Ok(new JObject()));
            if (path.TrimEnd('/') == "/api/rest/v2")
            {
                JObject result = Rest(Get(q, "method"), q, user, host);
                return Json(200, result ?? Fail(1, "Method not found"));
            }
            return new Reply { Status = 404 };
        }

        // ---- OAuth ----

        /// <summary>Why the signed request is refused, or null; the signed-in user, if the token is one.</summary>
        private string Check(string method, string url, IDictionary<string, string> q, out JObject user)
        {
            user = null;
            JToken consumer = Arr("consumers").FirstOrDefault(c => (string)c["key"] == Get(q, "oauth_consumer_key"));
            if (consumer == null) return "Invalid consumer key";
            if (Get(q, "oauth_signature_method") != "HMAC-SHA1") return "Unsupported signature method";
            long timestamp;
            if (!long.TryParse(Get(q, "oauth_timestamp"), NumberStyles.Integer, CultureInfo.InvariantCulture, out timestamp)
                || Math.Abs(DateTimeOffset.UtcNow.ToUnixTimeSeconds() - timestamp) > 15 * 60)
                return "The oauth_timestamp passed is not within the allowed window";
            string token = Get(q, "oauth_token") ?? string.Empty;
            JObject session = null;
            if (token.Length > 0 && !tokens.TryGetValue(token, out session)) return "Invalid token";
            string expected = Signature(method, url, q, (string)consumer["secret"], session != null ? (string)session["secret"] : string.Empty);
            if (expected != Get(q, "oauth_signature")) return "Invalid signature";
            if (!nonces.Add(Get(q, "oauth_nonce") + "|" + timestamp)) return "The oauth_nonce was used already";
            user = session != null ? User((string)session["user"]) : null;
            return null;
        }

        /// <summary>The OAuth 1.0 HMAC-SHA1 signature of a request.</summary>
        public static string Signature(string method, string url, IEnumerable<KeyValuePair<string, string>> parameters, string consumerSecret, string tokenSecret)
        {
            string normalized = string.Join("&", parameters.Where(p => p.Key != "oauth_signature")
                .Select(p => new KeyValuePair<string, string>(Escape(p.Key), Escape(p.Value ?? string.Empty)))
                .OrderBy(p => p.Key, StringComparer.Ordinal).ThenBy(p => p.Value, StringComparer.Ordinal)
                .Select(p => p.Key + "=" + p.Value));
            string signatureBase = method.ToUpperInvariant() + "&" + Escape(url) + "&" + Escape(normalized);
            using (var hmac = new HMACSHA1(Encoding.UTF8.GetBytes(Escape(consumerSecret) + "&" + Escape(tokenSecret))))
                return Convert.ToBase64String(hmac.ComputeHash(Encoding.UTF8.GetBytes(signatureBase)));
        }

        private static string Escape(string value)
        {
            return Uri.EscapeDataString(value).Replace("!", "%21").Replace("*", "%2A").Replace("'", "%27").Replace("(", "%28").Replace(")", "%29");
        }

        /// <summary>xAuth: the user's name (or email) and password for a token and its secret.</summary>
        private Reply AccessToken(IDictionary<string, string> q)
        {
            string name = Get(q, "x_auth_username");
            JToken user = Arr("users").FirstOrDefault(u => ((string)u["email"] == name || (string)u["username"] == name) && (string)u["password"] == Get(q, "x_auth_password"));
            if (Get(q, "x_auth_mode") != "client_auth" || user == null)
                return Json(401, Fail(401, "Invalid username or password"));
            string token = NewSecret(), secret = NewSecret();
            tokens[token] = new JObject { ["user"] = user["id"], ["secret"] = secret };
            string text = "oauth_token=" + token + "&oauth_token_secret=" + secret + "&username=" + Uri.EscapeDataString((string)user["username"]);
            return new Reply { ContentType = "application/x-www-form-urlencoded", Body = Encoding.UTF8.GetBytes(text) };
        }

        private static string NewSecret()
        {
            return Convert.ToHexString(RandomNumberGenerator.GetBytes(16)).ToLowerInvariant();
        }

        // ---- REST v2 ----

        private JObject Rest(string method, IDictionary<string, string> q, JObject user, string host)
        {
            bool full = Get(q, "full_response") == "1";
            JObject viewer = user;
            switch (method)
            {
                case "valraria.test.echo":
                    return Ok(new JObject());
                case "valraria.people.getInfo":
                    {
                        JObject person = q.ContainsKey("user_id") ? User(Get(q, "user_id")) : user;
                        return person == null ? Fail(1, "User not found") : Ok(new JObject { ["person"] = Person(person, host, true) });
                    }
                case "valraria.categories.getAll":
                    return Ok(new JObject { ["categories"] = new JObject { ["category"] = new JArray(Arr("categories").Select(c => new JObject { ["name"] = c["name"], ["word"] = c["word"] })) } });
                case "valraria.categories.getRelatedVideos":
                    return Ok(new JObject { ["videos"] = Paged("video", Arr("videos").Where(v => (string)v["category"] == Get(q, "category")), q, v => Video(v, full, viewer, host)) });
                case "valraria.categories.getRelatedChannels":
                    return Ok(new JObject { ["channels"] = Paged("channel", Arr("channels").Where(c => (string)c["category"] == Get(q, "category")), q, c => ChannelJson(c, host)) });
                case "valraria.channels.getInfo":
                    {
                        JObject channel = Channel(Get(q, "channel_id"));
                        return channel == null ? Fail(1, "Channel not found") : Ok(new JObject { ["channel"] = ChannelJson(channel, host) });
                    }
                case "valraria.channels.getVideos":
                    {
                        JObject channel = Channel(Get(q, "channel_id"));
                        return channel == null ? Fail(1, "Channel not found") : Ok(new JObject { ["videos"] = Paged("video", Videos(channel["videos"]), q, v => Video(v, full, viewer, host)) });
                    }
                case "valraria.channels.getAll":
                    {
                        JObject owner = q.ContainsKey("user_id") ? User(Get(q, "user_id")) : user;
                        if (owner == null) return Fail(1, "User not found");
                        IEnumerable<JToken> channels = Arr("channels").Where(c => (string)c["creator"] == (string)owner["id"] || Ids(c["subscribers"]).Contains((string)owner["id"]));
                        return Ok(new JObject { ["channels"] = Paged("channel", channels, q, c => ChannelJson(c, host)) });
                    }
                case "valraria.groups.getAll":
                    {
                        JObject owner = q.ContainsKey("user_id") ? User(Get(q, "user_id")) : user;
                        if (owner == null) return Fail(1, "User not found");
                        IEnumerable<JToken> groups = Arr("groups").Where(g => (string)g["creator"] == (string)owner["id"] || Ids(g["members"]).Contains((string)owner["id"]));
                        return Ok(new JObject { ["groups"] = Paged("group", groups, q, g => GroupJson(g, host)) });
                    }
                case "valraria.groups.getVideos":
                    {
                        JObject group = Find("groups", Get(q, "group_id"));
                        return group == null ? Fail(1, "Group not found") : Ok(new JObject { ["videos"] = Paged("video", Videos(group["videos"]), q, v => Video(v, full, viewer, host)) });
                    }
                case "valraria.albums.getAll":
                    {
                        JObject owner = q.ContainsKey("user_id") ? User(Get(q, "user_id")) : user;
                        if (owner == null) return Fail(1, "User not found");
                        return Ok(new JObject { ["albums"] = Paged("album", Arr("albums").Where(a => (string)a["owner"] == (string)owner["id"]), q, a => AlbumJson(a, host)) });
                    }
                case "valraria.albums.getVideos":
                    {
                        JObject album = Find("albums", Get(q, "album_id"));
                        return album == null ? Fail(1, "Album not found") : Ok(new JObject { ["videos"] = Paged("video", Videos(album["videos"]), q, v => Video(v, full, viewer, host)) });
                    }
                case "valraria.videos.getInfo":
                    {
                        JObject video = Find("videos", Get(q, "video_id"));
                        return video == null ? Fail(1, "Video not found") : Ok(new JObject { ["video"] = new JArray(Video(video, true, viewer, host)) });
                    }
                case "valraria.videos.getThumbnailUrls":
                    {
                        JObject video = Find("videos", Get(q, "video_id"));
                        return video == null ? Fail(1, "Video not found") : Ok(new JObject { ["thumbnails"] = Thumbnails("thumbnail", (string)video["id"], host, new[] { 100, 200, 640 }, 0.75) });
                    }
                case "valraria.videos.getSourceFileUrls":
                    {
                        JObject video = Find("videos", Get(q, "video_id"));
                        if (video == null) return Fail(1, "Video not found");
                        JObject file = new JObject { ["mime_type"] = "video/mp4", ["profile"] = "sd", ["url"] = host + "/play/" + video["id"], ["height"] = "480", ["width"] = "640" };
                        return Ok(new JObject { ["video"] = new JArray(new JObject { ["id"] = video["id"], ["file"] = new JArray(file) }) });
                    }
                case "valraria.videos.comments.getList":
                    {
                        IEnumerable<JToken> comments = Arr("comments").Where(c => (string)c["video"] == Get(q, "video_id"));
                        JObject page = Paged("comment", comments, q, c => CommentJson(c, host));
                        return Ok(new JObject { ["comments"] = page });
                    }
                case "valraria.videos.search":
                    {
                        string text = (Get(q, "query") ?? string.Empty).ToLowerInvariant();
                        IEnumerable<JToken> found = Arr("videos").Where(v => ((string)v["title"] + " " + (string)v["description"] + " " + string.Join(" ", Ids(v["tags"]))).ToLowerInvariant().Contains(text));
                        return Ok(new JObject { ["videos"] = Paged("video", found, q, v => Video(v, full, viewer, host)) });
                    }
                case "valraria.videos.getUploaded":
                case "valraria.videos.getLikes":
                case "valraria.videos.getSubscriptions":
                    {
                        JObject owner = q.ContainsKey("user_id") ? User(Get(q, "user_id")) : user;
                        if (owner == null) return Fail(1, "User not found");
                        string id = (string)owner["id"];
                        IEnumerable<JToken> videos = method == "valraria.videos.getUploaded" ? Arr("videos").Where(v => (string)v["owner"] == id)
                            : method == "valraria.videos.getLikes" ? Videos(new JArray(Arr("likes").Where(l => (string)l["user"] == id).Select(l => l["video"])))
                            : Arr("channels").Where(c => Ids(c["subscribers"]).Contains(id)).SelectMany(c => Videos(c["videos"])).Distinct();
                        return Ok(new JObject { ["videos"] = Paged("video", Sorted(videos, Get(q, "sort")), q, v => Video(v, full, viewer, host)) });
                    }
                case "valraria.videos.getLikers":
                    {
                        IEnumerable<JToken> likes = Arr("likes").Where(l => (string)l["video"] == Get(q, "video_id"));
                        JObject page = Paged("user", likes, q, l => Person(User((string)l["user"]), host, false));
                        return Ok(new JObject { ["likers"] = page });
                    }
                case "valraria.videos.getCast":
                    {
                        JObject video = Find("videos", Get(q, "video_id"));
                        if (video == null) return Fail(1, "Video not found");
                        JObject member = Person(User((string)video["owner"]), host, false);
                        member["role"] = "Owner";
                        return Ok(new JObject { ["cast"] = new JObject { ["total"] = "1", ["member"] = new JArray(member) } });
                    }
            }
            return user == null ? (UserMethods.Contains(method) ? Fail(401, "Permission denied: sign in first") : null) : Act(method, q, user, host);
        }

        private static readonly string[] UserMethods =
        {
            "valraria.albums.getWatchLater", "valraria.albums.addToWatchLater", "valraria.albums.removeFromWatchLater",
            "valraria.videos.setLike", "valraria.videos.comments.addComment", "valraria.videos.comments.deleteComment",
            "valraria.videos.comments.editComment", "valraria.videos.setTitle", "valraria.videos.setDescription",
            "valraria.videos.addTags", "valraria.videos.setPrivacy", "valraria.videos.upload.getQuota",
            "valraria.videos.upload.getTicket", "valraria.videos.upload.verifyChunks", "valraria.videos.upload.complete",
            "valraria.videos.upload.checkTicket",
        };

        /// <summary>The calls made as the signed-in user; null for an unknown method.</summary>
        private JObject Act(string method, IDictionary<string, string> q, JObject user, string host)
        {
            string userId = (string)user["id"];
            JObject video = Find("videos", Get(q, "video_id"));
            JObject ticket;
            tickets.TryGetValue(Get(q, "ticket_id") ?? string.Empty, out ticket);
            switch (method)
            {
                case "valraria.albums.getWatchLater":
                    return Ok(new JObject { ["videos"] = Paged("video", Videos(new JArray(Arr("watchlater").Where(w => (string)w["user"] == userId).Select(w => w["video"]))), q, v => Video(v, Get(q, "full_response") == "1", user, host)) });
                case "valraria.albums.addToWatchLater":
                case "valraria.albums.removeFromWatchLater":
                    if (video == null) return Fail(1, "Video not found");
                    Remove("watchlater", userId, (string)video["id"]);
                    if (method == "valraria.albums.addToWatchLater") Arr("watchlater").Add(new JObject { ["user"] = userId, ["video"] = video["id"] });
                    return Ok(new JObject());
                case "valraria.videos.setLike":
                    if (video == null) return Fail(1, "Video not found");
                    Remove("likes", userId, (string)video["id"]);
                    if (Get(q, "like") == "true") Arr("likes").Add(new JObject { ["user"] = userId, ["video"] = video["id"], ["liked_on"] = Now() });
                    return Ok(new JObject());
                case "valraria.videos.comments.addComment":
                    {
                        if (video == null) return Fail(1, "Video not found");
                        if (string.IsNullOrEmpty(Get(q, "comment_text"))) return Fail(2, "Missing comment_text");
                        string id = (nextId++).ToString(CultureInfo.InvariantCulture);
                        Arr("comments").Add(new JObject { ["id"] = id, ["video"] = video["id"], ["author"] = userId, ["text"] = Get(q, "comment_text"), ["datecreate"] = Now(), ["reply_to"] = Get(q, "reply_to_comment_id") });
                        return Ok(new JObject { ["comment"] = new JArray { new JObject { ["id"] = id } } });
                    }
                case "valraria.videos.comments.deleteComment":
                case "valraria.videos.comments.editComment":
                    {
                        JObject comment = Find("comments", Get(q, "comment_id"));
                        if (comment == null) return Fail(1, "Comment not found");
                        if ((string)comment["author"] != userId) return Fail(401, "Permission denied");
                        if (method.EndsWith("deleteComment")) comment.Remove();
                        else comment["text"] = Get(q, "comment_text");
                        return Ok(new JObject());
                    }
                case "valraria.videos.setTitle":
                case "valraria.videos.setDescription":
                case "valraria.videos.addTags":
                case "valraria.videos.setPrivacy":
                    if (video == null) return Fail(1, "Video not found");
                    if ((string)video["owner"] != userId) return Fail(401, "Permission denied");
                    if (method.EndsWith("setTitle")) video["title"] = Get(q, "title");
                    else if (method.EndsWith("setDescription")) video["description"] = Get(q, "description");
                    else if (method.EndsWith("setPrivacy")) video["privacy"] = Get(q, "privacy");
                    else video["tags"] = new JArray(Ids(video["tags"]).Concat((Get(q, "tags") ?? string.Empty).Split(new[] { ',' }, StringSplitOptions.RemoveEmptyEntries).Select(t => t.Trim())).Distinct());
                    return Ok(new JObject());
                case "valraria.videos.upload.getQuota":
                    {
                        long max = (long?)data["upload_space"] ?? 500L * 1024 * 1024;
                        long used = tickets.Values.Where(t => (string)t["user"] == userId).Sum(t => (long)t["size"]);
                        var space = new JObject { ["free"] = (max - used).ToString(CultureInfo.InvariantCulture), ["max"] = max.ToString(CultureInfo.InvariantCulture), ["resets"] = "7", ["used"] = used.ToString(CultureInfo.InvariantCulture) };
                        return Ok(new JObject { ["user"] = new JObject { ["id"] = userId, ["is_plus"] = user["is_plus"] ?? "0", ["upload_space"] = space, ["hd_quota"] = "0", ["sd_quota"] = "1" } });
                    }
                case "valraria.videos.upload.getTicket":
                    {
                        string id = NewSecret();
                        tickets[id] = new JObject { ["user"] = userId, ["size"] = 0L, ["complete"] = false };
                        return Ok(new JObject { ["ticket"] = new JObject { ["id"] = id, ["host"] = new Uri(host).Authority, ["endpoint"] = host + "/upload", ["max_file_size"] = "1073741824", ["valid"] = "1" } });
                    }
                case "valraria.videos.upload.checkTicket":
                    if (ticket == null || (string)ticket["user"] != userId) return Fail(1, "Invalid ticket");
                    return Ok(new JObject { ["ticket"] = new JObject { ["id"] = Get(q, "ticket_id"), ["valid"] = (bool)ticket["complete"] ? "0" : "1" } });
                case "valraria.videos.upload.verifyChunks":
                    if (ticket == null || (string)ticket["user"] != userId) return Fail(1, "Invalid ticket");
                    return Ok(new JObject { ["ticket"] = new JObject { ["id"] = Get(q, "ticket_id"), ["chunks"] = new JObject { ["id"] = "0", ["size"] = ((long)ticket["size"]).ToString(CultureInfo.InvariantCulture) } } });
                case "valraria.videos.upload.complete":
                    {
                        if (ticket == null || (string)ticket["user"] != userId || (bool)ticket["complete"]) return Fail(1, "Invalid ticket");
                        if ((long)ticket["size"] == 0) return Fail(2, "No file was uploaded with this ticket");
                        string id = (nextId++).ToString(CultureInfo.InvariantCulture);
                        files[id] = files[Get(q, "ticket_id")];
                        files.Remove(Get(q, "ticket_id"));
                        ticket["complete"] = true;
                        Arr("videos").Add(new JObject { ["id"] = id, ["title"] = Get(q, "filename"), ["description"] = "", ["owner"] = userId, ["upload_date"] = Now(), ["plays"] = 0, ["duration"] = 0, ["privacy"] = "anybody", ["tags"] = new JArray() });
                        return Ok(new JObject { ["ticket"] = new JObject { ["id"] = Get(q, "ticket_id"), ["video_id"] = id } });
                    }
            }
            return null;
        }

        /// <summary>The upload endpoint: a multipart form with the ticket_id and the file (file_data).</summary>
        private Reply Upload(string contentType, byte[] body)
        {
            string boundary = contentType != null && contentType.Contains("boundary=") ? contentType.Substring(contentType.IndexOf("boundary=") + 9).Trim('"') : null;
            Dictionary<string, byte[]> parts = boundary == null ? new Dictionary<string, byte[]>() : Multipart(body, boundary);
            byte[] ticketId, file;
            JObject ticket;
            if (!parts.TryGetValue("ticket_id", out ticketId) || !tickets.TryGetValue(Encoding.UTF8.GetString(ticketId), out ticket) || (bool)ticket["complete"] || !parts.TryGetValue("file_data", out file))
                return Json(400, Fail(2, "Invalid upload"));
            files[Encoding.UTF8.GetString(ticketId)] = file;
            ticket["size"] = (long)file.Length;
            return Json(200, Ok(new JObject()));
        }

        private static Dictionary<string, byte[]> Multipart(byte[] body, string boundary)
        {
            var parts = new Dictionary<string, byte[]>();
            byte[] marker = Encoding.ASCII.GetBytes("--" + boundary);
            int start = IndexOf(body, marker, 0);
            while (start >= 0)
            {
                int headersStart = start + marker.Length + 2;
                int next = IndexOf(body, marker, headersStart);
                if (next < 0 || headersStart >= body.Length) break;
                int headersEnd = IndexOf(body, Encoding.ASCII.GetBytes("\r\n\r\n"), headersStart);
                if (headersEnd < 0 || headersEnd > next) break;
                string headers = Encoding.UTF8.GetString(body, headersStart, headersEnd - headersStart);
                int nameAt = headers.IndexOf("name=\"");
                if (nameAt >= 0)
                {
                    string name = headers.Substring(nameAt + 6, headers.IndexOf('"', nameAt + 6) - nameAt - 6);
                    int contentStart = headersEnd + 4, contentEnd = next - 2;
                    parts[name] = body.Skip(contentStart).Take(Math.Max(0, contentEnd - contentStart)).ToArray();
                }
                start = next;
            }
            return parts;
        }

        private static int IndexOf(byte[] data, byte[] pattern, int from)
        {
            for (int i = from; i <= data.Length - pattern.Length; i++)
            {
                int j = 0;
                while (j < pattern.Length && data[i + j] == pattern[j]) j++;
                if (j == pattern.Length) return i;
            }
            return -1;
        }

        // ---- records as the app reads them ----

        private JObject Video(JToken v, bool full, JObject viewer, string host)
        {
            string id = (string)v["id"];
            JObject owner = User((string)v["owner"]);
            var video = new JObject
            {
                ["id"] = id, ["title"] = v["title"], ["description"] = v["description"], ["upload_date"] = v["upload_date"],
                ["modified_date"] = v["upload_date"], ["privacy"] = (string)v["privacy"] ?? "anybody", ["embed_privacy"] = "anywhere",
                ["license"] = "", ["is_hd"] = "0", ["is_transcoding"] = "0", ["width"] = "640", ["height"] = "480",
                ["duration"] = Text(v["duration"]), ["number_of_plays"] = Text(v["plays"]),
                ["number_of_likes"] = Count(Arr("likes").Where(l => (string)l["video"] == id)),
                ["number_of_comments"] = Count(Arr("comments").Where(c => (string)c["video"] == id)),
                ["owner"] = full ? (JToken)Person(owner, host, false) : (string)v["owner"],
                ["user_name"] = owner != null ? owner["display_name"] : null,
                ["thumbnails"] = Thumbnails("thumbnail", id, host, new[] { 100, 200, 640 }, 0.75),
                ["urls"] = new JObject { ["url"] = new JArray(new JObject { ["type"] = "video", ["_content"] = host + "/" + id }) },
                ["tags"] = new JObject { ["tag"] = new JArray(Ids(v["tags"]).Select((t, i) => new JObject { ["id"] = id + "-" + i, ["author"] = v["owner"], ["normalized"] = t.ToLowerInvariant(), ["url"] = host + "/tag:" + t, ["_content"] = t })) },
            };
            if (viewer != null)
            {
                string viewerId = (string)viewer["id"];
                video["is_like"] = Arr("likes").Any(l => (string)l["video"] == id && (string)l["user"] == viewerId) ? "1" : "0";
                video["is_watchlater"] = Arr("watchlater").Any(w => (string)w["video"] == id && (string)w["user"] == viewerId) ? "1" : "0";
            }
            return video;
        }

        private JObject Person(JObject user, string host, bool counts)
        {
            if (user == null) return null;
            string id = (string)user["id"];
            var person = new JObject
            {
                ["id"] = id, ["username"] = user["username"], ["display_name"] = user["display_name"], ["realname"] = user["realname"],
                ["is_plus"] = (string)user["is_plus"] ?? "0", ["is_pro"] = "0", ["is_staff"] = "0", ["created_on"] = user["created_on"],
                ["profileurl"] = host + "/user" + id, ["videosurl"] = host + "/user" + id + "/videos",
                ["portraits"] = Thumbnails("portrait", "user" + id, host, new[] { 30, 75, 100, 300 }, 1, "/portraits/"),
            };
            if (counts)
            {
                person["number_of_uploads"] = person["number_of_videos"] = Count(Arr("videos").Where(v => (string)v["owner"] == id));
                person["number_of_likes"] = Count(Arr("likes").Where(l => (string)l["user"] == id));
                person["number_of_channels"] = Count(Arr("channels").Where(c => (string)c["creator"] == id || Ids(c["subscribers"]).Contains(id)));
                person["number_of_albums"] = Count(Arr("albums").Where(a => (string)a["owner"] == id));
                person["number_of_groups"] = Count(Arr("groups").Where(g => (string)g["creator"] == id || Ids(g["members"]).Contains(id)));
                person["number_of_contacts"] = "0";
            }
            return person;
        }

        private JObject ChannelJson(JToken c, string host)
        {
            return new JObject
            {
                ["id"] = c["id"], ["name"] = c["name"], ["description"] = c["description"], ["created_on"] = c["created_on"],
                ["badge_url"] = c["badge_url"], ["total_videos"] = Count(Ids(c["videos"])), ["total_subscribers"] = Count(Ids(c["subscribers"])),
                ["thumbnail_url"] = host + "/thumbnails/channel" + c["id"] + "_200x150.png", ["creator"] = Person(User((string)c["creator"]), host, false),
            };
        }

        private JObject GroupJson(JToken g, string host)
        {
            return new JObject
            {
                ["id"] = g["id"], ["name"] = g["name"], ["description"] = g["description"], ["created_on"] = g["created_on"],
                ["total_videos"] = Count(Ids(g["videos"])), ["total_members"] = Count(Ids(g["members"])), ["creator"] = Person(User((string)g["creator"]), host, false),
            };
        }

        private JObject AlbumJson(JToken a, string host)
        {
            JToken first = Videos(a["videos"]).FirstOrDefault();
            return new JObject
            {
                ["id"] = a["id"], ["title"] = a["title"], ["description"] = a["description"], ["created_on"] = a["created_on"],
                ["total_videos"] = Count(Ids(a["videos"])),
                ["thumbnail_video"] = first == null ? null : new JObject { ["id"] = first["id"], ["owner"] = first["owner"], ["title"] = first["title"], ["thumbnails"] = Thumbnails("thumbnail", (string)first["id"], host, new[] { 100, 200, 640 }, 0.75) },
            };
        }

        /// <summary>A comment; its reply_to_comment_id is the comment its thread starts with (its own id when it
        /// starts one).</summary>
        private JObject CommentJson(JToken c, string host)
        {
            JObject author = User((string)c["author"]);
            return new JObject
            {
                ["id"] = c["id"], ["datecreate"] = c["datecreate"], ["text"] = c["text"],
                ["reply_to_comment_id"] = string.IsNullOrEmpty((string)c["reply_to"]) ? c["id"] : c["reply_to"],
                ["author"] = new JObject { ["id"] = c["author"], ["display_name"] = author != null ? author["display_name"] : null, ["portraits"] = Thumbnails("portrait", "user" + c["author"], host, new[] { 30, 75, 100, 300 }, 1, "/portraits/") },
            };
        }

        private static JObject Thumbnails(string name, string id, string host, int[] widths, double ratio, string folder = "/thumbnails/")
        {
            return new JObject
            {
                [name] = new JArray(widths.Select(w => new JObject
                {
                    ["height"] = ((int)(w * ratio)).ToString(CultureInfo.InvariantCulture), ["width"] = w.ToString(CultureInfo.InvariantCulture),
                    ["_content"] = host + folder + id + "_" + w + "x" + (int)(w * ratio) + ".png",
                })),
            };
        }

        // ---- data ----

        private JArray Arr(string name)
        {
            return (JArray)data[name];
        }

        private JObject Find(string list, string id)
        {
            return (JObject)Arr(list).FirstOrDefault(x => (string)x["id"] == id && id != null);
        }

        /// <summary>A channel by its id or its alias (such as "staffpicks").</summary>
        private JObject Channel(string id)
        {
            return (JObject)Arr("channels").FirstOrDefault(c => id != null && ((string)c["id"] == id || (string)c["alias"] == id));
        }

        /// <summary>A user by id, username, or an access token of theirs (as user_id may be given).</summary>
        private JObject User(string id)
        {
            JObject session;
            if (id != null && tokens.TryGetValue(id, out session)) id = (string)session["user"];
            return (JObject)Arr("users").FirstOrDefault(u => id != null && ((string)u["id"] == id || (string)u["username"] == id));
        }

        private IEnumerable<JToken> Videos(JToken ids)
        {
            return Ids(ids).Select(id => (JToken)Find("videos", id)).Where(v => v != null);
        }

        private static IEnumerable<string> Ids(JToken list)
        {
            return list == null ? new string[0] : list.Select(t => (string)t);
        }

        private void Remove(string list, string user, string video)
        {
            foreach (JToken entry in Arr(list).Where(e => (string)e["user"] == user && (string)e["video"] == video).ToList()) entry.Remove();
        }

        private static IEnumerable<JToken> Sorted(IEnumerable<JToken> videos, string sort)
        {
            switch (sort)
            {
                case "oldest": return videos.OrderBy(v => (string)v["upload_date"]);
                case "most_played": return videos.OrderByDescending(v => (long?)v["plays"] ?? 0);
                default: return videos.OrderByDescending(v => (string)v["upload_date"]);
            }
        }

        /// <summary>One page of the items (page and per_page from the query): on_this_page, page, perpage, total
        /// and the items under the name.</summary>
        private static JObject Paged(string name, IEnumerable<JToken> items, IDictionary<string, string> q, Func<JToken, JObject> record)
        {
            List<JToken> all = items.ToList();
            int page = Math.Max(1, Number(q, "page", 1)), perPage = Math.Max(1, Number(q, "per_page", 50));
            List<JObject> shown = all.Skip((page - 1) * perPage).Take(perPage).Select(record).ToList();
            return new JObject
            {
                ["on_this_page"] = shown.Count.ToString(CultureInfo.InvariantCulture), ["page"] = page.ToString(CultureInfo.InvariantCulture),
                ["perpage"] = perPage.ToString(CultureInfo.InvariantCulture), ["total"] = all.Count.ToString(CultureInfo.InvariantCulture),
                [name] = new JArray(shown),
            };
        }

        private static int Number(IDictionary<string, string> q, string name, int fallback)
        {
            int value;
            return int.TryParse(Get(q, name), NumberStyles.Integer, CultureInfo.InvariantCulture, out value) ? value : fallback;
        }

        private static string Count<T>(IEnumerable<T> items)
        {
            return items.Count().ToString(CultureInfo.InvariantCulture);
        }

        private static string Text(JToken value)
        {
            return value == null ? "0" : value.ToString();
        }

        private static string Now()
        {
            return DateTime.UtcNow.ToString("yyyy-MM-dd HH:mm:ss", CultureInfo.InvariantCulture);
        }

        private static string Get(IDictionary<string, string> q, string name)
        {
            string value;
            return q.TryGetValue(name, out value) ? value : null;
        }

        private static JObject Ok(JObject content)
        {
            content.AddFirst(new JProperty("stat", "ok"));
            content.AddFirst(new JProperty("generated_in", "0.0010"));
            return content;
        }

        private static JObject Fail(int code, string message)
        {
            return new JObject
            {
                ["generated_in"] = "0.0010", ["stat"] = "fail",
                ["err"] = new JObject { ["code"] = code.ToString(CultureInfo.InvariantCulture), ["msg"] = message, ["expl"] = message },
            };
        }

        private static Reply Json(int status, JObject content)
        {
            return new Reply { Status = status, Body = Encoding.UTF8.GetBytes(content.ToString(Newtonsoft.Json.Formatting.None)) };
        }

        private static Dictionary<string, string> Parse(string query)
        {
            var result = new Dictionary<string, string>();
            foreach (string pair in (query ?? string.Empty).TrimStart('?').Split(new[] { '&' }, StringSplitOptions.RemoveEmptyEntries))
            {
                int eq = pair.IndexOf('=');
                result[Uri.UnescapeDataString(eq < 0 ? pair : pair.Substring(0, eq))] = eq < 0 ? string.Empty : Uri.UnescapeDataString(pair.Substring(eq + 1));
            }
            return result;
        }

        // ---- images ----

        /// <summary>A PNG of the size that the name ends with (NAME_WxH.png), one colour drawn from the name.</summary>
        private static Reply Image(string path)
        {
            string name = Path.GetFileNameWithoutExtension(path);
            string[] size = name.Substring(name.LastIndexOf('_') + 1).Split('x');
            int width, height;
            if (size.Length != 2 || !int.TryParse(size[0], out width) || !int.TryParse(size[1], out height) || width < 1 || height < 1 || width > 2000 || height > 2000)
                return new Reply { Status = 404 };
            byte[] colour = SHA256.HashData(Encoding.UTF8.GetBytes(name.Substring(0, name.LastIndexOf('_'))));
            return new Reply { ContentType = "image/png", Body = Png(width, height, colour[0], colour[1], colour[2]) };
        }

        private static byte[] Png(int width, int height, byte r, byte g, byte b)
        {
            var raw = new MemoryStream();
            byte[] row = new byte[1 + width * 3];
            for (int x = 0; x < width; x++)
            {
                row[1 + x * 3] = r;
                row[2 + x * 3] = g;
                row[3 + x * 3] = b;
            }
            for (int y = 0; y < height; y++) raw.Write(row, 0, row.Length);
            var compressed = new MemoryStream();
            using (var z = new ZLibStream(compressed, CompressionLevel.Optimal, true)) raw.WriteTo(z);
            var png = new MemoryStream();
            png.Write(new byte[] { 0x89, 0x50, 0x4E, 0x47, 0x0D, 0x0A, 0x1A, 0x0A }, 0, 8);
            var header = new MemoryStream();
            header.Write(BigEndian(width), 0, 4);
            header.Write(BigEndian(height), 0, 4);
            header.Write(new byte[] { 8, 2, 0, 0, 0 }, 0, 5);
            Chunk(png, "IHDR", header.ToArray());
            Chunk(png, "IDAT", compressed.ToArray());
            Chunk(png, "IEND", new byte[0]);
            return png.ToArray();
        }

        private static void Chunk(Stream png, string type, byte[] content)
        {
            byte[] typeBytes = Encoding.ASCII.GetBytes(type);
            png.Write(BigEndian(content.Length), 0, 4);
            png.Write(typeBytes, 0, 4);
            png.Write(content, 0, content.Length);
            png.Write(BigEndian((int)Crc(typeBytes.Concat(content))), 0, 4);
        }

        private static byte[] BigEndian(int value)
        {
            return new[] { (byte)(value >> 24), (byte)(value >> 16), (byte)(value >> 8), (byte)value };
        }

        private static uint Crc(IEnumerable<byte> bytes)
        {
            uint crc = 0xFFFFFFFF;
            foreach (byte b in bytes)
            {
                crc ^= b;
                for (int k = 0; k < 8; k++) crc = (crc & 1) != 0 ? 0xEDB88320 ^ (crc >> 1) : crc >> 1;
            }
            return ~crc;
        }
    }
}
