// Replaces the carrier's account service for 059 (telneLia), answering HTTP on 127.0.0.1 from its own data, a JSON
// object: { "accounts": [ { "user", "password", "type" (MOBILE, UVERSE, TELCO, SLID), "account",
//   "bills": [ { "date", "amount" } ] } ], "upgrade": "" | "RESLGN0107" (soft) | "RESLGN0108" (hard),
//   "menu": { the mobile navigation menu }, "apps": [ the companion apps ],
//   "pages": { "<path>" or "<host>/<path>": the body of a page that needs no login } }.
// GET <path> of "pages": that page, with or without a login (the site's forgot-password and registration pages). As the
//   phone's HTTP proxy (ProxyAddress, the value for HTTP_PROXY) the server is asked for a page by its whole address,
//   http or https: GET https://<host>/<path> gives "<host>/<path>" of "pages" (the carrier's privacy and terms pages).
// POST best/resources/unauth/common/concurrent/resource/invoke: the login (its second resource's UserId with
//   Password, or with the AuthenticationToken that a login gave); a wrong one is a FAILURE.
// POST best/resources/auth/billing/bill/getPDFBill: the bill of the logged-in account ("BillDate", else the
//   latest) as a one-page PDF that the server writes, Base64 in BinaryDocumentType.PDFData.
// GET lanmevo/<route>: the account site's pages, for the account whose web token the site was given (nativeLogin?token=,
//   then kept in its cookie); the bills page (passthrough/BillPayment/) has the script that asks the app for the latest
//   bill's PDF (window.external.notify('PDFBILL|AccountNumber::...|AccountType::...|BillDate::...|Region::')).
// GET shopmobile/[es/]globalnav/index.json: the menu as JSONP, menuBuilder({...});
// GET media/cms/mobile/scripts/fusionApp/data/app.json: the apps; POST dcs<id>: an analytics event (130's data
// collector), kept and printed. Anything else is 404.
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

namespace AccountServer
{
    public sealed class AccountService : IDisposable
    {
        private readonly JObject data;

        /// <summary>The service's data, as the file gave it.</summary>
        public JObject Data { get { return data; } }
        private readonly HttpListener listener = new HttpListener();
        private readonly TcpListener proxy;

        public AccountService(string json, int port, int proxyPort = 0)
        {
            data = JObject.Parse(json);
            if (port == 0)
            {
                var probe = new System.Net.Sockets.TcpListener(IPAddress.Loopback, 0);
                probe.Start();
                port = ((IPEndPoint)probe.LocalEndpoint).Port;
                probe.Stop();
            }
            Address = "http://127.0.0.1:" + port;
            listener.Prefixes.Add(Address + "/");
            listener.Start();
            Task.Run(Serve);
            proxy = new TcpListener(IPAddress.Loopback, proxyPort);
            proxy.Start();
            ProxyAddress = "http://127.0.0.1:" + ((IPEndPoint)proxy.LocalEndpoint).Port;
            Task.Run(ServeProxy);
        }

        /// <summary>The server's address as the phone's HTTP proxy, e.g. http://127.0.0.1:5711.</summary>
        public string ProxyAddress { get; private set; }

        /// <summary>Answers a request that names a whole address (as proxies are asked) from the pages of its host.</summary>
        private async Task ServeProxy()
        {
            while (true)
            {
                TcpClient client;
                try { client = await proxy.AcceptTcpClientAsync(); } catch { return; }
                using (client)
                using (NetworkStream stream = client.GetStream())
                {
                    StreamReader reader = new StreamReader(stream, Encoding.ASCII);
                    string[] line = (reader.ReadLine() ?? "").Split(' ');
                    while (!string.IsNullOrEmpty(reader.ReadLine())) { }
                    Uri target;
                    KeyValuePair<int, string> answer = new KeyValuePair<int, string>(404, "{}");
                    if (line.Length > 1 && line[0] == "GET" && Uri.TryCreate(line[1], UriKind.Absolute, out target))
                        lock (data) answer = Answer(target.Host + target.AbsolutePath, "");
                    Console.WriteLine("proxy " + string.Join(" ", line.Take(2)) + " " + answer.Key);
                    byte[] body = Encoding.UTF8.GetBytes(answer.Value);
                    byte[] head = Encoding.ASCII.GetBytes("HTTP/1.1 " + answer.Key + (answer.Key == 200 ? " OK" : " Not Found") + "\r\nContent-Type: "
                        + (answer.Value.StartsWith("<") ? "text/html" : "application/json") + "\r\nContent-Length: " + body.Length + "\r\nConnection: close\r\n\r\n");
                    stream.Write(head, 0, head.Length);
                    stream.Write(body, 0, body.Length);
                }
            }
        }

