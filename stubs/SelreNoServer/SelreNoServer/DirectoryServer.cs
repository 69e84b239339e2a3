// Replaces the business directory (its syndication API and mobile site) and the geocoding service that 134 calls,
// answering HTTP on 127.0.0.1 from its own data, a JSON object:
//   { "places": [ { "name", "street", "city", "state", "zip", "lat", "lon", "type", "confidence", "country" }, ... ],
//     "businesses": [ { "id", "name", "categories": [...], "address", "city", "state", "zip", "phone", "lat", "lon",
//                       "rating", "coupons": [ { "id", "title" }, ... ] }, ... ] }
// ("type" defaults to PopulatedPlace, "confidence" to High, "country" to United States).
// GET /v2/businesses?search_term=T&lat=&lon= gives the businesses within 25 miles whose name or a category holds T (any
// case), nearest first, as { "businesses": [ { listing_id, name, address, city, zip, distance (miles), average_rating } ] };
// GET /v2/businesses?category[]=C&refinements[features]=COUPON&limit=&offset=&lat=&lon= gives the page of those within
// 25 miles that have coupons, in category C ("all": any), with "total_available", "coupons" (id, coupon_title) and
// "impression_data". GET /REST/v1/Locations/Q gives, as the geocoder's XML, the place named Q, else the places whose
// name and zip hold every word of Q, or for "lat,lon" the nearest place. GET any path with ?business_id=ID gives the business's page (HTML, its phone
// as a tel: link). POST /v1/logger/NAME takes a log (form field requests, clicks or impressions) and reports it.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;
using System.Threading.Tasks;
using System.Xml.Linq;
using Newtonsoft.Json.Linq;

namespace SelreNoServer
{
    public sealed class DirectoryServer : IDisposable
    {
        private const double RadiusMiles = 25;
        private static readonly XNamespace Ns = "http://schemas.microsoft.com/search/local/ws/rest/v1";

        private readonly JObject data;
        private readonly HttpListener listener = new HttpListener();

        public DirectoryServer(string json, int port)
        {
            data = JObject.Parse(json);
            if (port == 0)
            {
                var probe = new System.Net.Sockets.TcpListener(IPAddress.Loopback, 0);
                probe.Start();
                port = ((IPEndPoint)probe.LocalEndpoint).Port;
                probe.Stop();
            }
            Address = "127.0.0.1:" + port;
            listener.Prefixes.Add("http://" + Address + "/");
            listener.Start();
            Task.Run(Serve);
        }

        /// <summary>The server's host and port, e.g. 127.0.0.1:5755 (the value of SELRENO_SERVER).</summary>
        public string Address { get; private set; }

        /// <summary>Each log the app sends: "NAME: [entries]".</summary>
        public event Action<string> Logged;

        private async Task Serve()
        {
            while (listener.IsListening)
            {
                HttpListenerContext context;
                try { context = await listener.GetContextAsync(); } catch { return; }
                string body = new StreamReader(context.Request.InputStream).ReadToEnd();
                string type;
                string reply = Answer(context.Request.HttpMethod, context.Request.Url, body, out type);
                context.Response.StatusCode = reply != null ? 200 : 404;
                context.Response.ContentType = type;
                byte[] bytes = Encoding.UTF8.GetBytes(reply ?? "not found");
                context.Response.OutputStream.Write(bytes, 0, bytes.Length);
                context.Response.Close();
            }
        }

        /// <summary>The answer to one request and its content type; null when nothing is found.</summary>
        public string Answer(string method, Uri url, string body, out string type)
        {
            var query = System.Web.HttpUtility.ParseQueryString(url.Query);
            string path = Uri.UnescapeDataString(url.AbsolutePath);
            type = "application/json";
            if (method == "POST" && path.StartsWith("/v1/logger/"))
            {
                var form = System.Web.HttpUtility.ParseQueryString(body);
                string entries = form["requests"] ?? form["clicks"] ?? form["impressions"];
                if (Logged != null) Logged(path.Substring(11) + ": " + entries);
                return "{\"status\":\"ok\"}";
            }
            if (path == "/v2/businesses")
                return query["search_term"] != null ? Search(query["search_term"], Point(query)) : Deals(query, Point(query));
            if (path.StartsWith("/REST/v1/Locations/"))
            {
                type = "application/xml";
                return Locate(path.Substring(19).Trim());
            }
            JToken business = Businesses().FirstOrDefault(b => (string)b["id"] == query["business_id"]);
            type = "text/html";
            return business != null ? Page(business) : null;
        }

        private IEnumerable<JToken> Businesses()
        {
            return data["businesses"] ?? new JArray();
        }

        private static double[] Point(System.Collections.Specialized.NameValueCollection query)
        {
            return new[] { Number(query["lat"]), Number(query["lon"]) };
        }

        private static double Number(string text)
        {
            double value;
            return double.TryParse(text, NumberStyles.Float, CultureInfo.InvariantCulture, out value) ? value : 0;
        }

        /// <summary>Miles between two points (great circle).</summary>
        public static double Miles(double lat1, double lon1, double lat2, double lon2)
        {
            double rad = Math.PI / 180, dLat = (lat2 - lat1) * rad, dLon = (lon2 - lon1) * rad;
            double a = Math.Pow(Math.Sin(dLat / 2), 2) + Math.Cos(lat1 * rad) * Math.Cos(lat2 * rad) * Math.Pow(Math.Sin(dLon / 2), 2);
            return 3958.8 * 2 * Math.Asin(Math.Sqrt(a));
        }

