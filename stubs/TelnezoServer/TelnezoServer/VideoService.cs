// Replaces the short-video service that 128's TelnezoClient calls: answers HTTP on 127.0.0.1 from its own data, a JSON
// object:
//   { "partSize": 65536,
//     "users":   [ { "id", "username", "passwordHash" (MD5 hex of the password), "email", "displayName", "facebookId" } ],
//     "follows": [ { "follower": "<user id>", "followee": "<user id>" } ],
//     "cuts":    [ { "id", "owner": "<user id>", "kind": "AUTO|REMIX|EDIT", "privacy": 100|10, "lat", "lng",
//                    "locationName", "timestamp": "yyyy-MM-ddTHH:mm:ss" (UTC), "views", "likes": [ "<user id>" ],
//                    "comments": [ { "author", "message", "timestamp" } ], "tags": [],
//                    "sources": [ { "id", "owner", "offset", "duration", "x", "y" } ] (the remix grid's cells) } ],
//     "filters": [ { "code", "name" } ] }
// The root ("/") lists the operations anyone may call; every answer carries the operations that may follow (a user's
// follow, a movie's like, an upload's parts, ...) as { "url", "method" } links. The signed-in user is the one that the
// device code header (X-VYAPI-DEVICE-CODE) was last verified for (verifyUser, createUser, verifyFacebookUser). Lists
// come in pages ("start", "limit") with "hasMore" and a "nextPage" link. An upload is a source, then its parts (each
// confirmed by the MD5 of its bytes as ETag), then the confirmation, which makes the movie; the file is served back.
// Comments, likes, follows and uploads make the activity that notifications and feeds read. The state is kept for the
// run.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Security.Cryptography;
using System.Text;
using System.Threading.Tasks;
using Newtonsoft.Json.Linq;

namespace TelnezoServer
{
    public sealed class VideoService : IDisposable
    {
        public const string DeviceHeader = "X-VYAPI-DEVICE-CODE";

        private readonly JObject data;
        private readonly HttpListener listener = new HttpListener();
        private readonly Dictionary<string, string> devices = new Dictionary<string, string>();
        private readonly Dictionary<string, JObject> sources = new Dictionary<string, JObject>();
        private readonly Dictionary<string, byte[]> files = new Dictionary<string, byte[]>();
        private readonly List<JObject> activities = new List<JObject>();
        private int next;

        public VideoService(string json, int port = 0)
        {
            data = JObject.Parse(json);
            foreach (string list in new[] { "users", "follows", "cuts", "filters" })
            {
                if (data[list] == null) data[list] = new JArray();
            }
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

        /// <summary>The service's root, e.g. http://127.0.0.1:5430/ (the client's TELNEZO_API_URL).</summary>
        public Uri Address { get; private set; }

        /// <summary>The service's data as it is now (users, follows, cuts, filters).</summary>
        public JObject Data
        {
            get { lock (data) return (JObject)data.DeepClone(); }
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
                try { context = await listener.GetContextAsync(); } catch { return; }
                _ = Task.Run(() => Handle(context));
            }
        }

        private void Handle(HttpListenerContext context)
        {
            try
            {
                byte[] body;
                using (var buffer = new MemoryStream())
                {
                    context.Request.InputStream.CopyTo(buffer);
                    body = buffer.ToArray();
                }
                Reply reply;
                lock (data)
                {
                    reply = Answer(context.Request.HttpMethod, context.Request.Url.AbsolutePath.Trim('/'), context.Request.QueryString,
                                   body, context.Request.Headers[DeviceHeader]);
                }
                context.Response.StatusCode = reply.Status;
                if (reply.ETag != null) context.Response.AddHeader("ETag", "\"" + reply.ETag + "\"");
                context.Response.ContentType = reply.Bytes != null ? "application/octet-stream" : "application/json";
                byte[] bytes = reply.Bytes ?? Encoding.UTF8.GetBytes(reply.Text ?? string.Empty);
                context.Response.OutputStream.Write(bytes, 0, bytes.Length);
            }
            catch (Exception e)
            {
                context.Response.StatusCode = 500;
                byte[] bytes = Encoding.UTF8.GetBytes(new JObject { ["error"] = e.Message }.ToString());
                context.Response.OutputStream.Write(bytes, 0, bytes.Length);
            }
            context.Response.Close();
        }

        private sealed class Reply
        {
            public int Status = 200;
            public string Text;
            public byte[] Bytes;
            public string ETag;
        }

        private static Reply Json(JToken json, int status = 200) { return new Reply { Status = status, Text = json.ToString() }; }

        private static Reply Error(int status, string message) { return Json(new JObject { ["error"] = message }, status); }

