// Replaces the AdMarvel ad network (POST or GET /fam/postGetAd.php) for the phone's ad provider: answers
// HTTP on 127.0.0.1, directly or as the HTTP proxy the phone is set to use, from its own data, an XML file:
//   <sites><site id="<site_id>" partner="<partner_id>"> <ad type="text|image|xhtml">...</ad> ... </site></sites>
// where each <ad> holds what the reply carries (clickurl, text, xhtml, image with url/alt/width/height,
// pixels). A request names site_id and partner_id (query or form); each one gets the site's next ad in
// turn, round the list. An unknown site or a partner that is not the site's gets an error ad.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using System.Xml.Linq;

namespace AdMarvelServer
{
    public sealed class AdServer : IDisposable
    {
        private readonly XElement data;
        private readonly TcpListener listener;
        private readonly Dictionary<string, int> served = new Dictionary<string, int>();

        public AdServer(string xml, int port = 0)
        {
            data = XElement.Parse(xml);
            listener = new TcpListener(IPAddress.Loopback, port);
            listener.Start();
            new Thread(Serve) { IsBackground = true, Name = "AdMarvelServer" }.Start();
        }

        /// <summary>The server's own address, e.g. http://127.0.0.1:5123/ (also to be used as the HTTP proxy).</summary>
        public Uri Address
        {
            get { return new Uri("http://127.0.0.1:" + ((IPEndPoint)listener.LocalEndpoint).Port + "/"); }
        }

        /// <summary>The reply to an ad request with the given path and parameters.</summary>
        public string Answer(string path, IDictionary<string, string> parameters)
        {
            if (path.TrimEnd('/') != "/fam/postGetAd.php")
            {
                return Error("404", "Unknown address");
            }
            string siteId, partnerId;
            parameters.TryGetValue("site_id", out siteId);
            parameters.TryGetValue("partner_id", out partnerId);
            XElement site = data.Elements("site").FirstOrDefault(s => (string)s.Attribute("id") == siteId);
            if (site == null || (string)site.Attribute("partner") != partnerId)
            {
                return Error("201", "Unknown site or partner");
            }
            XElement[] ads = site.Elements("ad").ToArray();
            if (ads.Length == 0)
            {
                return Error("202", "No ad to serve");
            }
            int next;
            lock (served)
            {
                served.TryGetValue(siteId, out next);
                served[siteId] = next + 1;
            }
            return ads[next % ads.Length].ToString(SaveOptions.DisableFormatting);
        }

        private static string Error(string code, string reason)
        {
            return new XElement("ad", new XAttribute("type", "error"), new XElement("errorCode", code), new XElement("errorReason", reason)).ToString(SaveOptions.DisableFormatting);
        }

        private void Serve()
        {
            while (true)
            {
                TcpClient client;
                try { client = listener.AcceptTcpClient(); }
                catch (Exception) { return; }
                ThreadPool.QueueUserWorkItem(_ => Handle(client));
            }
        }

        private void Handle(TcpClient client)
        {
            using (client)
            using (NetworkStream stream = client.GetStream())
            {
                string[] lines = ReadHead(stream).Split(new[] { "\r\n" }, StringSplitOptions.None);
                string[] request = lines[0].Split(' ');
                if (request.Length < 2) return;
                int length = lines.Skip(1).Where(l => l.StartsWith("Content-Length:", StringComparison.OrdinalIgnoreCase))
                    .Select(l => int.Parse(l.Substring(15).Trim())).FirstOrDefault();
                if (lines.Any(l => l.StartsWith("Expect: 100-continue", StringComparison.OrdinalIgnoreCase)))
                {
                    byte[] go = Encoding.ASCII.GetBytes("HTTP/1.1 100 Continue\r\n\r\n");
                    stream.Write(go, 0, go.Length);
                }
                byte[] form = new byte[length];
                for (int read = 0; read < length;)
                {
                    int count = stream.Read(form, read, length - read);
                    if (count <= 0) break;
                    read += count;
                }
                // A proxied request names the whole URL; a direct one only the path.
                Uri target;
                string url = Uri.TryCreate(request[1], UriKind.Absolute, out target) ? target.PathAndQuery : request[1];
                var parameters = Parse(url.Contains("?") ? url.Substring(url.IndexOf('?') + 1) : "");
                foreach (var field in Parse(Encoding.UTF8.GetString(form)))
                {
                    parameters[field.Key] = field.Value;
                }
                byte[] body = Encoding.UTF8.GetBytes("<?xml version=\"1.0\" encoding=\"utf-8\"?>" + Answer(url.Split('?')[0], parameters));
                byte[] head = Encoding.ASCII.GetBytes("HTTP/1.1 200 OK\r\nContent-Type: text/xml; charset=utf-8\r\nContent-Length: "
                    + body.Length + "\r\nConnection: close\r\n\r\n");
                stream.Write(head, 0, head.Length);
                stream.Write(body, 0, body.Length);
            }
        }

        private static string ReadHead(NetworkStream stream)
        {
            var head = new List<byte>();
            while (head.Count < 4 || !(head[head.Count - 4] == '\r' && head[head.Count - 3] == '\n' && head[head.Count - 2] == '\r' && head[head.Count - 1] == '\n'))
            {
                int b = stream.ReadByte();
                if (b < 0) break;
                head.Add((byte)b);
            }
            return Encoding.ASCII.GetString(head.ToArray());
        }

        private static Dictionary<string, string> Parse(string text)
        {
            var fields = new Dictionary<string, string>();
            foreach (string pair in text.Split(new[] { '&' }, StringSplitOptions.RemoveEmptyEntries))
            {
                int equal = pair.IndexOf('=');
                string name = equal < 0 ? pair : pair.Substring(0, equal);
                fields[WebUtility.UrlDecode(name)] = equal < 0 ? "" : WebUtility.UrlDecode(pair.Substring(equal + 1));
            }
            return fields;
        }

        public void Dispose()
        {
            listener.Stop();
        }
    }
}
