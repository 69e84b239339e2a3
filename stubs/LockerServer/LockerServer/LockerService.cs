// Replaces the locker service (identity, session, content, search, upload and download, sharing,
// subscription and client properties) for 007-009: answers HTTP on 127.0.0.1 with the XML and JSON the
// operations parse, from its own data, a JSON object:
//   { "properties": { "<name>": "<value>", ... },            served by GET /app/properties
//     "accounts": [ { "user": "anna", "token": "<ATS token>", "quota": <bytes>,
//                     "subscription": { "offerId", "offerName", "quota": <bytes>, "price": <number>, "status", "changePlan" },
//                     "folders": [ { "id": 1, "name": "...", "description": "..." } ],
//                     "files": [ { "id": 2, "folder": 1, "name": "...", "mimeType": "...", "content": "<base64>" } ],
//                     "shares": [ ... kept by the service ] } ] }
// Signing in: POST tguard/session with the account's token (else error 201) sets the identity cookie, with
// which GET app/initiateSession sets the locker session cookie that the content, share and subscription
// calls need (else 401). Uploads carry an upload token from GET service/upload/1; the chunked upload
// refuses a chunk that does not start where the last ended (416) and a file beyond the quota (507, 125).
// Quotas, prices and the folders' and files' ids are JSON numbers, the rest strings. Ids count up over all accounts. Changes are written back to the data file when one is given.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Text.Json;
using System.Threading;
using System.Xml.Linq;

namespace LockerServer
{
    public sealed class LockerService : IDisposable
    {
        private static readonly JsonSerializerOptions JsonOptions = new JsonSerializerOptions { PropertyNamingPolicy = JsonNamingPolicy.CamelCase, WriteIndented = true };

        private readonly object sync = new object();
        private readonly Data data;
        private readonly string saveTo;
        private readonly HttpListener listener = new HttpListener();
        private readonly List<string> requests = new List<string>();
        private readonly Dictionary<string, Account> identitySessions = new Dictionary<string, Account>();
        private readonly Dictionary<string, Account> lockerSessions = new Dictionary<string, Account>();
        private readonly Dictionary<string, Account> uploadTokens = new Dictionary<string, Account>();
        private readonly Dictionary<string, PartialUpload> partialUploads = new Dictionary<string, PartialUpload>();

        public LockerService(string json, int port = 0, string saveTo = null)
        {
            data = JsonSerializer.Deserialize<Data>(json, JsonOptions);
            this.saveTo = saveTo;
            if (port == 0)
            {
                var probe = new TcpListener(IPAddress.Loopback, 0);
                probe.Start();
                port = ((IPEndPoint)probe.LocalEndpoint).Port;
                probe.Stop();
            }
            Address = new Uri("http://127.0.0.1:" + port + "/");
            listener.Prefixes.Add(Address.AbsoluteUri);
            listener.Start();
            new Thread(Serve) { IsBackground = true, Name = "LockerServer" }.Start();
        }

        /// <summary>The service's address, e.g. http://127.0.0.1:5400/ (the value for LOCKER_SERVER).</summary>
        public Uri Address { get; private set; }

        /// <summary>Raised with "METHOD path status" after each request.</summary>
        public event Action<string> Requested;

        /// <summary>The requests so far, as "METHOD path status".</summary>
        public IList<string> Requests
        {
            get { lock (requests) return requests.ToArray(); }
        }

        /// <summary>The files an account holds now.</summary>
        public IList<FileData> Files(string user)
        {
            lock (sync) return data.Accounts.First(a => a.User == user).Files.ToArray();
        }

        private void Serve()
        {
            while (listener.IsListening)
            {
                HttpListenerContext context;
                try { context = listener.GetContext(); }
                catch (Exception) { return; }
                ThreadPool.QueueUserWorkItem(_ => Handle(context));
            }
        }

        private void Handle(HttpListenerContext context)
        {
            var reply = new Reply(context.Response);
            try
            {
                byte[] body;
                using (var buffer = new MemoryStream())
                {
                    context.Request.InputStream.CopyTo(buffer);
                    body = buffer.ToArray();
                }
                lock (sync) Answer(context.Request, body, reply);
            }
            catch (Exception e)
            {
                reply.Error(500, "500", e.Message);
            }
            var line = context.Request.HttpMethod + " " + context.Request.Url.AbsolutePath + " " + reply.Status;
            lock (requests) requests.Add(line);
            var handler = Requested;
            if (handler != null) handler(line);
            reply.Send();
        }