        /// <summary>The answer to one request: its method, path (no leading '/'), query, body and device code.</summary>
        private Reply Answer(string method, string path, System.Collections.Specialized.NameValueCollection query, byte[] body, string device)
        {
            string[] part = path.Split('/');
            JObject request = null;
            if (body.Length > 0 && body[0] == (byte)'{') request = JObject.Parse(Encoding.UTF8.GetString(body));
            string me;
            devices.TryGetValue(device ?? string.Empty, out me);
            JObject user = me != null ? Find("users", me) : null;

            if (path == "") return Json(new JObject { ["operations"] = Root() });
            switch (part[0])
            {
                case "users" when part.Length == 1: return CreateUser(request, device);
                case "token" when part.Length == 1: return VerifyUser(request, device);
                case "token" when part[1] == "facebook": return VerifyFacebookUser(request, device);
                case "logout": devices.Remove(device ?? string.Empty); return Json(new JObject());
                case "password": return ResetPassword(request);
                case "filters": return Json(new JObject { ["filters"] = new JArray(data["filters"].Select(f => Filter((JObject)f))) });
                case "media": return Media(part);
                case "avatars": return files.ContainsKey(path) ? new Reply { Bytes = files[path] } : Error(404, "no such avatar");
            }
            if (user == null) return Error(401, "sign in first");
            switch (part[0])
            {
                case "user": return Card(Find("users", query["id"]), user, "user");
                case "search": return Search(query, user);
                case "trending": return Page(Cuts(user).OrderByDescending(c => ((JArray)c["likes"]).Count).Select(c => Cut(c, user)), query, "trending", "cuts", true);
                case "showcase": return Page(Cuts(user).OrderByDescending(c => (int?)c["views"] ?? 0).Select(c => Cut(c, user)), query, "showcase", "cuts", true);
                case "movie": return Movie(query["id"], user);
                case "sources": return Sources(part, method, request, user);
                case "uploads": return Upload(part, method, request, body, user);
                case "users": return UserOperation(part, method, query, request, body, user);
                case "cuts": return CutOperation(part, method, query, request, user);
            }
            return Error(404, "no such operation");
        }

        // ---- links ----

        private JObject Op(string path, string method = "GET")
        {
            return new JObject { ["url"] = new Uri(Address, path).ToString(), ["method"] = method };
        }

        private JObject Root()
        {
            return new JObject
            {
                ["createUser"] = Op("users", "POST"),
                ["verifyUser"] = Op("token", "POST"),
                ["verifyFacebookUser"] = Op("token/facebook", "POST"),
                ["logoutUser"] = Op("logout", "POST"),
                ["resetPassword"] = Op("password/reset", "POST"),
                ["user"] = Op("user"),
                ["searchMovies"] = Op("search"),
                ["trendingMovies"] = Op("trending"),
                ["showcaseMovies"] = Op("showcase"),
                ["movie"] = Op("movie"),
            };
        }

        // ---- data ----

        private JObject Find(string list, string id)
        {
            return id == null ? null : data[list].Cast<JObject>().FirstOrDefault(o => (string)o["id"] == id);
        }

        private string NewId(string prefix)
        {
            return prefix + (++next).ToString(CultureInfo.InvariantCulture) + "-" + Guid.NewGuid().ToString("N").Substring(0, 6);
        }

        private static string Now()
        {
            return DateTime.UtcNow.ToString("yyyy-MM-ddTHH:mm:ss", CultureInfo.InvariantCulture);
        }

        private bool Follows(string follower, string followee)
        {
            return data["follows"].Any(f => (string)f["follower"] == follower && (string)f["followee"] == followee);
        }

        /// <summary>The movies the user may see: public ones, and their own or contributed ones of any privacy.</summary>
        private IEnumerable<JObject> Cuts(JObject viewer)
        {
            return data["cuts"].Cast<JObject>().Where(c => (int?)c["privacy"] != 10 || Contributors(c).Contains((string)viewer["id"]));
        }

        private static List<string> Contributors(JObject cut)
        {
            var ids = new List<string> { (string)cut["owner"] };
            foreach (var source in cut["sources"] ?? new JArray())
            {
                string owner = (string)source["owner"];
                if (owner != null && !ids.Contains(owner)) ids.Add(owner);
            }
            return ids;
        }

        private void Activity(string type, JObject actor, JObject target, JObject cut, string message = null)
        {
            activities.Insert(0, new JObject
            {
                ["type"] = type, ["timestamp"] = Now(), ["actor"] = actor["id"], ["target"] = target != null ? target["id"] : null,
                ["cut"] = cut != null ? cut["id"] : null, ["message"] = message,
            });
        }

        // ---- what the client reads ----

        private JObject UserCard(JObject u, JObject viewer)
        {
            string id = (string)u["id"];
            bool self = viewer != null && (string)viewer["id"] == id;
            bool followed = viewer != null && Follows((string)viewer["id"], id);
            string basePath = "users/" + id + "/";
            var ops = new JObject
            {
                ["profile"] = Op(basePath + "profile"), ["movies"] = Op(basePath + "movies"), ["likes"] = Op(basePath + "likes"),
                ["followees"] = Op(basePath + "followees"), ["followers"] = Op(basePath + "followers"),
            };
            if (self)
            {
                foreach (var name in new[] { "feed", "followeeActivity", "activity", "capabilities" }) ops[name] = Op(basePath + name);
                ops["suggestedFollowees"] = Op(basePath + "suggested");
                ops["setProfile"] = Op(basePath + "profile", "POST");
                ops["setAvatar"] = Op(basePath + "avatar", "POST");
                ops["resetAvatar"] = Op(basePath + "avatar/reset", "POST");
                ops["changePassword"] = Op(basePath + "password", "POST");
                ops["partitionFriends"] = Op(basePath + "partition", "POST");
                ops["nearby"] = Op(basePath + "nearby", "POST");
                ops["setMspnUri"] = Op(basePath + "mpns", "POST");
            }
            else
            {
                ops["follow"] = Op(basePath + "follow", "POST");
                ops["unfollow"] = Op(basePath + "unfollow", "POST");
            }
            string avatar = (string)u["avatarUrl"] ?? DefaultAvatar;
            return new JObject
            {
                ["id"] = id, ["name"] = u["username"], ["displayName"] = (string)u["displayName"] ?? (string)u["username"],
                ["avatarUrl"] = avatar, ["largeAvatarUrl"] = avatar,
                ["likes"] = data["cuts"].Count(c => c["likes"] != null && c["likes"].Any(l => (string)l == id)),
                ["followees"] = data["follows"].Count(f => (string)f["follower"] == id),
                ["followers"] = data["follows"].Count(f => (string)f["followee"] == id),
                ["movies"] = data["cuts"].Count(c => Contributors((JObject)c).Contains(id)),
                ["isFollowed"] = followed, ["isBlocked"] = false, ["observer"] = self ? "self" : "other",
                ["operations"] = ops,
            };
        }

