// Replaces the newsstand service that the magazine reader (135, 136) calls, on 127.0.0.1, from its own data (see
// newsstand.xml): POST newsstandServices/<configuration | authenticateUser | registerUser | forgotPasswordService |
// changePassword | libraryService | issueData | excerptData | explore | existingAccessCheck> take the reader's XML
// request and answer <talnonoServiceResponse> with <status>1</status> and the data, or status 0 and <error><code>,
// <message>; GET newsstandServices/catalog/titleSearch?query= finds publications by name; GET publications/<id>[/issues/
// <issueId>] is a publication's page; GET assets/<issueId>/page<n>.pdf is a page that the service makes (a one-page PDF
// locked with the issue's password, which the issue data gives encrypted for the asking device), and
// assets/<issueId>/article<n>.html an article. A user owns the issues listed and those of the offers subscribed to.
// Users who join are kept for the service's run.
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
using System.Xml.Linq;

namespace NewsstandServer
{
    public sealed class NewsstandService : IDisposable
    {
        private static readonly XNamespace Atom = "http://www.w3.org/2005/Atom";
        private readonly XElement data;
        private readonly HttpListener listener = new HttpListener();

        public NewsstandService(string xml, int port = 0)
        {
            data = XElement.Parse(xml);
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

        /// <summary>The service's address, e.g. http://127.0.0.1:5720/.</summary>
        public Uri Address { get; private set; }

        private async Task Serve()
        {
            while (listener.IsListening)
            {
                HttpListenerContext context;
                try { context = await listener.GetContextAsync(); } catch (Exception) { return; }
                _ = Task.Run(() => Handle(context));
            }
        }

        private void Handle(HttpListenerContext context)
        {
            string body = new StreamReader(context.Request.InputStream, Encoding.UTF8).ReadToEnd();
            string type = "text/xml";
            byte[] answer;
            lock (data)
            {
                answer = Answer(context.Request.HttpMethod, context.Request.Url.AbsolutePath, context.Request.QueryString["query"], body, ref type);
            }
            context.Response.StatusCode = answer == null ? 404 : 200;
            context.Response.ContentType = type;
            context.Response.OutputStream.Write(answer ?? new byte[0], 0, answer == null ? 0 : answer.Length);
            context.Response.Close();
        }

        /// <summary>The answer to a request (null: not found); the type is set for files.</summary>
        public byte[] Answer(string method, string path, string query, string body, ref string type)
        {
            string[] parts = path.Trim('/').Split('/');
            if (method == "GET" && parts.Length == 3 && parts[0] == "assets")
            {
                XElement issue = Issues().FirstOrDefault(i => (string)i.Attribute("id") == parts[1]);
                int page;
                if (issue != null && parts[2].StartsWith("page") && parts[2].EndsWith(".pdf")
                    && int.TryParse(parts[2].Substring(4, parts[2].Length - 8), out page) && page >= 1 && page <= (int)issue.Attribute("pages"))
                {
                    type = "application/pdf";
                    return MakePdf((string)issue.Attribute("password"));
                }
                if (issue != null && parts[2] == "article2.html")
                {
                    type = "text/html";
                    return Encoding.UTF8.GetBytes("<html><body><h1>" + WebUtility.HtmlEncode((string)issue.Attribute("article")) + "</h1><p>"
                        + WebUtility.HtmlEncode((string)issue.Parent.Attribute("description")) + "</p></body></html>");
                }
                return null;
            }
            if (method == "GET" && parts.Length >= 2 && parts[0] == "publications")
            {
                XElement publication = data.Elements("publication").FirstOrDefault(p => (string)p.Attribute("id") == parts[1]);
                return publication == null ? null : Text(PublicationPage(publication, parts.Length == 4 ? parts[3] : null));
            }
            if (method == "GET" && path.TrimEnd('/') == "/newsstandServices/catalog/titleSearch")
            {
                return Text(Search(query ?? ""));
            }
            if (method != "POST" || parts.Length != 2 || parts[0] != "newsstandServices")
            {
                return null;
            }
            XElement request;
            try { request = XElement.Parse(body); } catch (Exception) { return Text(Error("INVALID_REQUEST", "The request is not XML.")); }
            XElement header = request.Element("requestHeader") ?? new XElement("requestHeader");
            string login = (string)header.Descendants("login").FirstOrDefault() ?? "";
            XElement user = data.Elements("user").FirstOrDefault(u => string.Equals((string)u.Attribute("email"), login, StringComparison.OrdinalIgnoreCase));
            switch (parts[1])
            {
                case "configuration": return Text(Configuration(user));
                case "authenticateUser":
                    return Text(user != null && (string)user.Attribute("password") == (string)header.Descendants("password").FirstOrDefault()
                        ? Profile(user, header) : Error("INVALID_CREDENTIALS", "The e-mail address or password is not correct."));
                case "registerUser": return Text(Register(request.Element("registerUserRequest"), header));
                case "forgotPasswordService":
                    return Text(data.Elements("user").Any(u => (string)u.Attribute("email") == (string)request.Descendants("login").LastOrDefault())
                        ? Ok() : Error("INVALID_LOGIN", "No account has this e-mail address."));
                case "changePassword":
                    if (user == null || (string)user.Attribute("password") != (string)header.Descendants("password").FirstOrDefault())
                        return Text(Error("INVALID_CREDENTIALS", "The current password is not correct."));
                    string newPassword = (string)request.Descendants("newPassword").FirstOrDefault() ?? "";
                    if (newPassword.Length < 6) return Text(Error("INVALID_NEW_PASSWORD", "The new password is too short."));
                    user.SetAttributeValue("password", newPassword);
                    return Text(Ok());
                case "libraryService": return Text(user == null ? Error("NOT_AUTHENTICATED", "Sign in first.") : Library(user));
                case "issueData":
                case "excerptData":
                    XElement issue = Issues().FirstOrDefault(i => (string)i.Attribute("id") == (string)request.Descendants("issueId").FirstOrDefault());
                    // an excerpt is anyone's; a whole issue only its owner's
                    bool excerpt = parts[1] == "excerptData";
                    if (issue == null || (!excerpt && (user == null || !Owns(user, issue))))
                        return Text(Error("NO_ACCESS", "The issue is not in the library."));
                    return Text(IssueData(issue, header, !excerpt));
                case "explore": return Text(Explore());
                case "existingAccessCheck":
                    if (user == null) return Text(Error("NOT_AUTHENTICATED", "Sign in first."));
                    string sku = (string)request.Descendants("talnonoSkuId").FirstOrDefault();
                    bool has = Issues().Any(i => (string)i.Attribute("id") == sku && Owns(user, i)) || Ids(user, "subscriptions").Contains(sku);
                    return Text(Ok(new XElement("hasAccess", has ? "true" : "false")));
                default: return null;
            }
        }

        private IEnumerable<XElement> Issues()
        {
            return data.Elements("publication").Elements("issue");
        }

        private static string[] Ids(XElement user, string name)
        {
            return ((string)user.Attribute(name) ?? "").Split(new[] { ' ', ',' }, StringSplitOptions.RemoveEmptyEntries);
        }

        private static bool Owns(XElement user, XElement issue)
        {
            return Ids(user, "issues").Contains((string)issue.Attribute("id")) || Ids(user, "subscriptions").Contains((string)issue.Parent.Attribute("offer"));
        }

        private string Href(string path)
        {
            return new Uri(Address, path).ToString();
        }

        private XElement Link(string rel, string path)
        {
            return new XElement(Atom + "link", new XAttribute("rel", rel), new XAttribute("type", "application/xml"), new XAttribute("href", Href(path)));
        }

        private static byte[] Text(XElement answer)
        {
            return Encoding.UTF8.GetBytes(answer.ToString());
        }

        private static XElement Ok(params object[] content)
        {
            return new XElement("talnonoServiceResponse", new XAttribute(XNamespace.Xmlns + "atom", Atom), new XElement("status", "1"), content);
        }

        private static XElement Error(string code, string message)
        {
            return new XElement("talnonoServiceResponse", new XElement("status", "0"), new XElement("error", new XElement("code", code), new XElement("message", message)));
        }

        private static XElement Keywords(XElement user, XElement header)
        {
            return new XElement("keywords", new XElement("entry", new XAttribute("key", "email"), new XAttribute("value", (string)user.Attribute("email"))),
                new XElement("entry", new XAttribute("key", "userDeviceId"), new XAttribute("value", user.Attribute("profileId").Value + "-" + (string)header.Descendants("deviceId").FirstOrDefault())));
        }

        private XElement Configuration(XElement user)
        {
            return Ok(user == null ? new XElement("keywords") : Keywords(user, new XElement("h")),
                new XElement("defaultNewsstandId", (string)data.Attribute("defaultStore")),
                new XElement("newsstands", data.Elements("store").Select(s => new XElement("newsstand",
                    new XAttribute("isoCode", (string)s.Attribute("isoCode")), new XAttribute("lexiconCode", (string)s.Attribute("lexiconCode")),
                    new XAttribute("default", (string)s.Attribute("default") ?? "false"),
                    new XElement("id", (string)s.Attribute("id")), new XElement("displayName", (string)s.Attribute("displayName")),
                    new XElement("commerceURL", Href("checkout?productId=[productId]&skuId=[skuID]&categoryId=[categoryId]&em=[email]&udid=[userDeviceId]"))))));
        }

        private XElement Profile(XElement user, XElement header)
        {
            return Ok(new XElement("profileId", (string)user.Attribute("profileId")), Keywords(user, header));
        }

        private XElement Register(XElement request, XElement header)
        {
            string login = request == null ? "" : (string)request.Element("login") ?? "";
            string password = request == null ? "" : (string)request.Element("password") ?? "";
            if (data.Elements("user").Any(u => string.Equals((string)u.Attribute("email"), login, StringComparison.OrdinalIgnoreCase)))
                return Error("LOGIN_EXISTS", "An account has this e-mail address already.");
            if (login.IndexOf('@') < 1 || login.IndexOf('@') == login.Length - 1)
                return Error("INVALID_LOGIN", "The e-mail address is not valid.");
            if (password.Length < 6)
                return Error("INVALID_NEW_PASSWORD", "The password needs six characters at least.");
            int id = data.Elements("user").Select(u => int.Parse((string)u.Attribute("profileId"))).DefaultIfEmpty(1000).Max() + 1;
            XElement user = new XElement("user", new XAttribute("email", login), new XAttribute("password", password), new XAttribute("profileId", id));
            data.Add(user);
            return Profile(user, header);
        }

        private static XElement CoverDate(XElement issue)
        {
            DateTime date = DateTime.Parse((string)issue.Attribute("date"), CultureInfo.InvariantCulture);
            return new XElement("coverDate", new XElement("year", date.Year), new XElement("month", date.Month));
        }

        private XElement Library(XElement user)
        {
            return Ok(new XElement("library", Issues().Where(i => Owns(user, i)).Select(i => new XElement("libraryPublication",
                new XElement("publication", new XElement("pubId", (string)i.Parent.Attribute("id")), new XElement("displayName", (string)i.Parent.Attribute("name")),
                    new XElement("tagline", (string)i.Parent.Attribute("tagline")), new XElement("description", (string)i.Parent.Attribute("description")),
                    new XElement("rating", (string)i.Parent.Attribute("rating")), new XElement("thumbnailUrl", Href("images/" + i.Parent.Attribute("id").Value + ".png"))),
                new XElement("libraryIssue", new XElement("issue", new XElement("issueId", (string)i.Attribute("id")), new XElement("title", (string)i.Attribute("title")),
                    new XElement("issueDate", (string)i.Attribute("date")), CoverDate(i), new XElement("thumbnailUrl", Href("images/" + i.Attribute("id").Value + ".png"))))))));
        }

        /// <summary>The issue's pages, numbered from 1 (page 2 holds the contents and the article), the folios in the order
        /// the reader pairs them (the back cover, the cover, then the inner pages) and the PDF password for the device.</summary>
        private XElement IssueData(XElement issue, XElement header, bool withPassword)
        {
            int pages = (int)issue.Attribute("pages");
            string id = (string)issue.Attribute("id");
            XElement data = new XElement("issueData", new XElement("pubId", (string)issue.Parent.Attribute("id")), new XElement("pubName", (string)issue.Parent.Attribute("name")),
                new XElement("issueId", id), new XElement("title", (string)issue.Attribute("title")),
                new XElement("pages", Enumerable.Range(1, pages).Select(n => new XElement("page", new XAttribute("number", n), new XAttribute("folio", n),
                    n == 2 ? new XAttribute("bookmark", "toc") : null))),
                new XElement("folios", new[] { pages }.Concat(Enumerable.Range(1, pages - 1)).Select(n => new XElement("folio", n))),
                new XElement("assetUri", Href("assets/" + id + "/")),
                new XElement("toc", new XElement("section", new XAttribute("title", "Features"), new XElement("article", new XAttribute("title", (string)issue.Attribute("article")),
                    new XAttribute("folio", "2"), new XAttribute("page", "2"), new XAttribute("file", "article2.html"), new XAttribute("blurb", (string)issue.Parent.Attribute("tagline"))))));
            if (withPassword)
            {
                string deviceId = (string)header.Descendants("deviceId").FirstOrDefault() ?? "", uuid = (string)header.Descendants("installationUUID").FirstOrDefault() ?? "";
                using (Aes aes = Aes.Create())
                {
                    aes.Key = Encoding.UTF8.GetBytes("KEY1" + deviceId.PadRight(4).Substring(0, 4) + "KEY2" + uuid.PadRight(4).Substring(0, 4));
                    aes.GenerateIV();
                    byte[] secret = aes.EncryptCbc(Encoding.UTF8.GetBytes((string)issue.Attribute("password")), aes.IV);
                    data.Add(new XElement("pdfPassword", new XAttribute("init", Convert.ToBase64String(aes.IV)), Convert.ToBase64String(secret)));
                }
            }
            return Ok(data);
        }

        /// <summary>A one-page PDF (US letter) locked with the password (standard security handler, revision 5).</summary>
        public static byte[] MakePdf(string password)
        {
            byte[] salts = RandomNumberGenerator.GetBytes(16);
            byte[] hash = SHA256.HashData(Encoding.UTF8.GetBytes(password).Take(127).Concat(salts.Take(8)).ToArray());
            string u = Convert.ToHexString(hash.Concat(salts).ToArray());
            return Encoding.Latin1.GetBytes("%PDF-1.7\n1 0 obj << /Type /Catalog /Pages 2 0 R >> endobj\n"
                + "2 0 obj << /Type /Pages /Kids [3 0 R] /Count 1 /MediaBox [0 0 612 792] >> endobj\n"
                + "3 0 obj << /Type /Page /Parent 2 0 R >> endobj\n"
                + "4 0 obj << /Filter /Standard /V 5 /R 5 /Length 256 /P -4 /U <" + u + "> /O <" + u + "> >> endobj\n"
                + "trailer << /Root 1 0 R /Encrypt 4 0 R /Size 5 >>\n%%EOF\n");
        }

        private XElement IssueSummary(XElement issue)
        {
            string pub = (string)issue.Parent.Attribute("id"), id = (string)issue.Attribute("id");
            return new XElement("issue", new XAttribute("id", id), Link("self", "publications/" + pub + "/issues/" + id), new XElement("title", (string)issue.Attribute("title")),
                new XElement("issueDate", (string)issue.Attribute("date")), CoverDate(issue), new XElement("media", Link("cover", "images/" + id + ".png")));
        }

        /// <summary>Each interest with the latest issue of each of its publications as a featured excerpt.</summary>
        private XElement Explore()
        {
            return Ok(new XElement("explore", new XElement("excerptCategories", data.Elements("category").Select((c, index) => new XElement("excerptCategory",
                new XAttribute("index", index), new XAttribute("id", (string)c.Attribute("id")), Link("self", "categories/" + c.Attribute("id").Value),
                new XElement("displayName", (string)c.Attribute("name")), new XElement("media", Link("thumbnail", "images/c" + c.Attribute("id").Value + ".png")),
                new XElement("excerpts", data.Elements("publication").Where(p => (string)p.Attribute("category") == (string)c.Attribute("id")).Select((p, n) =>
                {
                    XElement latest = p.Elements("issue").Last();
                    return new XElement("excerpt", new XAttribute("index", n), new XAttribute("id", "e" + latest.Attribute("id").Value),
                        new XElement("displayName", (string)latest.Attribute("article")), new XElement("lead", (string)p.Attribute("tagline")),
                        new XElement("thumbnail", Link("thumbnail", "images/" + latest.Attribute("id").Value + ".png")),
                        new XElement("publication", new XAttribute("id", (string)p.Attribute("id")), Link("self", "publications/" + p.Attribute("id").Value),
                            new XElement("displayName", (string)p.Attribute("name")), new XElement("rating", (string)p.Attribute("rating")),
                            new XElement("description", (string)p.Attribute("description")), IssueSummary(latest)));
                })))))));
        }

        private XElement Search(string query)
        {
            List<XElement> found = data.Elements("publication").Where(p => ((string)p.Attribute("name")).IndexOf(query.Trim(), StringComparison.OrdinalIgnoreCase) >= 0).ToList();
            return new XElement("searchResponse", new XAttribute(XNamespace.Xmlns + "atom", Atom), new XElement("publicationLists",
                new XElement("publicationList", new XAttribute("total", found.Count), new XAttribute("type", "title"), new XAttribute("index", 0),
                    found.Select((p, n) => new XElement("publication", new XAttribute("index", n), new XAttribute("id", (string)p.Attribute("id")),
                        new XElement("displayName", (string)p.Attribute("name")), Link("self", "publications/" + p.Attribute("id").Value),
                        new XElement("media", new XElement("thumbnail", Link("thumbnail", "images/" + p.Attribute("id").Value + ".png"))))))));
        }

        /// <summary>A publication's page: its subscription offer, the issue asked for (else the latest) and the others.</summary>
        private XElement PublicationPage(XElement publication, string issueId)
        {
            string id = (string)publication.Attribute("id");
            XElement issue = publication.Elements("issue").FirstOrDefault(i => (string)i.Attribute("id") == issueId) ?? publication.Elements("issue").Last();
            XElement main = IssueSummary(issue);
            main.Add(new XElement("price", "2.99"), new XElement("formattedPrice", "$2.99"), new XElement("currencyCode", "USD"));
            return new XElement("publication", new XAttribute(XNamespace.Xmlns + "atom", Atom), new XAttribute("type", "magazine"), new XAttribute("id", id),
                Link("self", "publications/" + id), new XElement("displayName", (string)publication.Attribute("name")),
                new XElement("tagline", (string)publication.Attribute("tagline")), new XElement("description", (string)publication.Attribute("description")),
                new XElement("media", new XElement("thumbnail", Link("thumbnail", "images/" + id + ".png")), new XElement("coverImage", Link("cover", "images/" + issue.Attribute("id").Value + ".png"))),
                new XElement("offer", new XAttribute("id", (string)publication.Attribute("offer")), new XElement("allowsAutoRenew", "true"), new XElement("numberOfIssues", "12"),
                    new XElement("isBundle", "false"), new XElement("isFree", "false"), new XElement("price", (string)publication.Attribute("price")),
                    new XElement("formattedPrice", "$" + publication.Attribute("price").Value), new XElement("isOnSale", "false"), new XElement("currencyCode", "USD")),
                main, new XElement("otherIssues", Link("related", "publications/" + id + "/issues"), publication.Elements("issue").Where(i => i != issue).Select(IssueSummary)));
        }

        public void Dispose()
        {
            listener.Close();
        }
    }
}