        private void Answer(HttpListenerRequest request, byte[] body, Reply reply)
        {
            var method = request.HttpMethod;
            var path = request.Url.AbsolutePath.Trim('/').Split('/');
            var route = string.Join("/", path);

            if (method == "GET" && route == "app/properties")
            {
                reply.Xml(new XElement("clientProperties",
                    new XElement("totalCount", data.Properties.Count),
                    new XElement("properties", data.Properties.Select(p => new XElement("property", new XElement("name", p.Key), new XElement("value", p.Value))))));
                return;
            }
            if (method == "POST" && route == "tguard/session")
            {
                var form = Form(body);
                string token;
                var account = form.TryGetValue("atsToken", out token) ? data.Accounts.FirstOrDefault(a => a.Token == token) : null;
                if (account == null)
                {
                    reply.Error(401, "201", "Sign-in failed");
                    return;
                }
                reply.Cookie("tguard", NewSession(identitySessions, account));
                reply.Xml(Status("0", "OK"));
                return;
            }
            if (method == "GET" && route == "app/initiateSession")
            {
                var account = SessionAccount(request, "tguard", identitySessions);
                if (account == null)
                {
                    reply.Error(401, "401", "No identity session");
                    return;
                }
                reply.Cookie("locker", NewSession(lockerSessions, account));
                reply.Xml(Status("0", "OK"));
                return;
            }
            if (path.Length > 2 && path[0] == "data" && path[1] == "1_0_0" && path[2] != "download")
            {
                AnswerUpload(request, method, path, body, reply);
                return;
            }

            var user = SessionAccount(request, "locker", lockerSessions);
            if (user == null)
            {
                reply.Error(401, "401", "Not signed in");
                return;
            }
            if (method == "GET" && route == "service/content/1/account")
                reply.Xml(new XElement("account", new XElement("quota", user.Quota), new XElement("usage", Usage(user))));
            else if (method == "GET" && route == "service/content/1/folders")
                reply.Xml(Page("folders", user.Folders.Select(f => new Listed(f.Id, f.Name, f.Created, 0, FolderXml(f))), request));
            else if (method == "POST" && route == "service/content/1/folders")
                reply.Xml(FolderXml(CreateFolder(user, XElement.Parse(Encoding.UTF8.GetString(body)))));
            else if (method == "GET" && path.Length == 5 && route.StartsWith("service/content/1/folders/"))
                reply.Xml(FileList(user, user.Files.Where(f => f.Folder.ToString() == path[4]), request));
            else if (method == "GET" && route == "service/content/1/files")
                reply.Xml(FileList(user, user.Files, request));
            else if (method == "GET" && route == "service/search/1/files")
                reply.Xml(FileList(user, user.Files.Where(f => f.Name.IndexOf(request.QueryString["query"] ?? "", StringComparison.OrdinalIgnoreCase) >= 0), request));
            else if (method == "GET" && route == "service/upload/1")
                reply.Xml(new XElement("uploadToken", new XElement("token", NewSession(uploadTokens, user)), new XElement("ttl", request.QueryString["ttl"] ?? "1800")));
            else if (method == "GET" && path.Length == 4 && route.StartsWith("data/1_0_0/download/"))
                Download(user, path[3], request, reply);
            else if (method == "POST" && (route == "service/share/1/email" || route == "service/share/1/sns"))
                reply.Xml(ShareXml(user, Share(user, XElement.Parse(Encoding.UTF8.GetString(body)))));
            else if (method == "GET" && route == "service/share/1/shareHistory/from/ALL")
                ShareHistory(user, request, reply);
            else if (method == "GET" && route == "service/subscription/1/currentsubscription" && user.Subscription != null)
                reply.Xml(SubscriptionXml(user));
            else
                reply.Error(404, "115", "Not found");
        }

        // ---- uploads ----