        /// <summary>The picture of a user who has set none (not served: the client keeps its own).</summary>
        private string DefaultAvatar
        {
            get { return new Uri(Address, "avatars/defaultAvatar.png").ToString(); }
        }

        private JObject Cut(JObject c, JObject viewer)
        {
            string id = (string)c["id"];
            string me = (string)viewer["id"];
            var likes = (JArray)(c["likes"] ?? (c["likes"] = new JArray()));
            bool liked = likes.Any(l => (string)l == me);
            string basePath = "cuts/" + id + "/";
            var ops = new JObject
            {
                ["addComment"] = Op(basePath + "comments", "POST"),
                ["movieComments"] = Op(basePath + "comments"), ["likers"] = Op(basePath + "likers"), ["editData"] = Op(basePath + "edit"),
            };
            ops[liked ? "unlike" : "like"] = Op(basePath + (liked ? "unlike" : "like"), "POST");
            if ((string)c["owner"] == me)
            {
                ops["changeCutPrivacy"] = Op(basePath + "privacy", "POST");
                ops["delete"] = Op(basePath + "delete", "POST");
            }
            var contributors = Contributors(c).Select(u => Find("users", u)).Where(u => u != null).ToList();
            return new JObject
            {
                ["id"] = id, ["kind"] = (string)c["kind"] ?? "AUTO", ["privacy"] = (int?)c["privacy"] ?? 100,
                ["director"] = UserCard(Find("users", (string)c["owner"]), viewer),
                ["directorIds"] = new JArray(contributors.Select(u => u["id"])),
                ["contributors"] = new JArray(contributors.Select(u => UserCard(u, viewer))),
                ["timestamp"] = (string)c["timestamp"] ?? Now(), ["locationName"] = (string)c["locationName"] ?? string.Empty,
                ["location"] = new JObject { ["lat"] = (double?)c["lat"] ?? 0, ["lng"] = (double?)c["lng"] ?? 0 },
                ["views"] = (int?)c["views"] ?? 0, ["likes"] = likes.Count, ["comments"] = (c["comments"] ?? new JArray()).Count(),
                ["remixes"] = data["cuts"].Count(o => (string)o["remixOf"] == id), ["isLiked"] = liked,
                ["media"] = new JObject { ["mp4"] = new Uri(Address, "media/" + id + ".mp4").ToString(), ["thumbnails"] = new JObject() },
                ["relatedCuts"] = Op(basePath + "related?cut=" + id),
                ["operations"] = ops,
            };
        }

        private JObject Filter(JObject f)
        {
            return new JObject
            {
                ["code"] = f["code"], ["name"] = f["name"],
                ["operations"] = new JObject { ["image"] = Op("filters/" + f["code"] + ".png") },
            };
        }

        /// <summary>A page of a list (query "start" and "limit", 10 by default) under results.NAME, with its next page.</summary>
        private Reply Page(IEnumerable<JToken> items, System.Collections.Specialized.NameValueCollection query, string path, string name, bool wrapped)
        {
            int start, limit;
            if (!int.TryParse(query["start"], out start)) start = 0;
            if (!int.TryParse(query["limit"], out limit) || limit <= 0) limit = 10;
            var all = items.ToList();
            var list = new JObject { ["data"] = new JArray(all.Skip(start).Take(limit)), ["hasMore"] = start + limit < all.Count };
            var operations = new JObject();
            if (start + limit < all.Count)
            {
                var nextQuery = System.Web.HttpUtility.ParseQueryString(query.ToString());
                nextQuery["start"] = (start + limit).ToString(CultureInfo.InvariantCulture);
                nextQuery["limit"] = limit.ToString(CultureInfo.InvariantCulture);
                operations["nextPage"] = Op(path + "?" + nextQuery);
            }
            list["operations"] = operations;
            var results = new JObject { [name] = list };
            return Json(new JObject { ["results"] = wrapped ? results : list });
        }

        private Reply Card(JObject u, JObject viewer, string key)
        {
            return u == null ? Error(404, "no such user") : Json(new JObject { [key] = UserCard(u, viewer) });
        }

        // ---- accounts ----

