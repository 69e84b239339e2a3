// Replaces the app-discovery and app-list service that the DraneNo API client (003) and its background
// agent (002) call: answers HTTP on 127.0.0.1 from its own data, a JSON object:
//   { "users":    [ { "UserId", "Username", "DisplayName", "Email", "PasswordHash" } ],
//     "apps":     [ { "AppID", "Title", "MarketPublisherName", "DisplayPrice", ... } ]  (as the service sends them),
//     "lists":    [ { "AppListId", "Title", "Description", "Publisher": "<UserId>",
//                     "Apps": [ { "AppListItemId", "AppId", "Comment", "LikedBy": [], "Comments": [] } ], "Followers": [] } ],
//     "featured": [ { "EntityId", "UpdateDate", "App" | "AppList" | "User": "<id>",
//                     "Small", "Square", "Wide", "LockScreen": "<image name>" } ],
//     "images":   { "<image name>": "<base64 PNG>" },
//     "pageConfiguration": { "<page>": true } }
// A call is "<base path>/<Area>/<Call>" with its parameters in the query (and, for a POST, in the JSON body);
// the caller is the user whose token the "token" parameter names (Register and Login hand tokens out).
// The answer is the call's result as JSON: its ResultCode ("Success", "InvalidCredentials", ...) and members,
// dates as "\/Date(ms)\/".
// Users, lists, items, likes, follows, comments and the notifications they make for a list's owner are kept
// for the run. "images/<name>" serves an image; an unknown call is 404.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading.Tasks;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace AppListServer
{
    public sealed class AppListService : IDisposable
    {
        private readonly JObject data;
        private readonly HttpListener listener = new HttpListener();
        private readonly List<string> requests = new List<string>();
        private readonly Dictionary<string, JObject> tokens = new Dictionary<string, JObject>();
        private readonly List<JObject> notifications = new List<JObject>();

        public AppListService(string json, int port = 0)
        {
            data = JObject.Parse(json);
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

        /// <summary>The server's own address, e.g. http://127.0.0.1:5410/ (the API's base URL may add a path such as APIv3/).</summary>
        public Uri Address { get; private set; }

        /// <summary>The calls made so far ("AppLists/Create", "images/tile.png", ...), in order.</summary>
        public IList<string> Requests
        {
            get { lock (requests) return requests.ToArray(); }
        }

        /// <summary>The status and JSON answer of a call, e.g. "User/Login" with its parameters (names in lower case).</summary>
        public KeyValuePair<int, string> Answer(string call, IDictionary<string, string> p)
        {
            lock (data)
            {
                JObject user = p.ContainsKey("token") && tokens.ContainsKey(p["token"]) ? tokens[p["token"]] : null;
                JObject result;
                switch (call.ToLowerInvariant())
                {
                    case "user/register": result = Register(p); break;
                    case "user/login": result = Login(p); break;
                    case "home/init": result = Ok(new JObject { ["PageConfiguration"] = data["pageConfiguration"] }); break;
                    case "home/featuredmetadata": result = Ok(Metadata((JObject)Featured().First())); break;
                    case "home/multifeaturedmetadata": result = Ok(new JObject { ["Items"] = new JArray(Featured().Select(f => Metadata((JObject)f))) }); break;
                    case "home/featuredwp8": result = FeaturedItem(p); break;
                    case "applists/details": result = Ok(new JObject { ["Items"] = new JArray(Indexed(p, "applistids").Select(Find("lists", "AppListId")).Where(l => l != null).Select(l => List(l, user))) }); break;
                    case "search/preview": result = Search(p, user); break;
                    case "comments/list": result = Comments(p); break;
                    default:
                        // The calls made as a user need a token that Register or Login handed out.
                        if (!UserCalls.Contains(call.ToLowerInvariant())) result = null;
                        else result = user == null ? Code("InvalidCredentials") : Act(call.ToLowerInvariant(), p, user);
                        break;
                }
                return result == null ? new KeyValuePair<int, string>(404, string.Empty) : new KeyValuePair<int, string>(200, JsonConvert.SerializeObject(result, AnswerSettings));
            }
        }

        // Dates go out as "\/Date(ms)\/", which both the agent's data-contract reader and the client's reader take.
        private static readonly JsonSerializerSettings AnswerSettings = new JsonSerializerSettings { DateFormatHandling = DateFormatHandling.MicrosoftDateFormat };

        private static readonly string[] UserCalls =
        {
            "applists/create", "applists/appendapp", "applists/reorderitems", "applists/removeapp", "applists/likeapplistitem",
            "applists/follow", "comments/create", "notification/list",
        };

        // The calls made as a signed-in user; null when the call is unknown or its list or item is missing.
        private JObject Act(string call, IDictionary<string, string> p, JObject user)
        {
            JObject list = Find("lists", "AppListId")(Get(p, "applistid"));
            JObject item = list == null ? null : (JObject)list["Apps"].FirstOrDefault(i => Same(i["AppListItemId"], Get(p, "applistitemid")));
            string userId = (string)user["UserId"];
            switch (call)
            {
                case "applists/create":
                    list = new JObject
                    {
                        ["AppListId"] = Guid.NewGuid().ToString(), ["Title"] = Get(p, "title"), ["Description"] = Get(p, "description"),
                        ["Private"] = Get(p, "private") == "True", ["Publisher"] = userId, ["DateCreation"] = DateTime.UtcNow,
                        ["Apps"] = new JArray(), ["Followers"] = new JArray(),
                    };
                    ((JArray)data["lists"]).Add(list);
                    return Ok(new JObject { ["Entity"] = List(list, user) });
                case "applists/appendapp":
                    JObject app = Find("apps", "AppID")(Get(p, "appid"));
                    if (list == null || app == null) return null;
                    if (!Owns(list, user)) return Code("InvalidCredentials");
                    if (list["Apps"].Any(i => Same(i["AppId"], Get(p, "appid")))) return Code("AppAlreadyAdded");
                    item = new JObject
                    {
                        ["AppListItemId"] = Guid.NewGuid().ToString(), ["AppId"] = app["AppID"], ["Comment"] = Get(p, "comment"),
                        ["CreationDate"] = DateTime.UtcNow, ["LikedBy"] = new JArray(), ["Comments"] = new JArray(),
                    };
                    ((JArray)list["Apps"]).Add(item);
                    return Ok(new JObject { ["Entity"] = Item(item, list, user) });
                case "applists/reorderitems":
                    if (list == null) return null;
                    if (!Owns(list, user)) return Code("InvalidCredentials");
                    List<string> order = Indexed(p, "itemids").ToList();
                    List<JToken> items = list["Apps"].ToList();
                    if (order.Count != items.Count || items.Any(i => !order.Any(o => Same(i["AppListItemId"], o)))) return Code("InvalidOrMissingParameter");
                    list["Apps"] = new JArray(order.Select(o => items.First(i => Same(i["AppListItemId"], o))));
                    return Ok(new JObject { ["Entity"] = List(list, user) });
                case "applists/removeapp":
                    if (item == null) return null;
                    if (!Owns(list, user)) return Code("InvalidCredentials");
                    item.Remove();
                    return Ok(new JObject());
                case "applists/likeapplistitem":
                    if (item == null) return null;
                    if (!item["LikedBy"].Any(u => (string)u == userId))
                    {
                        ((JArray)item["LikedBy"]).Add(userId);
                        Notify(list, user, "AppListItemLiked", "LikeAppListItemNotificationItem", new JObject { ["AppListItemThanked"] = Item(item, list, null) });
                    }
                    return Ok(new JObject());
                case "applists/follow":
                    List<JObject> lists = Indexed(p, "applistids").Select(Find("lists", "AppListId")).ToList();
                    if (lists.Count == 0 || lists.Contains(null)) return null;
                    foreach (JObject followed in lists.Where(l => !l["Followers"].Any(u => (string)u == userId)))
                    {
                        ((JArray)followed["Followers"]).Add(userId);
                        Notify(followed, user, "FollowAppList", "FollowAppListNotificationItem", new JObject { ["AppListFollowed"] = List(followed, null) });
                    }
                    return Ok(new JObject());
                case "comments/create":
                    if (item == null) return null;
                    var comment = new JObject { ["CommentId"] = Guid.NewGuid().ToString(), ["Text"] = Get(p, "text"), ["DateCreated"] = DateTime.UtcNow, ["Sender"] = userId };
                    ((JArray)item["Comments"]).Add(comment);
                    var shown = Comment(comment);
                    Notify(list, user, "Comment", "CommentNotificationItem", new JObject
                    {
                        ["AppListItem"] = Item(item, list, null),
                        ["Comments"] = new JArray(new JObject { ["Date"] = comment["DateCreated"], ["IsNew"] = true, ["Item"] = shown }),
                    });
                    return Ok(new JObject { ["Entity"] = shown });
                case "notification/list":
                    List<JObject> mine = notifications.Where(n => (string)n["Owner"] == userId).OrderByDescending(n => (DateTime)n["Date"]).ToList();
                    int size = int.TryParse(Get(p, "pagesize"), out size) && size > 0 ? size : 20;
                    int page = int.TryParse(Get(p, "pageindex"), out page) ? page : 0;
                    return Ok(new JObject
                    {
                        ["NewNotificationsCount"] = mine.Count(n => (bool)n["IsNew"]),
                        ["Groups"] = new JArray(mine.Skip(page * size).Take(size).Select(n => { var g = (JObject)n.DeepClone(); g.Remove("Owner"); return g; })),
                    });
            }
            return null;
        }

        private JObject Register(IDictionary<string, string> p)
        {
            var users = (JArray)data["users"];
            if (string.IsNullOrEmpty(Get(p, "email")) || string.IsNullOrEmpty(Get(p, "passwordhash"))) return Code("InvalidOrMissingParameter");
            if (users.Any(u => string.Equals((string)u["Email"], Get(p, "email"), StringComparison.OrdinalIgnoreCase))) return Code("EmailAlreadyRegistered");
            string username = string.IsNullOrEmpty(Get(p, "username")) ? Get(p, "email").Split('@')[0] : Get(p, "username");
            if (users.Any(u => string.Equals((string)u["Username"], username, StringComparison.OrdinalIgnoreCase))) return Code("UserAlreadyRegistered");
            var user = new JObject
            {
                ["UserId"] = Guid.NewGuid().ToString(), ["Username"] = username, ["DisplayName"] = Get(p, "displayname") ?? username,
                ["Email"] = Get(p, "email"), ["PasswordHash"] = Get(p, "passwordhash"),
            };
            users.Add(user);
            return Ok(new JObject { ["User"] = SignIn(user) });
        }

        private JObject Login(IDictionary<string, string> p)
        {
            JObject user = data["users"].Cast<JObject>().FirstOrDefault(u => string.Equals((string)u["Username"], Get(p, "username"), StringComparison.OrdinalIgnoreCase));
            if (user == null || (string)user["PasswordHash"] != Get(p, "passwordhash")) return Code("InvalidCredentials");
            return Ok(new JObject { ["Entity"] = SignIn(user) });
        }

        private JObject SignIn(JObject user)
        {
            string token = Guid.NewGuid().ToString("N");
            tokens[token] = user;
            JObject shown = User(user);
            shown["Token"] = token;
            return shown;
        }

        private JObject FeaturedItem(IDictionary<string, string> p)
        {
            var featured = (JObject)Featured().FirstOrDefault(f => (string)f["EntityId"] == Get(p, "entityid"));
            if (featured == null) return null;
            JObject result = Ok(Metadata(featured));
            if (featured["App"] != null) result["App"] = Find("apps", "AppID")((string)featured["App"]);
            if (featured["AppList"] != null) result["AppList"] = List(Find("lists", "AppListId")((string)featured["AppList"]), null);
            if (featured["User"] != null) result["User"] = User(Find("users", "UserId")((string)featured["User"]));
            foreach (var size in new[] { "Small", "Square", "Wide", "LockScreen" })
            {
                string url = new Uri(Address, "images/" + (string)featured[size]).ToString();
                result[size == "LockScreen" ? "LockScreenUrls" : "MainTile" + size + "Urls"] = new JObject { ["WVGA"] = url, ["WXGA"] = url, ["HD720p"] = url };
            }
            return result;
        }

        private JObject Search(IDictionary<string, string> p, JObject user)
        {
            string keyword = Get(p, "keyword") ?? string.Empty;
            Func<JToken, string, bool> matches = (o, name) => ((string)o[name] ?? string.Empty).IndexOf(keyword, StringComparison.OrdinalIgnoreCase) >= 0;
            List<JToken> apps = data["apps"].Where(a => matches(a, "Title")).ToList();
            List<JToken> lists = data["lists"].Where(l => matches(l, "Title")).ToList();
            List<JToken> users = data["users"].Where(u => matches(u, "Username") || matches(u, "DisplayName")).ToList();
            return Ok(new JObject
            {
                ["Applications"] = new JArray(new JObject { ["Platform"] = "WP8", ["TotalCount"] = apps.Count, ["Items"] = new JArray(apps) }),
                ["AppLists"] = new JObject { ["TotalCount"] = lists.Count, ["Items"] = new JArray(lists.Select(l => List((JObject)l, user))) },
                ["Users"] = new JObject { ["TotalCount"] = users.Count, ["Items"] = new JArray(users.Select(u => User((JObject)u))) },
            });
        }

        private JObject Comments(IDictionary<string, string> p)
        {
            JObject list = Find("lists", "AppListId")(Get(p, "applistid"));
            JToken item = list == null ? null : list["Apps"].FirstOrDefault(i => Same(i["AppListItemId"], Get(p, "applistitemid")));
            if (item == null) return null;
            return Ok(new JObject { ["Items"] = new JArray(item["Comments"].Select(c => Comment((JObject)c))) });
        }

        // A notification for the list's owner about what another user did.
        private void Notify(JObject list, JObject actor, string eventType, string member, JObject content)
        {
            if ((string)list["Publisher"] == (string)actor["UserId"]) return;
            if (content[member == "CommentNotificationItem" ? "Comments" : "Users"] == null)
                content["Users"] = new JArray(new JObject { ["Date"] = DateTime.UtcNow, ["IsNew"] = true, ["Item"] = User(actor) });
            notifications.Add(new JObject
            {
                ["Owner"] = list["Publisher"], ["EventType"] = eventType, ["Date"] = DateTime.UtcNow, ["IsNew"] = true, ["ItemCount"] = 1, [member] = content,
            });
        }

        private JObject List(JObject list, JObject viewer)
        {
            JObject shown = Without(list, "Apps", "Followers");
            shown["Publisher"] = User(Find("users", "UserId")((string)list["Publisher"]));
            shown["Apps"] = new JArray(list["Apps"].Select(i => Item((JObject)i, list, viewer)));
            shown["AppsCount"] = list["Apps"].Count();
            shown["FollowersCount"] = list["Followers"].Count();
            shown["_Followed"] = viewer != null && list["Followers"].Any(u => (string)u == (string)viewer["UserId"]);
            return shown;
        }

        private JObject Item(JObject item, JObject list, JObject viewer)
        {
            JObject shown = Without(item, "AppId", "LikedBy", "Comments");
            shown["Application"] = Find("apps", "AppID")((string)item["AppId"]);
            shown["Order"] = list["Apps"].ToList().IndexOf(item);
            shown["AppListId"] = list["AppListId"];
            shown["AppListTitle"] = list["Title"];
            shown["Publisher"] = User(Find("users", "UserId")((string)list["Publisher"]));
            shown["LikesCount"] = item["LikedBy"].Count();
            shown["CommentsCount"] = item["Comments"].Count();
            shown["IsLiked"] = viewer != null && item["LikedBy"].Any(u => (string)u == (string)viewer["UserId"]);
            return shown;
        }

        private JObject Comment(JObject comment)
        {
            JObject shown = (JObject)comment.DeepClone();
            shown["Sender"] = User(Find("users", "UserId")((string)comment["Sender"]));
            return shown;
        }

        private static JObject User(JObject user)
        {
            return Without(user, "Email", "PasswordHash");
        }

        private static JObject Metadata(JObject featured)
        {
            return new JObject { ["EntityId"] = featured["EntityId"], ["UpdateDate"] = featured["UpdateDate"] };
        }

        private IEnumerable<JToken> Featured()
        {
            return data["featured"];
        }

        private Func<string, JObject> Find(string collection, string idName)
        {
            return id => data[collection].Cast<JObject>().FirstOrDefault(o => Same(o[idName], id));
        }

        private static bool Owns(JObject list, JObject user)
        {
            return (string)list["Publisher"] == (string)user["UserId"];
        }

        private static bool Same(JToken id, string other)
        {
            return id != null && other != null && string.Equals((string)id, other, StringComparison.OrdinalIgnoreCase);
        }

        private static JObject Without(JObject o, params string[] names)
        {
            var copy = (JObject)o.DeepClone();
            foreach (string name in names) copy.Remove(name);
            return copy;
        }

        private static string Get(IDictionary<string, string> p, string name)
        {
            string value;
            return p.TryGetValue(name, out value) && value != string.Empty ? value : null;
        }

        // The values of name[0], name[1], ... in order.
        private static IEnumerable<string> Indexed(IDictionary<string, string> p, string name)
        {
            for (int i = 0; p.ContainsKey(name + "[" + i + "]"); i++) yield return p[name + "[" + i + "]"];
        }

        private static JObject Ok(JObject result)
        {
            result.AddFirst(new JProperty("ResultCode", "Success"));
            return result;
        }

        private static JObject Code(string code)
        {
            return new JObject { ["ResultCode"] = code };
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
            using (HttpListenerResponse response = context.Response)
            {
                // One call a connection, so a client never sends a call on a connection the server has let go.
                response.KeepAlive = false;
                string[] segments = context.Request.Url.AbsolutePath.Trim('/').Split('/');
                string call = segments.Length < 2 ? string.Empty : segments[segments.Length - 2] + "/" + segments[segments.Length - 1];
                lock (requests) requests.Add(call);
                byte[] body;
                if (segments.Length >= 2 && segments[segments.Length - 2] == "images" && data["images"][segments[segments.Length - 1]] != null)
                {
                    response.ContentType = "image/png";
                    body = Convert.FromBase64String((string)data["images"][segments[segments.Length - 1]]);
                }
                else
                {
                    var parameters = new Dictionary<string, string>();
                    foreach (string key in context.Request.QueryString.AllKeys.Where(k => k != null))
                        parameters[key.ToLowerInvariant()] = context.Request.QueryString[key];
                    if (context.Request.HasEntityBody)
                        using (var reader = new StreamReader(context.Request.InputStream, Encoding.UTF8))
                            Flatten(JToken.Parse(reader.ReadToEnd()), string.Empty, parameters);
                    KeyValuePair<int, string> answer = Answer(call, parameters);
                    response.StatusCode = answer.Key;
                    response.ContentType = "application/json";
                    body = Encoding.UTF8.GetBytes(answer.Value);
                }
                response.ContentLength64 = body.Length;
                response.OutputStream.Write(body, 0, body.Length);
            }
        }

        // A JSON body's members as parameters: {"AppListId": "a", "ItemIds": ["x"]} gives applistid=a, itemids[0]=x.
        private static void Flatten(JToken token, string name, IDictionary<string, string> parameters)
        {
            if (token is JObject)
                foreach (JProperty property in ((JObject)token).Properties())
                    Flatten(property.Value, property.Name.ToLowerInvariant(), parameters);
            else if (token is JArray)
                for (int i = 0; i < ((JArray)token).Count; i++)
                    Flatten(token[i], name + "[" + i + "]", parameters);
            else if (token.Type != JTokenType.Null && !parameters.ContainsKey(name))
                parameters[name] = (string)token;
        }

        public void Dispose()
        {
            listener.Close();
        }
    }
}
