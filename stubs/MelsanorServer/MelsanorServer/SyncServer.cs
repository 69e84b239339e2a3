// Replaces the cloud sync service that the sync client (106, EvvoLor) calls. It answers HTTP on
// 127.0.0.1 and keeps each user's objects in its own data file, a JSON object
//   { "<user id>": { "<model>": [ {object}, ... ] } }
// each object with its "id" and "lastModified" (the service's time in ms of its last change: the
// service sets it on every change, and the client's objects always carry one), written back after
// every change. The user is the X-MELSANOR-User-ID header; a request without it,
// or without a bearer token, is 401. Paths below the root:
//   POST <model> (one object) and POST <model>/batch (a list): stores them with their id (a new one when
//     they have none or it is taken), the user as
//     creatorId and the service time as lastModified; answers them.
//   GET <model>?since=&offset=&limit=[&deleted=true] answers {"timestamp": now, "items": [...]}: the
//     objects changed after since (deleted ones too when since > 0 or deleted=true), oldest first.
//   GET|PUT|DELETE <model>/<id>: one object; PUT replaces its fields, DELETE removes it.
//   DELETE <model>: all the user's objects of that model.
//   PUT|DELETE collection/<collection id>/<model>/<id>: adds to or removes from the object's
//     "collections" list. Anything else is 404.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Text.Json.Nodes;
using System.Threading;
using System.Threading.Tasks;

namespace MelsanorServer
{
    public sealed class SyncServer : IDisposable
    {
        private readonly string dataFile;
        private readonly JsonObject data;
        private readonly HttpListener listener = new HttpListener();
        private long lastTime;

