// Replaces the screen-sharing server that 065 (Nokia.Beamer.Server) calls for 063: answers HTTP on 127.0.0.1 and
// keeps its sessions in memory. Its data is a JSON object: { "latest": "1.0.0.0", "minimum": "1.0.0.0" }: an app
// version at or above "latest" is "ok", at or above "minimum" "update", else "expired".
//   GET    /sb/config/<app version>       {"version id", "version status"}
//   POST   /sb/session                    a new session: {"id", "url", "token", "shortUrl", "session_url", "num_clients",
//                                         "time_left", "display_name", "number_return_codes"}; url is /sb/session/<id>
//   POST   /sb/session/<id>/img?token=T   a frame of the phone's screen (a JPEG), kept as the session's latest
//   GET    /sb/session/<id>/img           the latest frame;  GET /s/<id> (the shared link): the page that shows it
//   DELETE /sb/session/<id>?token=T       ends the session
//   GET    /qr                            what a browser shows to join: a new QR code's PNG, its id in X-QR-Id
//   PUT    /qr/<id>?url=<session url>     the phone grants that browser the session (404: no such QR code)
//   GET    /qr/<id>                       the browser asks: {"url"}, the session it was granted, or null
// A wrong token answers 403, an unknown session 404. What happens is printed (Messages).
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Security.Cryptography;
using System.Text;
using System.Text.Json;
using System.Text.Json.Nodes;
using System.Threading.Tasks;
using StbImageWriteSharp;

namespace BeamerServer
{
    public sealed class BeamerService : IDisposable
    {
        private readonly Version latest, minimum;
        private readonly HttpListener listener = new HttpListener();
        private readonly Dictionary<string, Session> sessions = new Dictionary<string, Session>();
        private readonly Dictionary<string, string> qrCodes = new Dictionary<string, string>();

        private sealed class Session
        {
            public string Token;
            public byte[] Frame;
            public int Frames;
        }