        private Reply CreateUser(JObject request, string device)
        {
            string name = (string)request?["username"], hash = (string)request?["passwordHash"], email = (string)request?["email"];
            if (string.IsNullOrWhiteSpace(name) || string.IsNullOrWhiteSpace(hash) || string.IsNullOrWhiteSpace(email)) return Error(400, "name, email and password are needed");
            if (data["users"].Any(u => string.Equals((string)u["username"], name, StringComparison.OrdinalIgnoreCase) || string.Equals((string)u["email"], email, StringComparison.OrdinalIgnoreCase)))
                return Error(409, "the name or email is taken");
            var user = new JObject { ["id"] = NewId("u"), ["username"] = name, ["passwordHash"] = hash, ["email"] = email, ["displayName"] = name };
            ((JArray)data["users"]).Add(user);
            if (device != null) devices[device] = (string)user["id"];
            return Json(new JObject { ["user"] = UserCard(user, user) });
        }

        private Reply VerifyUser(JObject request, string device)
        {
            string name = (string)request?["username"], hash = (string)request?["passwordHash"];
            if (string.IsNullOrWhiteSpace(name) || string.IsNullOrWhiteSpace(hash)) return Error(400, "name and password are needed");
            var user = data["users"].Cast<JObject>().FirstOrDefault(u => string.Equals((string)u["username"], name, StringComparison.OrdinalIgnoreCase));
            if (user == null) return Error(404, "no such user");
            if (!string.Equals((string)user["passwordHash"], hash, StringComparison.OrdinalIgnoreCase)) return Error(401, "wrong password");
            devices[(string)request["deviceId"] ?? device ?? string.Empty] = (string)user["id"];
            if (device != null) devices[device] = (string)user["id"];
            return Json(new JObject { ["user"] = UserCard(user, user) });
        }

        private Reply VerifyFacebookUser(JObject request, string device)
        {
            string facebookId = (string)request?["facebookUserId"];
            if (string.IsNullOrWhiteSpace(facebookId) || string.IsNullOrWhiteSpace((string)request["facebookToken"])) return Error(400, "facebook id and token are needed");
            var user = data["users"].Cast<JObject>().FirstOrDefault(u => (string)u["facebookId"] == facebookId);
            if (user == null)
            {
                user = new JObject { ["id"] = NewId("u"), ["username"] = "fb" + facebookId, ["facebookId"] = facebookId, ["displayName"] = "fb" + facebookId };
                ((JArray)data["users"]).Add(user);
            }
            if (device != null) devices[device] = (string)user["id"];
            return Json(new JObject { ["user"] = UserCard(user, user) });
        }

        private Reply ResetPassword(JObject request)
        {
            string name = (string)request?["username"];
            if (!data["users"].Any(u => string.Equals((string)u["username"], name, StringComparison.OrdinalIgnoreCase))) return Error(404, "no such user");
            return new Reply { Text = "OK" };
        }

        // ---- movies ----

        private Reply Search(System.Collections.Specialized.NameValueCollection query, JObject user)
        {
            if (query["latitude"] != null || query["longitude"] != null)
            {
                double lat = double.Parse(query["latitude"] ?? "0", CultureInfo.InvariantCulture);
                double lng = double.Parse(query["longitude"] ?? "0", CultureInfo.InvariantCulture);
                double range = double.Parse(query["range"] ?? "10", CultureInfo.InvariantCulture);
                var near = Cuts(user).Where(c => c["lat"] != null && Distance(lat, lng, (double)c["lat"], (double)c["lng"]) <= range)
                                     .OrderBy(c => Distance(lat, lng, (double)c["lat"], (double)c["lng"]));
                return Page(near.Select(c => Cut(c, user)), query, "search", "cuts", true);
            }
            string terms = (query["terms"] ?? string.Empty).Trim();
            var found = Cuts(user).Where(c => terms.Length > 0 && Words(c).Any(w => w.IndexOf(terms, StringComparison.OrdinalIgnoreCase) >= 0)).ToList();
            int start;
            if (!int.TryParse(query["start"], out start)) start = 0;
            var operations = new JObject();
            if (start + 10 < found.Count) operations["nextPage"] = Op("search?terms=" + Uri.EscapeDataString(terms) + "&start=" + (start + 10));
            return Json(new JObject { ["results"] = new JObject { ["cuts"] = new JArray(found.Skip(start).Take(10).Select(c => Cut(c, user))), ["operations"] = operations } });
        }

        private IEnumerable<string> Words(JObject cut)
        {
            yield return (string)cut["locationName"] ?? string.Empty;
            foreach (var tag in cut["tags"] ?? new JArray()) yield return (string)tag;
            var owner = Find("users", (string)cut["owner"]);
            if (owner != null) yield return (string)owner["displayName"] ?? (string)owner["username"];
        }

        /// <summary>Kilometres between two places (haversine).</summary>
        private static double Distance(double lat1, double lng1, double lat2, double lng2)
        {
            double dLat = (lat2 - lat1) * Math.PI / 180, dLng = (lng2 - lng1) * Math.PI / 180;
            double a = Math.Sin(dLat / 2) * Math.Sin(dLat / 2) + Math.Cos(lat1 * Math.PI / 180) * Math.Cos(lat2 * Math.PI / 180) * Math.Sin(dLng / 2) * Math.Sin(dLng / 2);
            return 6371 * 2 * Math.Atan2(Math.Sqrt(a), Math.Sqrt(1 - a));
        }

        private Reply Movie(string id, JObject user)
        {
            var visible = Cuts(user).ToList();
            JObject cut = id != null ? visible.FirstOrDefault(c => (string)c["id"] == id) : visible.OrderBy(c => Guid.NewGuid()).FirstOrDefault();
            if (cut == null) return Error(404, "no such movie");
            cut["views"] = ((int?)cut["views"] ?? 0) + 1;
            return Json(new JObject { ["cut"] = Cut(cut, user) });
        }