        /// <summary>The server's address without a closing slash, e.g. http://127.0.0.1:5710.</summary>
        public string Address { get; private set; }

        private async Task Serve()
        {
            while (listener.IsListening)
            {
                HttpListenerContext ctx;
                try { ctx = await listener.GetContextAsync(); } catch { return; }
                string body = new StreamReader(ctx.Request.InputStream).ReadToEnd();
                string site = ctx.Request.QueryString["token"] ?? (ctx.Request.Cookies["site"] != null ? ctx.Request.Cookies["site"].Value : null);
                KeyValuePair<int, string> answer;
                lock (data) answer = Answer(ctx.Request.Url.AbsolutePath, body, site);
                Console.WriteLine(ctx.Request.HttpMethod + " " + ctx.Request.Url.AbsolutePath + " " + answer.Key);
                byte[] bytes = Encoding.UTF8.GetBytes(answer.Value);
                ctx.Response.StatusCode = answer.Key;
                ctx.Response.ContentType = answer.Value.StartsWith("<") ? "text/html" : "application/json";
                if (site != null) ctx.Response.SetCookie(new Cookie("site", site) { Path = "/" });
                ctx.Response.OutputStream.Write(bytes, 0, bytes.Length);
                ctx.Response.Close();
            }
        }

        /// <summary>The status and body for a path and a request body.</summary>
        public KeyValuePair<int, string> Answer(string path, string body, string site = null)
        {
            path = path.Trim('/');
            if (data["pages"] != null && data["pages"][path] != null)
                return new KeyValuePair<int, string>(200, "<html><body>" + data["pages"][path] + "</body></html>");
            if (path.StartsWith("lanmevo/"))
                return Site(path.Substring("lanmevo/".Length), site);
            if (path == "best/resources/unauth/common/concurrent/resource/invoke")
                return new KeyValuePair<int, string>(200, Login(JObject.Parse(body)));
            if (path == "best/resources/auth/billing/bill/getPDFBill")
                return new KeyValuePair<int, string>(200, Bill(JObject.Parse(body)));
            if (path == "shopmobile/globalnav/index.json" || path == "shopmobile/es/globalnav/index.json")
                return new KeyValuePair<int, string>(200, "menuBuilder(" + data["menu"].ToString(Formatting.None) + ");");
            if (path == "media/cms/mobile/scripts/fusionApp/data/app.json")
                return new KeyValuePair<int, string>(200, (data["apps"] ?? new JArray()).ToString(Formatting.None));
            if (path.StartsWith("dcs"))
            {
                Analytics.Add(body);
                Console.WriteLine("analytics " + body);
                return new KeyValuePair<int, string>(200, "{}");
            }
            return new KeyValuePair<int, string>(404, "{}");
        }

        /// <summary>The analytics events received, as their bodies.</summary>
        public readonly List<string> Analytics = new List<string>();

        private string Login(JObject request)
        {
            JObject input = (JObject)request["ResourceRequestDetails"].Last["ResourceInput"];
            string user = (string)input["UserId"];
            JObject account = data["accounts"].Children<JObject>().FirstOrDefault(a => (string)a["user"] == user);
            string token = (string)input["AuthenticationToken"];
            bool ok = account != null && (token != null ? token == Token(account) : (string)input["Password"] == (string)account["password"]);
            JObject common = new JObject { ["ServerId"] = "s1", ["TimeStamp"] = DateTime.UtcNow.ToString("o") };
            if (!ok)
            {
                return new JObject { ["AuthenticationResponse"] = new JObject {
                    ["Result"] = new JObject { ["Status"] = "FAILURE", ["Code"] = "LGN0001", ["Description"] = "Login failed",
                        ["Messages"] = new JObject { ["DisplayCode"] = "RESLGN0001",
                            ["EnglishShortMessage"] = "The user ID or password is not correct." } },
                    ["CommonData"] = common, ["AuthenticatedSuccessfully"] = false } }.ToString(Formatting.None);
            }
            string newToken = Token(account);
            JArray messages = new JArray();
            string upgrade = (string)data["upgrade"];
            if (!string.IsNullOrEmpty(upgrade))
                messages.Add(new JObject { ["DisplayCode"] = upgrade, ["EnglishShortMessage"] = "A new version of the app is available." });
            return new JObject { ["AuthenticationResponse"] = new JObject {
                ["Result"] = new JObject { ["Status"] = "SUCCESS", ["Code"] = "0", ["Description"] = "Success", ["Messages"] = messages },
                ["CommonData"] = common, ["AuthenticatedSuccessfully"] = true, ["AuthenticationToken"] = newToken,
                ["WebToken"] = "w" + newToken, ["LoginID"] = user, ["LoginType"] = account["type"] } }.ToString(Formatting.None);
        }