        public SyncServer(string dataFile, int port = 0)
        {
            this.dataFile = dataFile;
            data = File.Exists(dataFile) && new FileInfo(dataFile).Length > 0
                ? (JsonObject)JsonNode.Parse(File.ReadAllText(dataFile)) : new JsonObject();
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

        /// <summary>The service's root, e.g. http://127.0.0.1:5123/.</summary>
        public Uri Address { get; private set; }

        /// <summary>The user's stored objects of a model (a copy).</summary>
        public JsonArray Objects(string user, string model)
        {
            lock (data) return (JsonArray)Models(user)[model]?.DeepClone() ?? new JsonArray();
        }

        private async Task Serve()
        {
            while (listener.IsListening)
            {
                HttpListenerContext ctx;
                try { ctx = await listener.GetContextAsync(); } catch { return; }
                _ = Task.Run(() => Handle(ctx));
            }
        }

        private void Handle(HttpListenerContext ctx)
        {
            int status;
            string body;
            try
            {
                string user = ctx.Request.Headers["X-MELSANOR-User-ID"];
                string auth = ctx.Request.Headers["Authorization"];
                string input = new StreamReader(ctx.Request.InputStream, Encoding.UTF8).ReadToEnd();
                if (string.IsNullOrEmpty(user) || auth == null || !auth.StartsWith("Bearer "))
                {
                    status = 401;
                    body = Error("401", "not signed in");
                }
                else
                {
                    string[] path = ctx.Request.Url.AbsolutePath.Trim('/').Split('/').Select(Uri.UnescapeDataString).ToArray();
                    lock (data)
                        status = Answer(user, ctx.Request.HttpMethod, path, ctx.Request.QueryString, input, out body);
                }
            }
            catch (Exception e)
            {
                status = 400;
                body = Error("400", e.Message);
            }
            byte[] bytes = Encoding.UTF8.GetBytes(body);
            ctx.Response.StatusCode = status;
            ctx.Response.ContentType = "application/json";
            ctx.Response.OutputStream.Write(bytes, 0, bytes.Length);
            ctx.Response.Close();
        }

        private int Answer(string user, string method, string[] path, System.Collections.Specialized.NameValueCollection query, string input, out string body)
        {
            body = Error("404", "not found");
            if (path.Length == 4 && path[0] == "collection" && (method == "PUT" || method == "DELETE"))
            {
                JsonObject member = Find(user, path[2], path[3]);
                if (member == null) return 404;
                var collections = member["collections"] as JsonArray ?? new JsonArray();
                var kept = new JsonArray(collections.Select(c => c.GetValue<string>()).Where(c => c != path[1]).Select(c => (JsonNode)c).ToArray());
                if (method == "PUT") kept.Add(path[1]);
                member["collections"] = kept;
                Touch(member);
                body = member.ToJsonString();
                return 200;
            }
            if (path.Length == 1 && method == "GET")
            {
                long since = long.Parse(query["since"] ?? "0");
                int offset = int.Parse(query["offset"] ?? "0");
                int limit = int.Parse(query["limit"] ?? "0");
                bool withDeleted = since > 0 || query["deleted"] == "true";
                var items = List(user, path[0]).OfType<JsonObject>()
                    .Where(o => o["lastModified"].GetValue<long>() > since && (withDeleted || !IsDeleted(o)))
                    .OrderBy(o => o["lastModified"].GetValue<long>()).Skip(offset);
                if (limit > 0) items = items.Take(limit);
                body = new JsonObject { ["timestamp"] = Now(), ["items"] = new JsonArray(items.Select(o => o.DeepClone()).ToArray()) }.ToJsonString();
                return 200;
            }
            if (path.Length == 1 && method == "POST")
            {
                body = Create(user, path[0], (JsonObject)JsonNode.Parse(input)).ToJsonString();
                return 201;
            }
            if (path.Length == 2 && path[1] == "batch" && method == "POST")
            {
                body = new JsonArray(((JsonArray)JsonNode.Parse(input)).Select(o => (JsonNode)Create(user, path[0], (JsonObject)o.DeepClone()).DeepClone()).ToArray()).ToJsonString();
                return 201;
            }
            if (path.Length == 1 && method == "DELETE")
            {
                Models(user).Remove(path[0]);
                Save();
                body = "{}";
                return 200;
            }
            if (path.Length != 2)
                return 404;
            JsonObject stored = Find(user, path[0], path[1]);
            if (stored == null)
                return 404;
            if (method == "PUT")
            {
                foreach (var field in ((JsonObject)JsonNode.Parse(input)).ToList())
                    if (field.Key != "id" && field.Key != "creatorId" && field.Key != "lastModified")
                        stored[field.Key] = field.Value?.DeepClone();
                Touch(stored);
            }
            else if (method == "DELETE")
            {
                List(user, path[0]).Remove(stored);
                Save();
                body = "{}";
                return 200;
            }
            else if (method != "GET")
                return 405;
            body = stored.ToJsonString();
            return 200;
        }

        private JsonObject Create(string user, string model, JsonObject obj)
        {
            if (obj["id"] == null || Find(user, model, (string)obj["id"]) != null)
                obj["id"] = Guid.NewGuid().ToString("N");
            obj["creatorId"] = user;
            List(user, model).Add(obj);
            Touch(obj);
            return obj;
        }

        private void Touch(JsonObject obj)
        {
            obj["lastModified"] = Now();
            Save();
        }

        private long Now()
        {
            lastTime = Math.Max(lastTime + 1, DateTimeOffset.UtcNow.ToUnixTimeMilliseconds());
            return lastTime;
        }

        private static bool IsDeleted(JsonObject o)
        {
            return o["deleted"] != null && o["deleted"].GetValue<bool>();
        }

        private JsonObject Models(string user)
        {
            if (!(data[user] is JsonObject models))
                data[user] = models = new JsonObject();
            return models;
        }

        private JsonArray List(string user, string model)
        {
            var models = Models(user);
            if (!(models[model] is JsonArray list))
                models[model] = list = new JsonArray();
            return list;
        }

        private JsonObject Find(string user, string model, string id)
        {
            return List(user, model).OfType<JsonObject>().FirstOrDefault(o => (string)o["id"] == id);
        }

        private void Save()
        {
            File.WriteAllText(dataFile, data.ToJsonString());
        }

        private static string Error(string code, string message)
        {
            return new JsonObject { ["errorCode"] = code, ["errorMessage"] = message }.ToJsonString();
        }

        public void Dispose()
        {
            listener.Close();
        }
    }
}