        private void AnswerUpload(HttpListenerRequest request, string method, string[] path, byte[] body, Reply reply)
        {
            Account user;
            var token = request.Headers["X-Upload-Token"];
            if (token == null || !uploadTokens.TryGetValue(token, out user))
            {
                reply.Error(401, "138", "Upload token missing");
                return;
            }
            if (path.Length != 4)
            {
                reply.Error(404, "115", "Not found");
                return;
            }
            var name = Uri.UnescapeDataString(path[3]);
            if (method == "PUT" && path[2] == "upload")
            {
                if (Usage(user) + body.Length > user.Quota)
                {
                    reply.Error(507, "125", "Upload quota exceeded");
                    return;
                }
                Stored(reply, AddFile(user, name, request.ContentType, body));
                reply.Status = 201;
            }
            else if (method == "POST" && path[2] == "upload_partial")
            {
                long length;
                long.TryParse(request.QueryString["length"], out length);
                if (Usage(user) + length > user.Quota)
                {
                    reply.Error(507, "125", "Upload quota exceeded");
                    return;
                }
                var id = Guid.NewGuid().ToString("N");
                partialUploads[id] = new PartialUpload { Account = user, Name = name, Length = length };
                reply.Header("upload-id", id);
                reply.Status = 201;
            }
            else if (path[2] == "upload_partial" && partialUploads.ContainsKey(path[3]))
            {
                var upload = partialUploads[path[3]];
                if (upload.Account != user)
                {
                    reply.Error(401, "138", "Upload token missing");
                }
                else if (method == "GET")
                {
                    reply.Json("{\"bytes\":" + upload.Received.Length + "}");
                }
                else if (method == "PUT")
                {
                    AddChunk(upload, path[3], request, body, reply);
                }
            }
            else
            {
                reply.Error(404, "115", "Not found");
            }
        }

        /// <summary>Content-Range "bytes first-last/total": the chunk must start where the last ended.</summary>
        private void AddChunk(PartialUpload upload, string id, HttpListenerRequest request, byte[] body, Reply reply)
        {
            var range = (request.Headers["Content-Range"] ?? "").Replace("bytes ", "").Split('-', '/');
            long first;
            if (range.Length != 3 || !long.TryParse(range[0], out first) || first != upload.Received.Length || first + body.Length > upload.Length)
            {
                reply.Error(416, "148", "Bad range: the upload holds " + upload.Received.Length + " bytes");
                return;
            }
            upload.Received.Write(body, 0, body.Length);
            reply.Status = 204;
            if (upload.Received.Length == upload.Length)
            {
                partialUploads.Remove(id);
                Stored(reply, AddFile(upload.Account, upload.Name, request.ContentType, upload.Received.ToArray()));
            }
        }

        private void Stored(Reply reply, FileData file)
        {
            reply.Header("content-id", file.Id.ToString());
            reply.Header("etag", "\"" + file.Id + "-1\"");
            reply.Header("version-id", "1");
        }

        private FileData AddFile(Account user, string name, string mimeType, byte[] content)
        {
            var file = new FileData { Id = NextId(), Name = name, MimeType = string.IsNullOrEmpty(mimeType) ? "application/octet-stream" : mimeType, Content = Convert.ToBase64String(content), Created = DateTime.UtcNow };
            user.Files.Add(file);
            Save();
            return file;
        }

        private void Download(Account user, string id, HttpListenerRequest request, Reply reply)
        {
            var file = user.Files.FirstOrDefault(f => f.Id.ToString() == id);
            if (file == null)
            {
                reply.Error(404, "115", "Not found");
                return;
            }
            var content = Convert.FromBase64String(file.Content);
            var range = (request.Headers["Range"] ?? "").Replace("bytes=", "").Split('-');
            long first, last;
            if (range.Length == 2 && long.TryParse(range[0], out first) && long.TryParse(range[1], out last))
            {
                if (first >= content.Length || last < first)
                {
                    reply.Error(416, "148", "Bad range");
                    return;
                }
                last = Math.Min(last, content.Length - 1);
                reply.Header("Content-Range", "bytes " + first + "-" + last + "/" + content.Length);
                content = content.Skip((int)first).Take((int)(last - first + 1)).ToArray();
                reply.Status = 206;
            }
            Stored(reply, file);
            reply.Bytes(file.MimeType, content);
        }

        // ---- content ----

        private FolderData CreateFolder(Account user, XElement folder)
        {
            var created = new FolderData { Id = NextId(), Name = (string)folder.Element("name"), Description = (string)folder.Element("description"), Created = DateTime.UtcNow };
            user.Folders.Add(created);
            Save();
            return created;
        }

        private XElement FileList(Account user, IEnumerable<FileData> files, HttpListenerRequest request)
        {
            return Page("files", files.Select(f => new Listed(f.Id, f.Name, f.Created, f.Size, FileXml(f))), request);
        }