        /// <summary>The businesses within the radius of the point, nearest first, each with its distance.</summary>
        private IEnumerable<KeyValuePair<JToken, double>> Near(double[] point)
        {
            return Businesses().Select(b => new KeyValuePair<JToken, double>(b, Math.Round(Miles(point[0], point[1], (double)b["lat"], (double)b["lon"]), 1)))
                .Where(p => p.Value <= RadiusMiles).OrderBy(p => p.Value);
        }

        private string Search(string term, double[] point)
        {
            Func<string, bool> holds = s => (s ?? "").IndexOf(term.Trim(), StringComparison.OrdinalIgnoreCase) >= 0;
            var found = Near(point).Where(p => holds((string)p.Key["name"]) || (p.Key["categories"] ?? new JArray()).Any(c => holds((string)c)))
                .Select(p => new JObject
                {
                    ["listing_id"] = p.Key["id"], ["name"] = p.Key["name"], ["address"] = p.Key["address"], ["city"] = p.Key["city"],
                    ["zip"] = p.Key["zip"], ["distance"] = p.Value, ["average_rating"] = p.Key["rating"] ?? 0
                });
            return new JObject { ["businesses"] = new JArray(found) }.ToString();
        }

        private string Deals(System.Collections.Specialized.NameValueCollection query, double[] point)
        {
            string category = query["category[]"] ?? "all";
            var withCoupons = Near(point).Where(p => (p.Key["coupons"] ?? new JArray()).Any()
                && (category == "all" || (p.Key["categories"] ?? new JArray()).Any(c => string.Equals((string)c, category, StringComparison.OrdinalIgnoreCase)))).ToList();
            int offset = (int)Number(query["offset"]), limit = query["limit"] != null ? (int)Number(query["limit"]) : 10;
            var page = withCoupons.Skip(offset).Take(limit).Select(p => new JObject
            {
                ["listing_id"] = p.Key["id"], ["name"] = p.Key["name"], ["distance"] = p.Value,
                ["coupons"] = new JArray(p.Key["coupons"].Select(c => new JObject { ["id"] = c["id"], ["coupon_title"] = c["title"] })),
                ["impression_data"] = new JObject { ["listing_id"] = p.Key["id"], ["coupon_id"] = p.Key["coupons"][0]["id"] }
            });
            return new JObject { ["total_available"] = withCoupons.Count, ["businesses"] = new JArray(page) }.ToString();
        }

        private string Locate(string place)
        {
            IEnumerable<JToken> places = data["places"] ?? new JArray();
            string[] point = place.Split(',');
            double lat, lon;
            if (point.Length == 2 && double.TryParse(point[0], NumberStyles.Float, CultureInfo.InvariantCulture, out lat)
                && double.TryParse(point[1], NumberStyles.Float, CultureInfo.InvariantCulture, out lon))
            {
                places = places.OrderBy(p => Miles(lat, lon, (double)p["lat"], (double)p["lon"])).Take(1);
            }
            else
            {
                string[] words = place.Split(new[] { ' ', ',' }, StringSplitOptions.RemoveEmptyEntries);
                places = places.Where(p => words.All(w => ((string)p["name"] + " " + (string)p["zip"]).Split(' ', ',')
                    .Any(n => string.Equals(n, w, StringComparison.OrdinalIgnoreCase)))).ToList();
                // a place named just as asked is the one meant
                if (places.Any(p => string.Equals((string)p["name"], place, StringComparison.OrdinalIgnoreCase)))
                    places = places.Where(p => string.Equals((string)p["name"], place, StringComparison.OrdinalIgnoreCase));
            }
            List<JToken> found = places.ToList();
            var resources = found.Select(p => E("Location", E("Name", p["name"]),
                E("Point", E("Latitude", p["lat"]), E("Longitude", p["lon"])),
                E("Address", E("AddressLine", p["street"]), E("AdminDistrict", p["state"]), E("CountryRegion", p["country"] ?? "United States"),
                    E("FormattedAddress", p["name"]), E("Locality", p["city"]), E("PostalCode", p["zip"])),
                E("Confidence", p["confidence"] ?? "High"), E("EntityType", p["type"] ?? "PopulatedPlace")));
            XElement response = E("Response", E("StatusCode", 200), E("ResourceSets", E("ResourceSet", E("EstimatedTotal", found.Count), E("Resources", resources))));
            return response.ToString(SaveOptions.DisableFormatting);
        }

        private static XElement E(string name, params object[] content)
        {
            return new XElement(Ns + name, content.Select(c => c is JToken ? (object)(string)(JToken)c : c));
        }

        private static string Page(JToken business)
        {
            Func<string, string> h = s => WebUtility.HtmlEncode(s ?? "");
            StringBuilder page = new StringBuilder("<html><body><h1>" + h((string)business["name"]) + "</h1><p>" + h((string)business["address"]) + ", "
                + h((string)business["city"]) + ", " + h((string)business["state"]) + " " + h((string)business["zip"]) + "</p><p><a href=\"tel:"
                + h((string)business["phone"]) + "\">" + h((string)business["phone"]) + "</a></p><p>rating " + business["rating"] + "</p>");
            foreach (JToken coupon in business["coupons"] ?? new JArray())
                page.Append("<p class=\"coupon\">" + coupon["title"] + "</p>");
            return page.Append("</body></html>").ToString();
        }

        public void Dispose()
        {
            listener.Close();
        }
    }
}