        private Reply Media(string[] part)
        {
            string id = part.Length > 1 ? Path.GetFileNameWithoutExtension(part[1]) : null;
            return id != null && files.ContainsKey("media/" + id) ? new Reply { Bytes = files["media/" + id] } : Error(404, "no such media");
        }

        private Reply CutOperation(string[] part, string method, System.Collections.Specialized.NameValueCollection query, JObject request, JObject user)
        {
            var cut = part.Length > 2 ? Cuts(user).FirstOrDefault(c => (string)c["id"] == part[1]) : null;
            if (cut == null) return Error(404, "no such movie");
            string me = (string)user["id"];
            var owner = Find("users", (string)cut["owner"]);
            var comments = (JArray)(cut["comments"] ?? (cut["comments"] = new JArray()));
            var likes = (JArray)(cut["likes"] ?? (cut["likes"] = new JArray()));
            switch (part[2])
            {
                case "comments" when method == "POST":
                    string message = (string)request?["message"];
                    if (string.IsNullOrWhiteSpace(message)) return Error(400, "the comment is empty");
                    comments.Add(new JObject { ["author"] = me, ["message"] = message, ["timestamp"] = Now() });
                    Activity("COMMENT", user, owner, cut, message);
                    return Json(new JObject());
                case "comments":
                    var list = comments.Reverse().Select(c => new JObject
                    {
                        ["author"] = UserCard(Find("users", (string)c["author"]), user), ["authorId"] = c["author"],
                        ["message"] = c["message"], ["relativeTimestamp"] = Relative((string)c["timestamp"]),
                    });
                    return Page(list, query, "cuts/" + cut["id"] + "/comments", "comments", true);
                case "like":
                    if (!likes.Any(l => (string)l == me)) { likes.Add(me); Activity("LIKEDMOVIE", user, owner, cut); }
                    return Json(new JObject { ["cut"] = Cut(cut, user) });
                case "unlike":
                    foreach (var l in likes.Where(l => (string)l == me).ToList()) l.Remove();
                    return Json(new JObject { ["cut"] = Cut(cut, user) });
                case "likers":
                    return Page(likes.Select(l => Find("users", (string)l)).Where(u => u != null).Select(u => UserCard(u, user)), query, "cuts/" + cut["id"] + "/likers", "users", true);
                case "privacy" when (string)cut["owner"] == me:
                    cut["privacy"] = (int?)request?["privacy"] ?? 100;
                    return Json(new JObject { ["cut"] = Cut(cut, user) });
                case "delete" when (string)cut["owner"] == me:
                    cut.Remove();
                    return Json(new JObject());
                case "related":
                    var related = Cuts(user).Where(c => c != cut && ((string)c["remixOf"] == (string)cut["id"] || (string)cut["remixOf"] == (string)c["id"]
                                                                      || (string)c["owner"] == (string)cut["owner"]));
                    return Page(related.Select(c => Cut(c, user)), query, "cuts/" + cut["id"] + "/related", "cuts", true);
                case "edit":
                    return Json(EditData(cut));
                case "edits" when method == "POST":
                    return CreateEdit(cut, request, user);
            }
            return Error(403, "not allowed");
        }

        private static string Relative(string timestamp)
        {
            double minutes = (DateTime.UtcNow - DateTime.Parse(timestamp, CultureInfo.InvariantCulture)).TotalMinutes;
            if (minutes < 1) return "just now";
            if (minutes < 60) return (int)minutes + " min ago";
            if (minutes < 1440) return (int)(minutes / 60) + " h ago";
            return DateTime.Parse(timestamp, CultureInfo.InvariantCulture).ToString("d MMM", CultureInfo.InvariantCulture);
        }

        /// <summary>A movie's sources on its video grid, and its cut points: where the movie turns to each source.</summary>
        private JObject EditData(JObject cut)
        {
            var datum = (JArray)(cut["sources"] ?? new JArray());
            double duration = datum.Select(s => (double)s["offset"] + (double)s["duration"]).DefaultIfEmpty(0).Max();
            var cutPoints = cut["cutPoints"] as JArray ?? new JArray(datum.Select(s => new JObject
            {
                ["sourceId"] = s["id"], ["timeOffset"] = s["offset"], ["vidgridPosition"] = new JObject { ["x"] = s["x"], ["y"] = s["y"] },
            }));
            return new JObject
            {
                ["id"] = cut["id"], ["duration"] = duration,
                ["vidgridSize"] = new JObject { ["width"] = datum.Select(s => (int)s["x"] + 1).DefaultIfEmpty(1).Max(), ["height"] = datum.Select(s => (int)s["y"] + 1).DefaultIfEmpty(1).Max() },
                ["vidgridMedia"] = new JObject { ["mp4"] = new Uri(Address, "media/" + cut["id"] + ".mp4").ToString() },
                ["datum"] = new JArray(datum.Select(s => new JObject
                {
                    ["sourceId"] = s["id"], ["offset"] = s["offset"], ["duration"] = s["duration"],
                    ["vidgridPosition"] = new JObject { ["x"] = s["x"], ["y"] = s["y"] },
                })),
                ["cutPoints"] = cutPoints,
                ["operations"] = new JObject { ["createCutEdit"] = Op("cuts/" + cut["id"] + "/edits", "POST") },
            };
        }