        /// <summary>limit items from marker (an offset), in sort (name, creationdate, contentsize) and order (asc, dsc).</summary>
        private static XElement Page(string root, IEnumerable<Listed> entries, HttpListenerRequest request)
        {
            int limit, marker;
            var all = entries.ToList();
            Func<Listed, object> key = request.QueryString["sort"] == "name" ? (Func<Listed, object>)(e => e.Name)
                : request.QueryString["sort"] == "creationdate" ? e => e.Created
                : request.QueryString["sort"] == "contentsize" ? e => e.Size
                : e => e.Id;
            all = (request.QueryString["order"] == "dsc" ? all.OrderByDescending(key) : all.OrderBy(key)).ToList();
            var page = all.Skip(int.TryParse(request.QueryString["marker"], out marker) ? marker : 0)
                .Take(int.TryParse(request.QueryString["limit"], out limit) ? limit : int.MaxValue).ToList();
            return new XElement(root, new XElement("count", page.Count), new XElement("total", all.Count), page.Select(e => e.Xml));
        }

        private static XElement FolderXml(FolderData folder)
        {
            return new XElement("folder", new XElement("id", folder.Id), new XElement("name", folder.Name),
                new XElement("creationDate", folder.Created.ToString("o")), new XElement("description", folder.Description ?? ""));
        }

        private XElement FileXml(FileData file)
        {
            return new XElement("file", new XElement("id", file.Id), new XElement("name", file.Name),
                new XElement("creationDate", file.Created.ToString("o")), new XElement("mimeType", file.MimeType),
                new XElement("contentSize", file.Size), new XElement("url", Address + "data/1_0_0/download/" + file.Id));
        }

        private static long Usage(Account user)
        {
            return user.Files.Sum(f => f.Size);
        }

        // ---- sharing and subscription ----

        private ShareData Share(Account user, XElement share)
        {
            var shared = new ShareData
            {
                Id = NextId(),
                Code = Guid.NewGuid().ToString("N").Substring(0, 8),
                RecipientType = (string)share.Element("recipientType"),
                Message = (string)share.Element("shareMessage"),
                Time = DateTimeOffset.UtcNow.ToUnixTimeMilliseconds(),
                Emails = share.Descendants("recipientEmail").Select(e => e.Value).ToList(),
                Files = share.Element("content").Elements().Where(e => e.Name == "files" || e.Name == "media").Select(e => long.Parse(e.Value)).ToList(),
            };
            user.Shares.Add(shared);
            Save();
            return shared;
        }

        private XElement ShareXml(Account user, ShareData share)
        {
            return new XElement("shareHistory",
                new XElement("content", new XElement("files", user.Files.Where(f => share.Files.Contains(f.Id)).Select(FileXml))),
                new XElement("recipientType", share.RecipientType), new XElement("shareCode", share.Code),
                new XElement("shareEventId", share.Id), new XElement("shareMessage", share.Message ?? ""),
                new XElement("shareTime", share.Time),
                new XElement("recipientEmails", share.Emails.Select(e => new XElement("recipientEmail", e))));
        }

        /// <summary>marker is the page number from 1, limit the page's size.</summary>
        private void ShareHistory(Account user, HttpListenerRequest request, Reply reply)
        {
            int limit, marker;
            limit = int.TryParse(request.QueryString["limit"], out limit) && limit > 0 ? limit : 10;
            marker = int.TryParse(request.QueryString["marker"], out marker) && marker > 0 ? marker : 1;
            var page = user.Shares.Skip((marker - 1) * limit).Take(limit).ToList();
            reply.Xml(new XElement("shareHistoryResponse", new XElement("count", page.Count), new XElement("total", user.Shares.Count),
                page.Select(s => ShareXml(user, s))));
        }

        private XElement SubscriptionXml(Account user)
        {
            var s = user.Subscription;
            return new XElement("getsubscription", new XElement("service", "locker"), new XElement("status", s.Status),
                new XElement("offerDetails", new XElement("offerId", s.OfferId), new XElement("offerName", s.OfferName),
                    new XElement("price", s.Price), new XElement("quota", s.Quota)),
                new XElement("currentStorage", Math.Round(Usage(user) / 1073741824.0, 3)), new XElement("changePlan", s.ChangePlan));
        }

        // ---- sessions and helpers ----

        private static string NewSession(Dictionary<string, Account> sessions, Account account)
        {
            var id = Guid.NewGuid().ToString("N");
            sessions[id] = account;
            return id;
        }

        private static Account SessionAccount(HttpListenerRequest request, string cookie, Dictionary<string, Account> sessions)
        {
            var value = request.Cookies[cookie];
            Account account;
            return value != null && sessions.TryGetValue(value.Value, out account) ? account : null;
        }