        /// <summary>The login token of an account: it stays good until the account's password changes.</summary>
        private static string Token(JObject account)
        {
            byte[] hash = System.Security.Cryptography.SHA256.HashData(Encoding.UTF8.GetBytes(account["user"] + "\n" + account["password"]));
            return Convert.ToHexString(hash).ToLowerInvariant();
        }

        private KeyValuePair<int, string> Site(string route, string token)
        {
            JObject account = data["accounts"].Children<JObject>().FirstOrDefault(a => "w" + Token(a) == token);
            if (account == null) return new KeyValuePair<int, string>(403, "<html><body>Please log in.</body></html>");
            string page = "<p>Account " + account["account"] + "</p>";
            JObject bill = account["bills"].Children<JObject>().OrderByDescending(b => (string)b["date"]).FirstOrDefault();
            if (route.StartsWith("passthrough/BillPayment") && bill != null)
            {
                string type = (string)account["type"] == "UVERSE" ? "Uverse" : (string)account["type"] == "TELCO" ? "Wireline" : "Wireless";
                page += "<p>Bill of " + bill["date"] + ": " + bill["amount"] + "</p><script>window.external.notify('PDFBILL|AccountNumber::"
                    + account["account"] + "|AccountType::" + type + "|BillDate::" + bill["date"] + "|Region::')</script>";
            }
            return new KeyValuePair<int, string>(200, "<html><body>" + page + "</body></html>");
        }

        private string Bill(JObject request)
        {
            string number = (string)request.SelectTokens("$..AccountNumber").FirstOrDefault();
            JObject account = data["accounts"].Children<JObject>().FirstOrDefault(a => (string)a["account"] == number);
            string date = (string)request["BillDate"];
            JObject bill = account == null ? null : account["bills"].Children<JObject>()
                .Where(b => string.IsNullOrEmpty(date) || (string)b["date"] == date).OrderByDescending(b => (string)b["date"]).FirstOrDefault();
            JObject common = new JObject { ["ServerId"] = "s1", ["TimeStamp"] = DateTime.UtcNow.ToString("o") };
            if (bill == null)
                return new JObject { ["Result"] = new JObject { ["Status"] = "FAILURE", ["Code"] = "BIL0001", ["Description"] = "No such bill" },
                    ["CommonData"] = common }.ToString(Formatting.None);
            byte[] pdf = Pdf("Bill of account " + number + " dated " + bill["date"] + ": " + bill["amount"]);
            return new JObject { ["Result"] = new JObject { ["Status"] = "SUCCESS", ["Code"] = "0", ["Description"] = "Success" },
                ["CommonData"] = common,
                ["BinaryDocumentType"] = new JObject { ["PDFData"] = Convert.ToBase64String(pdf), ["ContentType"] = "application/pdf", ["PdfReturned"] = "true" }
            }.ToString(Formatting.None);
        }

        /// <summary>A one-page PDF showing one line of text.</summary>
        public static byte[] Pdf(string line)
        {
            string text = line.Replace("\\", "\\\\").Replace("(", "\\(").Replace(")", "\\)");
            string content = "BT /F1 12 Tf 50 750 Td (" + text + ") Tj ET";
            string[] objects = {
                "<< /Type /Catalog /Pages 2 0 R >>",
                "<< /Type /Pages /Kids [3 0 R] /Count 1 >>",
                "<< /Type /Page /Parent 2 0 R /MediaBox [0 0 612 792] /Contents 4 0 R /Resources << /Font << /F1 5 0 R >> >> >>",
                "<< /Length " + content.Length + " >>\nstream\n" + content + "\nendstream",
                "<< /Type /Font /Subtype /Type1 /BaseFont /Helvetica >>" };
            StringBuilder pdf = new StringBuilder("%PDF-1.4\n");
            List<int> offsets = new List<int>();
            for (int i = 0; i < objects.Length; i++)
            {
                offsets.Add(pdf.Length);
                pdf.Append(i + 1).Append(" 0 obj\n").Append(objects[i]).Append("\nendobj\n");
            }
            int xref = pdf.Length;
            pdf.Append("xref\n0 ").Append(objects.Length + 1).Append("\n0000000000 65535 f \n");
            foreach (int offset in offsets) pdf.Append(offset.ToString("D10")).Append(" 00000 n \n");
            pdf.Append("trailer\n<< /Size ").Append(objects.Length + 1).Append(" /Root 1 0 R >>\nstartxref\n").Append(xref).Append("\n%%EOF\n");
            return Encoding.ASCII.GetBytes(pdf.ToString());
        }

        public void Dispose() { listener.Close(); proxy.Stop(); }
    }
}