        /// <summary>A remix: cut points in time order, each at one of the movie's sources while that source runs.</summary>
        private Reply CreateEdit(JObject cut, JObject request, JObject user)
        {
            var points = request?["cutPoints"] as JArray;
            var sourcesById = (cut["sources"] ?? new JArray()).ToDictionary(s => (string)s["id"]);
            if (points == null || points.Count == 0) return Error(400, "no cut points");
            double last = -1;
            foreach (var point in points)
            {
                JToken source;
                double at = (double)point["timeOffset"];
                if (!sourcesById.TryGetValue((string)point["sourceId"] ?? string.Empty, out source)) return Error(400, "unknown source " + point["sourceId"]);
                if (at < last || at < (double)source["offset"] || at > (double)source["offset"] + (double)source["duration"]) return Error(400, "cut point out of place at " + at);
                last = at;
            }
            var remix = new JObject
            {
                ["id"] = NewId("c"), ["owner"] = user["id"], ["kind"] = "REMIX", ["remixOf"] = cut["id"],
                ["privacy"] = (int?)request["visibility"] == 10 ? 10 : 100, ["lat"] = cut["lat"], ["lng"] = cut["lng"],
                ["locationName"] = cut["locationName"], ["timestamp"] = Now(), ["views"] = 0, ["likes"] = new JArray(), ["comments"] = new JArray(),
                ["tags"] = cut["tags"], ["sources"] = cut["sources"], ["cutPoints"] = points,
            };
            ((JArray)data["cuts"]).Add(remix);
            Activity("MOVIE", user, Find("users", (string)cut["owner"]), remix);
            return Json(Cut(remix, user));
        }

        // ---- users ----

        private Reply UserOperation(string[] part, string method, System.Collections.Specialized.NameValueCollection query, JObject request, byte[] body, JObject me)
        {
            var u = part.Length > 2 ? Find("users", part[1]) : null;
            if (u == null) return Error(404, "no such user");
            string id = (string)u["id"], myId = (string)me["id"];
            bool self = id == myId;
            string path = "users/" + id + "/" + part[2];
            switch (part[2])
            {
                case "profile" when method == "POST" && self:
                    var profile = request?["profile"] as JObject;
                    string email = (string)profile?["email"];
                    if (!string.IsNullOrEmpty(email) && data["users"].Any(o => o != u && string.Equals((string)o["email"], email, StringComparison.OrdinalIgnoreCase)))
                        return Error(400, "the email is taken");
                    if (!string.IsNullOrWhiteSpace((string)profile?["displayName"])) u["displayName"] = profile["displayName"];
                    if (!string.IsNullOrEmpty(email)) u["email"] = email;
                    return Json(new JObject { ["profile"] = Profile(u) });
                case "profile":
                    return Json(new JObject { ["profile"] = Profile(u) });
                case "movies":
                    var kinds = new[] { "AUTO", "REMIX", "EDIT" };
                    var movies = Cuts(me).Where(c => Contributors(c).Contains(id) && (!kinds.Contains(query["kind"]) || ((string)c["kind"] ?? "AUTO") == query["kind"]));
                    return Page(movies.Select(c => Cut(c, me)), query, path, "cuts", true);
                case "likes":
                    return Page(Cuts(me).Where(c => c["likes"] != null && c["likes"].Any(l => (string)l == id)).Select(c => Cut(c, me)), query, path, "cuts", true);
                case "followees":
                case "followers":
                    bool followees = part[2] == "followees";
                    var people = data["follows"].Where(f => (string)f[followees ? "follower" : "followee"] == id).Select(f => Find("users", (string)f[followees ? "followee" : "follower"]));
                    return Page(people.Where(p => p != null).Select(p => UserCard(p, me)), query, path, part[2], true);
                case "follow" when !self:
                    if (!Follows(myId, id)) { ((JArray)data["follows"]).Add(new JObject { ["follower"] = myId, ["followee"] = id }); Activity("FOLLOWED", me, u, null); }
                    return Json(new JObject { ["user"] = UserCard(u, me) });
                case "unfollow" when !self:
                    foreach (var f in data["follows"].Where(f => (string)f["follower"] == myId && (string)f["followee"] == id).ToList()) f.Remove();
                    return Json(new JObject { ["user"] = UserCard(u, me) });
            }
            if (!self) return Error(403, "not allowed");
            switch (part[2])
            {
                case "feed":
                    var feed = Cuts(me).Where(c => Contributors(c).Any(o => o == myId || Follows(myId, o)))
                                       .OrderByDescending(c => (string)c["timestamp"])
                                       .Select(c => new JObject { ["type"] = "MOVIE", ["detail"] = new JObject { ["cut"] = Cut(c, me) } });
                    return Page(feed, query, path, "activity", true);
                case "followeeActivity":
                    return Page(activities.Where(a => Follows(myId, (string)a["actor"])).Select(a => ActivityJson(a, me)), query, path, "activity", true);
                case "activity":
                    return Page(activities.Where(a => (string)a["target"] == myId && (string)a["actor"] != myId).Select(a => ActivityJson(a, me)), query, path, "activity", true);
                case "suggested":
                    var suggested = data["users"].Cast<JObject>().Where(o => (string)o["id"] != myId && !Follows(myId, (string)o["id"]));
                    return Page(suggested.Select(o => UserCard(o, me)), query, path, "users", true);
                case "capabilities":
                    return Json(new JObject { ["capabilities"] = new JObject { ["maxRecordSeconds"] = "30", ["canRecordHD"] = true, ["hdBitRateK"] = 4000, ["hdVerticalRes4x3"] = 720, ["hdVerticalRes16x9"] = 720, ["sdBitRateK"] = 1500, ["sdVerticalRes4x3"] = 480, ["sdVerticalRes16x9"] = 480 } });
                case "nearby":
                    double lat = (double?)request?["lat"] ?? 0, lng = (double?)request?["lng"] ?? 0;
                    int ready = data["cuts"].Count(c => c["lat"] != null && Distance(lat, lng, (double)c["lat"], (double)c["lng"]) <= 1);
                    int recording = sources.Values.Count(s => s["cut"] == null && Distance(lat, lng, (double?)s["lat"] ?? 0, (double?)s["lng"] ?? 0) <= 1);
                    return Json(new JObject { ["recording"] = recording, ["ready"] = ready });
                case "avatar" when part.Length > 3:
                    u["avatarUrl"] = null;
                    return Json(new JObject { ["user"] = new JObject { ["avatarUrl"] = DefaultAvatar, ["largeAvatarUrl"] = DefaultAvatar } });
                case "avatar":
                    string name = "avatars/" + id + "-" + (++next) + ".jpg";
                    files[name] = body;
                    u["avatarUrl"] = new Uri(Address, name).ToString();
                    return Json(new JObject { ["user"] = new JObject { ["avatarUrl"] = u["avatarUrl"], ["largeAvatarUrl"] = u["avatarUrl"] } });
                case "password":
                    if (!string.Equals((string)request?["password"]?["password"], (string)u["passwordHash"], StringComparison.OrdinalIgnoreCase)) return Error(409, "the current password does not match");
                    u["passwordHash"] = request["password"]["newPassword"];
                    return Json(new JObject());
                case "partition":
                    return Json(new JObject { ["results"] = new JObject { ["facebook"] = Partition(request?["facebookIds"], "facebookId", myId, me), ["contacts"] = Partition(request?["contactEmails"], "email", myId, me) } });
                case "mpns":
                    u["mpnsUri"] = request?["uri"];
                    return Json(new JObject());
            }
            return Error(404, "no such operation");
        }

