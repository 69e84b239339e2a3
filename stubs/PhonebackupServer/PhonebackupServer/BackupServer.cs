// Replaces the phone backup's servers on 127.0.0.1, answering from its own data file (JSON), which it
// rewrites with each change:
//   { "terms": { "<LANGUAGE>": { "versionID": "...", "text": "..." } },
//     "subscribers": { "<IMSI>": { "activated": false, "refused": "<status>", "message": "..." } },
//     "backups": { "<account>": { "<contact name>": { "<field>": "<value>" } } } }
// POST soap: the subscription service's SOAP calls. The caller is the subscriber whose IMSI the operator's
// network puts in the X-IMSI header. isValidSubscriber answers whether it is activated; getTermsAndConditions
// gives the terms in the <language> asked for; initiateSubscriber activates it with the terms <versionID>,
// unless it is unknown or "refused" (then a SOAP fault with that status and message).
// POST sync: the sync engine's session, {"account","device","database","mode","items":[{"id","fields"}]}; the
// items are kept in the account's backup (mode 203 replaces it, 204 and 205 send nothing) and the answer is
// {"added","updated","items"}, items being the backed-up contacts that the phone did not send (none for modes
// 202 and 203).
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Text.Json.Nodes;
using System.Threading.Tasks;
using System.Xml.Linq;

namespace PhonebackupServer
{
    public sealed class BackupServer : IDisposable
    {
        private const string Common = "http://pat.ws.aab.ixnotia.com/webService/Common";
        private const string Envelope = "http://schemas.xmlsoap.org/soap/envelope/";
        private readonly string file;
        private readonly JsonObject data;
        private readonly HttpListener listener = new HttpListener();

        public BackupServer(string dataFile, int port = 0)
        {
            file = dataFile;
            data = JsonNode.Parse(File.ReadAllText(dataFile)).AsObject();
            if (port == 0)
            {
                TcpListener probe = new TcpListener(IPAddress.Loopback, 0);
                probe.Start();
                port = ((IPEndPoint)probe.LocalEndpoint).Port;
                probe.Stop();
            }
            Address = new Uri("http://127.0.0.1:" + port + "/");
            listener.Prefixes.Add(Address.ToString());
            listener.Start();
            Task.Run(Serve);
        }

        /// <summary>The servers' address, e.g. http://127.0.0.1:5390/ (soap and sync below it).</summary>
        public Uri Address { get; private set; }

        private async Task Serve()
        {
            while (listener.IsListening)
            {
                HttpListenerContext context;
                try { context = await listener.GetContextAsync(); }
                catch (Exception) { return; }
                string body = new StreamReader(context.Request.InputStream, Encoding.UTF8).ReadToEnd();
                KeyValuePair<int, string> answer;
                try
                {
                    lock (data)
                    {
                        string path = context.Request.Url.AbsolutePath.Trim('/');
                        answer = context.Request.HttpMethod != "POST" ? new KeyValuePair<int, string>(405, "")
                            : path == "soap" ? Soap(context.Request.Headers["X-IMSI"], body)
                            : path == "sync" ? Sync(body)
                            : new KeyValuePair<int, string>(404, "");
                        if (answer.Key == 200) File.WriteAllText(file, data.ToJsonString(new System.Text.Json.JsonSerializerOptions { WriteIndented = true }));
                    }
                }
                catch (Exception e) when (e is System.Text.Json.JsonException || e is System.Xml.XmlException || e is InvalidOperationException)
                {
                    answer = new KeyValuePair<int, string>(400, "");
                }
                byte[] bytes = Encoding.UTF8.GetBytes(answer.Value);
                context.Response.StatusCode = answer.Key;
                context.Response.ContentType = answer.Value.StartsWith("{") ? "application/json" : "text/xml;charset=UTF-8";
                context.Response.OutputStream.Write(bytes, 0, bytes.Length);
                context.Response.Close();
            }
        }

        private JsonObject Section(string name)
        {
            if (!(data[name] is JsonObject)) data[name] = new JsonObject();
            return data[name].AsObject();
        }

        // ---- the subscription service ----