        private static Dictionary<string, string> Form(byte[] body)
        {
            return Encoding.UTF8.GetString(body).Split('&').Select(p => p.Split(new[] { '=' }, 2)).Where(p => p.Length == 2)
                .ToDictionary(p => Uri.UnescapeDataString(p[0]), p => Uri.UnescapeDataString(p[1].Replace('+', ' ')));
        }

        private static XElement Status(string code, string message)
        {
            return new XElement("response", new XElement("responseStatus", new XElement("statusCode", code), new XElement("statusMessage", message)));
        }

        private long NextId()
        {
            return data.Accounts.SelectMany(a => a.Folders.Select(f => f.Id).Concat(a.Files.Select(f => f.Id)).Concat(a.Shares.Select(s => s.Id)))
                .DefaultIfEmpty(0).Max() + 1;
        }

        private void Save()
        {
            if (saveTo != null) File.WriteAllText(saveTo, JsonSerializer.Serialize(data, JsonOptions));
        }

        public void Dispose()
        {
            listener.Close();
        }

        private sealed class Reply
        {
            private readonly HttpListenerResponse response;
            private byte[] body = new byte[0];
            private string contentType;

            public Reply(HttpListenerResponse response)
            {
                this.response = response;
                Status = 200;
            }

            public int Status { get; set; }

            public void Header(string name, string value) { response.Headers[name] = value; }

            public void Cookie(string name, string value) { response.Headers.Add("Set-Cookie", name + "=" + value + "; Path=/"); }

            public void Xml(XElement xml) { Bytes("application/xml", Encoding.UTF8.GetBytes(xml.ToString(SaveOptions.DisableFormatting))); }

            public void Json(string json) { Bytes("application/json", Encoding.UTF8.GetBytes(json)); }

            public void Bytes(string type, byte[] bytes)
            {
                contentType = type;
                body = bytes;
            }

            public void Error(int status, string code, string message)
            {
                Status = status;
                Xml(new XElement("error", new XElement("errorCode", code), new XElement("errorMsg", message)));
            }

            public void Send()
            {
                try
                {
                    response.StatusCode = Status;
                    if (contentType != null && Status != 204) response.ContentType = contentType;
                    if (Status != 204)
                    {
                        response.ContentLength64 = body.Length;
                        response.OutputStream.Write(body, 0, body.Length);
                    }
                    response.Close();
                }
                catch (Exception)
                {
                    response.Abort();
                }
            }
        }

        private sealed class PartialUpload
        {
            public Account Account;
            public string Name;
            public long Length;
            public readonly MemoryStream Received = new MemoryStream();
        }

        private sealed class Listed
        {
            public Listed(long id, string name, DateTime created, long size, XElement xml)
            {
                Id = id; Name = name; Created = created; Size = size; Xml = xml;
            }

            public long Id, Size;
            public string Name;
            public DateTime Created;
            public XElement Xml;
        }

        public sealed class Data
        {
            public Dictionary<string, string> Properties { get; set; } = new Dictionary<string, string>();
            public List<Account> Accounts { get; set; } = new List<Account>();
        }

        public sealed class Account
        {
            public string User { get; set; }
            public string Token { get; set; }
            public long Quota { get; set; }
            public SubscriptionData Subscription { get; set; }
            public List<FolderData> Folders { get; set; } = new List<FolderData>();
            public List<FileData> Files { get; set; } = new List<FileData>();
            public List<ShareData> Shares { get; set; } = new List<ShareData>();
        }

        public sealed class SubscriptionData
        {
            public string OfferId { get; set; }
            public string OfferName { get; set; }
            public long Quota { get; set; }
            public double Price { get; set; }
            public string Status { get; set; }
            public string ChangePlan { get; set; }
        }

        public sealed class FolderData
        {
            public long Id { get; set; }
            public string Name { get; set; }
            public string Description { get; set; }
            public DateTime Created { get; set; }
        }

        public sealed class FileData
        {
            public long Id { get; set; }
            public long Folder { get; set; }
            public string Name { get; set; }
            public string MimeType { get; set; }
            public string Content { get; set; }
            public DateTime Created { get; set; }

            [System.Text.Json.Serialization.JsonIgnore]
            public long Size
            {
                get { return string.IsNullOrEmpty(Content) ? 0 : Convert.FromBase64String(Content).Length; }
            }
        }

        public sealed class ShareData
        {
            public long Id { get; set; }
            public string Code { get; set; }
            public string RecipientType { get; set; }
            public string Message { get; set; }
            public long Time { get; set; }
            public List<string> Emails { get; set; } = new List<string>();
            public List<long> Files { get; set; } = new List<long>();
        }
    }
}