        private JObject Profile(JObject u)
        {
            return new JObject { ["username"] = u["username"], ["displayName"] = (string)u["displayName"] ?? (string)u["username"], ["email"] = u["email"] };
        }

        private JObject Partition(JToken keys, string field, string myId, JObject me)
        {
            var wanted = (keys as JArray ?? new JArray()).Select(k => (string)k).ToList();
            var users = wanted.Select(k => data["users"].Cast<JObject>().FirstOrDefault(o => string.Equals((string)o[field], k, StringComparison.OrdinalIgnoreCase))).ToList();
            return new JObject
            {
                ["following"] = new JArray(users.Where(o => o != null && Follows(myId, (string)o["id"])).Select(o => UserCard(o, me))),
                ["notFollowing"] = new JArray(users.Where(o => o != null && !Follows(myId, (string)o["id"])).Select(o => UserCard(o, me))),
                ["notUsers"] = new JArray(wanted.Where((k, i) => users[i] == null)),
            };
        }

        /// <summary>An activity as the client reads it: its type and the details of that type.</summary>
        private JObject ActivityJson(JObject a, JObject viewer)
        {
            var actor = UserCard(Find("users", (string)a["actor"]), viewer);
            var targetUser = Find("users", (string)a["target"]);
            var target = targetUser != null ? UserCard(targetUser, viewer) : null;
            string type = (string)a["type"];
            bool toViewer = (string)a["target"] == (string)viewer["id"];
            var detail = new JObject { ["id"] = a["cut"], ["cutId"] = a["cut"], ["message"] = a["message"], ["user"] = actor, ["author"] = actor, ["uploader"] = actor, ["follower"] = actor, ["director"] = target };
            string key;
            switch (type)
            {
                case "COMMENT": type = toViewer ? "WASCOMMENTEDON" : "COMMENT"; key = toViewer ? "wasCommentedOn" : "comment"; break;
                case "LIKEDMOVIE": type = toViewer ? "MOVIEWASLIKED" : "LIKEDMOVIE"; key = toViewer ? "movieWasLiked" : "likedMovie"; break;
                case "FOLLOWED": type = toViewer ? "NEWFOLLOWER" : "FOLLOWED"; key = toViewer ? "newFollower" : "followed"; detail["followees"] = new JArray(target); break;
                case "UPLOAD": key = "upload"; break;
                default: key = "movie"; break;
            }
            return new JObject { ["type"] = type, ["timestamp"] = a["timestamp"], ["details"] = new JObject { [key] = detail } };
        }

        // ---- uploads ----