        public BeamerService(string json, int port = 0)
        {
            JsonNode data = JsonNode.Parse(json);
            latest = Version.Parse((string)data["latest"]);
            minimum = Version.Parse((string)data["minimum"]);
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

        /// <summary>The server's address, e.g. http://127.0.0.1:5700/, which BEAMER_SERVER_URL gives the app.</summary>
        public Uri Address { get; private set; }

        /// <summary>Where the server tells what happens; the console by default.</summary>
        public TextWriter Messages { get; set; } = Console.Out;

        /// <summary>The sessions open now.</summary>
        public string[] Sessions
        {
            get { lock (sessions) return sessions.Keys.ToArray(); }
        }

        /// <summary>How many frames a session has had.</summary>
        public int FramesOf(string session)
        {
            lock (sessions) return sessions.TryGetValue(session, out Session s) ? s.Frames : 0;
        }

        /// <summary>A new QR code for a browser to show: its id, and its PNG image.</summary>
        public KeyValuePair<string, byte[]> NewQrCode()
        {
            string id = Random(6);
            lock (sessions) qrCodes[id] = null;
            var matrix = new ZXing.QrCode.QRCodeWriter().encode(id, ZXing.BarcodeFormat.QR_CODE, 240, 240);
            byte[] grey = new byte[matrix.Width * matrix.Height];
            for (int y = 0; y < matrix.Height; y++)
                for (int x = 0; x < matrix.Width; x++)
                    grey[y * matrix.Width + x] = matrix[x, y] ? (byte)0 : (byte)255;
            MemoryStream png = new MemoryStream();
            new ImageWriter().WritePng(grey, matrix.Width, matrix.Height, ColorComponents.Grey, png);
            Messages.WriteLine("[server] QR code " + id + " shown");
            return new KeyValuePair<string, byte[]>(id, png.ToArray());
        }

        /// <summary>The session URL that the QR code's browser was granted, or null.</summary>
        public string GrantOf(string qrCode)
        {
            lock (sessions) return qrCodes.TryGetValue(qrCode, out string url) ? url : null;
        }

        private async Task Serve()
        {
            while (listener.IsListening)
            {
                HttpListenerContext context;
                try { context = await listener.GetContextAsync(); }
                catch (Exception) { return; }
                _ = Task.Run(() => Answer(context));
            }
        }

        private void Answer(HttpListenerContext context)
        {
            HttpListenerRequest request = context.Request;
            HttpListenerResponse response = context.Response;
            string[] path = request.Url.AbsolutePath.Trim('/').Split('/');
            string method = request.HttpMethod;
            byte[] body = new byte[0];
            string type = "application/json";
            int status = 200;
            try
            {
                lock (sessions)
                {
                    if (method == "GET" && path.Length == 3 && path[0] == "sb" && path[1] == "config")
                        body = Json(new JsonObject { ["version id"] = path[2], ["version status"] = VersionStatus(path[2]) });
                    else if (method == "POST" && path.Length == 2 && path[0] == "sb" && path[1] == "session")
                        body = Json(CreateSession());
                    else if (path.Length >= 3 && path[0] == "sb" && path[1] == "session")
                        status = SessionCall(method, path, request, ref body, ref type);
                    else if (method == "GET" && path.Length == 2 && path[0] == "s" && sessions.ContainsKey(path[1]))
                    {
                        type = "text/html";
                        body = Encoding.UTF8.GetBytes("<html><body><img src=\"/sb/session/" + path[1] + "/img\"/></body></html>");
                    }
                    else if (method == "PUT" && path.Length == 2 && path[0] == "qr")
                        status = Grant(path[1], request.QueryString["url"]);
                    else if (method == "GET" && path.Length == 2 && path[0] == "qr" && qrCodes.ContainsKey(path[1]))
                        body = Json(new JsonObject { ["url"] = qrCodes[path[1]] });
                    else if (method != "GET" || path.Length != 1 || path[0] != "qr")
                        status = 404;
                }
                if (method == "GET" && path.Length == 1 && path[0] == "qr")
                {
                    KeyValuePair<string, byte[]> code = NewQrCode();
                    response.AddHeader("X-QR-Id", code.Key);
                    type = "image/png";
                    body = code.Value;
                }
            }
            catch (Exception e)
            {
                status = 400;
                body = Encoding.UTF8.GetBytes(e.Message);
            }
            response.StatusCode = status;
            response.ContentType = type;
            response.ContentLength64 = body.Length;
            response.OutputStream.Write(body, 0, body.Length);
            response.Close();
        }

        private string VersionStatus(string appVersion)
        {
            Version version;
            string status = !Version.TryParse(appVersion, out version) || version < minimum ? "expired" : version < latest ? "update" : "ok";
            Messages.WriteLine("[server] version " + appVersion + ": " + status);
            return status;
        }

        private JsonObject CreateSession()
        {
            string id = Random(8);
            Session session = new Session { Token = Random(16) };
            sessions[id] = session;
            string url = Address + "sb/session/" + id;
            Messages.WriteLine("[server] session " + id + " created");
            return new JsonObject
            {
                ["id"] = id, ["url"] = url, ["token"] = session.Token, ["shortUrl"] = Address + "s/" + id, ["session_url"] = url,
                ["num_clients"] = 0, ["time_left"] = 600, ["display_name"] = "", ["number_return_codes"] = 0
            };
        }

        private int SessionCall(string method, string[] path, HttpListenerRequest request, ref byte[] body, ref string type)
        {
            Session session;
            if (!sessions.TryGetValue(path[2], out session)) return 404;
            bool image = path.Length == 4 && path[3] == "img";
            if (method == "GET" && image)
            {
                if (session.Frame == null) return 404;
                type = "image/jpeg";
                body = session.Frame;
                return 200;
            }
            if (request.QueryString["token"] != session.Token) return 403;
            if (method == "POST" && image)
            {
                MemoryStream frame = new MemoryStream();
                request.InputStream.CopyTo(frame);
                session.Frame = frame.ToArray();
                session.Frames++;
                Messages.WriteLine("[server] session " + path[2] + ": frame " + session.Frames + " (" + session.Frame.Length + " bytes)");
                return 200;
            }
            if (method == "DELETE" && path.Length == 3)
            {
                sessions.Remove(path[2]);
                Messages.WriteLine("[server] session " + path[2] + " deleted");
                return 200;
            }
            return 404;
        }

        private int Grant(string qrCode, string sessionUrl)
        {
            string id = sessionUrl != null && sessionUrl.StartsWith(Address + "sb/session/") ? sessionUrl.Substring((Address + "sb/session/").Length) : null;
            if (!qrCodes.ContainsKey(qrCode) || id == null || !sessions.ContainsKey(id))
            {
                Messages.WriteLine("[server] QR code " + qrCode + " refused");
                return 404;
            }
            qrCodes[qrCode] = sessionUrl;
            Messages.WriteLine("[server] QR code " + qrCode + " granted session " + id);
            return 200;
        }

        private static byte[] Json(JsonNode node)
        {
            return Encoding.UTF8.GetBytes(node.ToJsonString());
        }

        private static string Random(int length)
        {
            return Convert.ToHexString(RandomNumberGenerator.GetBytes(length)).ToLowerInvariant().Substring(0, length);
        }

        public void Dispose()
        {
            listener.Close();
        }
    }
}