        /// <summary>The status and SOAP answer to a call from the subscriber with this IMSI (null when the network gave none).</summary>
        public KeyValuePair<int, string> Soap(string imsi, string request)
        {
            XElement call = XDocument.Parse(request).Descendants(XName.Get("Body", Envelope)).Elements().First();
            JsonObject subscriber = imsi == null ? null : Section("subscribers")[imsi] as JsonObject;
            switch (call.Name.LocalName)
            {
                case "isValidSubscriber":
                    bool valid = subscriber != null && (bool?)subscriber["activated"] == true;
                    return Ok("<isValidSubscriberResponse xmlns=\"" + Common + "\"><result>" + (valid ? "true" : "false") + "</result></isValidSubscriberResponse>");
                case "getTermsAndConditions":
                    string language = (string)call.Descendants("language").FirstOrDefault() ?? "ENGLISH";
                    JsonObject terms = Section("terms")[language] as JsonObject;
                    if (terms == null) return Fault("10450", "No terms in " + language);
                    return Ok("<getTermsAndConditionsResponse xmlns=\"" + Common + "\"><terms><versionID>" + (string)terms["versionID"]
                        + "</versionID><lang>" + language + "</lang><text>" + System.Security.SecurityElement.Escape((string)terms["text"]) + "</text></terms></getTermsAndConditionsResponse>");
                case "initiateSubscriber":
                    if (subscriber == null) return Fault("10450", "The line is not a subscriber of this service");
                    if (subscriber["refused"] != null) return Fault((string)subscriber["refused"], (string)subscriber["message"] ?? "");
                    subscriber["activated"] = true;
                    subscriber["versionID"] = (string)call.Descendants("versionID").FirstOrDefault();
                    return Ok("<ns2:initiateSubscriberResponse xmlns:ns2=\"" + Common + "\"/>");
                default:
                    return Fault("10450", "Unknown call " + call.Name.LocalName);
            }
        }

        private static KeyValuePair<int, string> Ok(string body)
        {
            return new KeyValuePair<int, string>(200, "<S:Envelope xmlns:S=\"" + Envelope + "\"><S:Body>" + body + "</S:Body></S:Envelope>");
        }

        private static KeyValuePair<int, string> Fault(string status, string message)
        {
            return new KeyValuePair<int, string>(500, "<S:Envelope xmlns:S=\"" + Envelope + "\"><S:Body><S:Fault><faultcode>S:Server</faultcode><faultstring>"
                + System.Security.SecurityElement.Escape(message) + "</faultstring><detail><ns2:status xmlns:ns2=\"" + Common + "\">" + status
                + "</ns2:status><ns2:message xmlns:ns2=\"" + Common + "\">" + System.Security.SecurityElement.Escape(message)
                + "</ns2:message></detail></S:Fault></S:Body></S:Envelope>");
        }

        // ---- the sync server ----

        /// <summary>The answer to one sync session (see the top of this file).</summary>
        public KeyValuePair<int, string> Sync(string request)
        {
            JsonObject session = JsonNode.Parse(request).AsObject();
            string account = (string)session["account"];
            if (string.IsNullOrEmpty(account)) return new KeyValuePair<int, string>(401, "");
            int mode = (int)session["mode"];
            JsonObject backup = Section("backups")[account] as JsonObject;
            if (backup == null || mode == 203) Section("backups")[account] = backup = new JsonObject();
            int added = 0, updated = 0;
            HashSet<string> sent = new HashSet<string>();
            foreach (JsonObject item in (session["items"] as JsonArray ?? new JsonArray()).OfType<JsonObject>())
            {
                string id = (string)item["id"];
                JsonNode fields = item["fields"]?.DeepClone() ?? new JsonObject();
                sent.Add(id);
                if (backup[id] == null) added++;
                else if (!JsonNode.DeepEquals(backup[id], fields)) updated++;
                else continue;
                backup[id] = fields;
            }
            JsonArray missing = new JsonArray();
            if (mode != 202 && mode != 203)
                foreach (KeyValuePair<string, JsonNode> contact in backup.Where(c => !sent.Contains(c.Key)))
                    missing.Add(new JsonObject { ["id"] = contact.Key, ["fields"] = contact.Value.DeepClone() });
            return new KeyValuePair<int, string>(200, new JsonObject { ["added"] = added, ["updated"] = updated, ["items"] = missing }.ToJsonString());
        }

        public void Dispose()
        {
            listener.Close();
        }
    }
}