        private Reply Sources(string[] part, string method, JObject request, JObject user)
        {
            if (part.Length == 1 && method == "POST")
            {
                string id = NewId("s");
                sources[id] = new JObject { ["id"] = id, ["owner"] = user["id"], ["lat"] = request?["lat"], ["lng"] = request?["lng"], ["duration"] = request?["duration"], ["time"] = request?["time"] };
                return Json(new JObject { ["source"] = SourceJson(sources[id]) });
            }
            JObject source;
            if (part.Length < 2 || !sources.TryGetValue(part[1], out source) || (string)source["owner"] != (string)user["id"]) return Error(404, "no such source");
            if (part.Length == 2) return Json(new JObject { ["source"] = SourceJson(source) });
            if (part[2] == "uploads")
            {
                long size = (long?)request?["fileSize"] ?? 0;
                int partSize = (int?)data["partSize"] ?? 65536;
                if (size <= 0) return Error(400, "the file is empty");
                string uploadId = NewId("up");
                int count = (int)((size + partSize - 1) / partSize);
                source["upload"] = new JObject { ["id"] = uploadId, ["size"] = size, ["partSize"] = partSize, ["parts"] = new JArray(Enumerable.Repeat<string>(null, count)) };
                return Json(new JObject
                {
                    ["uploadId"] = uploadId,
                    ["parts"] = new JArray(Enumerable.Range(1, count).Select(n => Op("uploads/" + uploadId + "/parts/" + n))),
                });
            }
            if (part[2] == "confirm") return ConfirmUpload(source, request, user);
            return Error(404, "no such operation");
        }

        private JObject SourceJson(JObject source)
        {
            string id = (string)source["id"];
            var ops = new JObject { ["initiateUpload"] = Op("sources/" + id + "/uploads", "POST"), ["get"] = Op("sources/" + id) };
            if (source["cut"] != null) ops["autocut"] = Op("movie?id=" + source["cut"]);
            return new JObject
            {
                ["id"] = id, ["localId"] = id, ["operations"] = ops,
                ["uploadParameter"] = new JObject { ["confirmUpload"] = Op("sources/" + id + "/confirm", "POST") },
            };
        }

        private Reply Upload(string[] part, string method, JObject request, byte[] body, JObject user)
        {
            var source = sources.Values.FirstOrDefault(s => s["upload"] != null && part.Length > 3 && (string)s["upload"]["id"] == part[1]);
            if (source == null || (string)source["owner"] != (string)user["id"]) return Error(404, "no such upload");
            var upload = (JObject)source["upload"];
            var parts = (JArray)upload["parts"];
            int n;
            if (!int.TryParse(part[3], out n) || n < 1 || n > parts.Count) return Error(404, "no such part");
            long partSize = (long)upload["partSize"], offset = (n - 1) * partSize;
            long length = Math.Min(partSize, (long)upload["size"] - offset);
            string key = "uploads/" + upload["id"] + "/" + n;
            if (part.Length == 4)
            {
                string basePath = "uploads/" + upload["id"] + "/parts/" + n;
                return Json(new JObject
                {
                    ["contentLength"] = length, ["offset"] = offset, ["partNumber"] = n, ["uploadId"] = upload["id"],
                    ["operations"] = new JObject { ["upload"] = Op(basePath + "/data", "PUT"), ["confirm"] = Op(basePath + "/confirm", "POST") },
                });
            }
            if (part[4] == "data")
            {
                if (body.Length != length) return Error(400, "part " + n + " is " + length + " bytes, not " + body.Length);
                files[key] = body;
                return new Reply { Text = string.Empty, ETag = Md5(body) };
            }
            if (part[4] == "confirm")
            {
                byte[] bytes;
                if (!files.TryGetValue(key, out bytes) || !string.Equals(Md5(bytes), (string)request?["etag"], StringComparison.OrdinalIgnoreCase))
                    return Error(400, "part " + n + " was not received as confirmed");
                parts[n - 1] = request["etag"];
                return Json(new JObject());
            }
            return Error(404, "no such operation");
        }

        /// <summary>All parts confirmed: the file is put together and becomes the user's movie.</summary>
        private Reply ConfirmUpload(JObject source, JObject request, JObject user)
        {
            var upload = source["upload"] as JObject;
            if (upload == null || upload["parts"].Any(p => p.Type == JTokenType.Null)) return Error(409, "the upload is not complete");
            var file = new MemoryStream();
            for (int n = 1; n <= upload["parts"].Count(); n++) file.Write(files["uploads/" + upload["id"] + "/" + n], 0, files["uploads/" + upload["id"] + "/" + n].Length);
            var cut = new JObject
            {
                ["id"] = NewId("c"), ["owner"] = user["id"], ["kind"] = "AUTO", ["privacy"] = (int?)request?["privacy"] ?? 100,
                ["lat"] = source["lat"], ["lng"] = source["lng"], ["locationName"] = string.Empty, ["timestamp"] = Now(), ["views"] = 0,
                ["likes"] = new JArray(), ["comments"] = new JArray(), ["tags"] = request?["tags"] ?? new JArray(), ["filter"] = request?["filterCodes"],
                ["sources"] = new JArray(new JObject { ["id"] = source["id"], ["owner"] = user["id"], ["offset"] = 0.0, ["duration"] = (double?)source["duration"] ?? 0, ["x"] = 0, ["y"] = 0 }),
            };
            if (!string.IsNullOrWhiteSpace((string)request?["comment"])) ((JArray)cut["comments"]).Add(new JObject { ["author"] = user["id"], ["message"] = request["comment"], ["timestamp"] = Now() });
            ((JArray)data["cuts"]).Add(cut);
            files["media/" + cut["id"]] = file.ToArray();
            source["cut"] = cut["id"];
            Activity("UPLOAD", user, null, cut);
            return Json(new JObject { ["source"] = SourceJson(source) });
        }

        private static string Md5(byte[] bytes)
        {
            return Convert.ToHexString(MD5.HashData(bytes)).ToLowerInvariant();
        }
    }
}
