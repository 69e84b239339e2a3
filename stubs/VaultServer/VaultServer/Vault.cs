// Replaces the vault service that 044's ServerRequest posts to: each request is a form field "data" holding the
// JSON request; the reply is JSON with result "success" or "fail" (and result_code, message). Its data, kept in
// memory, is a JSON object: { "<email>": { "auth_response": "...", "records": [ { "id", "title", "secret1",
// "secret2", "link", "notes", "folder" }, ... ] }, ... }.
// Commands: login (email, auth_response: gives a session_token), get (id), new (title, secret1, secret2, link,
// notes, folder: gives the record's id), edit (id and those fields); the last three take the session_token.
using System;
using System.Linq;
using System.Net;
using System.Text;
using System.Threading.Tasks;
using Newtonsoft.Json.Linq;

namespace VaultServer
{
    public sealed class Vault : IDisposable
    {
        private static readonly string[] RecordFields = { "title", "secret1", "secret2", "link", "notes", "folder" };

        private readonly JObject accounts;
        private readonly HttpListener listener = new HttpListener();

        public Vault(string json, int port)
        {
            accounts = JObject.Parse(json);
            if (port == 0)
            {
                var probe = new System.Net.Sockets.TcpListener(IPAddress.Loopback, 0);
                probe.Start();
                port = ((IPEndPoint)probe.LocalEndpoint).Port;
                probe.Stop();
            }
            Address = "http://127.0.0.1:" + port + "/";
            listener.Prefixes.Add(Address);
            listener.Start();
            Task.Run(Serve);
        }

        public string Address { get; private set; }

        private async Task Serve()
        {
            while (listener.IsListening)
            {
                HttpListenerContext context;
                try { context = await listener.GetContextAsync(); } catch { return; }
                string body = new System.IO.StreamReader(context.Request.InputStream).ReadToEnd();
                string data = body.StartsWith("data=") ? WebUtility.UrlDecode(body.Substring(5)) : body;
                byte[] reply = Encoding.UTF8.GetBytes(Answer(JObject.Parse(data)).ToString());
                context.Response.ContentType = "application/json";
                context.Response.OutputStream.Write(reply, 0, reply.Length);
                context.Response.Close();
            }
        }

        /// <summary>The reply to one request.</summary>
        public JObject Answer(JObject request)
        {
            lock (accounts)
            {
                string command = (string)request["command"];
                if (command == "login")
                {
                    JObject account = accounts[(string)request["email"] ?? ""] as JObject;
                    if (account == null || (string)account["auth_response"] != (string)request["auth_response"])
                        return Fail("auth_failed", "Incorrect email or password.");
                    account["session_token"] = Guid.NewGuid().ToString("N");
                    return new JObject { ["result"] = "success", ["session_token"] = account["session_token"] };
                }
                JObject user = accounts.Properties().Select(p => p.Value as JObject)
                    .FirstOrDefault(a => a != null && request["session_token"] != null && (string)a["session_token"] == (string)request["session_token"]);
                if (user == null) return Fail("auth_failed", "Not logged in.");
                JArray records = (JArray)(user["records"] ?? (user["records"] = new JArray()));
                JObject record = records.OfType<JObject>().FirstOrDefault(r => (int)r["id"] == ((int?)request["id"] ?? 0));
                switch (command)
                {
                    case "get":
                        return record == null ? Fail("no_record", "No such record.") : new JObject { ["result"] = "success", ["password"] = record };
                    case "new":
                        record = new JObject { ["id"] = records.OfType<JObject>().Select(r => (int)r["id"]).DefaultIfEmpty(0).Max() + 1 };
                        records.Add(record);
                        CopyFields(request, record);
                        return new JObject { ["result"] = "success", ["id"] = record["id"] };
                    case "edit":
                        if (record == null) return Fail("no_record", "No such record.");
                        CopyFields(request, record);
                        return new JObject { ["result"] = "success", ["id"] = record["id"] };
                }
                return Fail("unknown_command", "Unknown command " + command + ".");
            }
        }

        private static void CopyFields(JObject request, JObject record)
        {
            foreach (string field in RecordFields)
                if (request[field] != null) record[field] = request[field];
        }

        private static JObject Fail(string code, string message)
        {
            return new JObject { ["result"] = "fail", ["result_code"] = code, ["message"] = message };
        }

        public void Dispose()
        {
            listener.Close();
        }
    }
}
