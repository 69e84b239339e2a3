// Replaces the family locator service that 031 (FamilyMap) and its managers (048) call: answers HTTP on
// 127.0.0.1 from its own data, a JSON object:
//   { "locateSeconds": 5,                        (how long a locate takes; checks before that answer "pending")
//     "carrierAccounts": [ [ "<phone>", ... ] ], (the phones billed together: a parent's family members come from them)
//     "accounts": [ { "id", "name", "phone", "password", "email", "timezone": "US/Pacific", "zipcode",
//                     "members": [ { "id", "name", "phone" } ],
//                     "places": [ { "id", "name", "address": { "streetaddr", "city", "state", "zipcode" }, "latitude", "longitude" } ],
//                     "schedules": [ { "id", "assetId", "landmarkId", "daysToFire", "timeToFire", "direction", ... } ],
//                     "history": [ { "assetId", "dateRecorded", "latitude", "longitude", "radius" } ] } ],
//     "positions": { "<phone>": { "latitude", "longitude", "radius" } },   (where each phone is; a phone not there can't be located)
//     "addresses": [ { "streetaddr", "city", "state", "zipcode", "latitude", "longitude" } ] }   (what geocoding knows)
// Coordinates are millionths of a degree, radii yards, times "yyyy-MM-ddTHH:mm:ss.fffzzz".
// GET /finderApiPaths.json gives the API's address; a call is POST /finder-api/json?method=M&service=S&v=1 with its
// arguments as a JSON array, the session token first where the call needs one. The answer is the call's result as
// JSON, written as the service writes it ("name" : value); a fault is HTTP 500 with { "class" : "...api.exception.
// <Kind>$<Reason>", "message" }. Sessions end after "sessionMinutes" (default 30) unused, or when the service restarts.
// Verification codes and password-reset mails are printed (the phone's text message, the account's mail), not sent.
// What calls change is kept for the run.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading.Tasks;
using Newtonsoft.Json.Linq;

namespace LocatorServer
{
    public sealed class LocatorService : IDisposable
    {
        private const string TimeFormat = "yyyy'-'MM'-'dd'T'HH':'mm':'ss'.'fffzzz";

        private readonly JObject data;
        private readonly HttpListener listener = new HttpListener();
        private readonly Dictionary<string, Session> sessions = new Dictionary<string, Session>();
        private readonly Dictionary<string, string> codes = new Dictionary<string, string>();
        private readonly Dictionary<string, JObject> jobs = new Dictionary<string, JObject>();
        private readonly Random random = new Random();
        private long nextId = 1000;

        private sealed class Session
        {
            public string Phone;
            public JObject Account;
            public DateTime LastUsed;
        }

        /// <summary>A fault the service answers with: its kind and reason, as "OperationException$Duplicate".</summary>
        private sealed class Fault : Exception
        {
            public Fault(string kind) : base(kind) { }
        }

        public LocatorService(string json, int port = 0)
        {
            data = (JObject)Parse(json);
            foreach (string list in new[] { "carrierAccounts", "accounts", "addresses" })
                if (data[list] == null) data[list] = new JArray();
            if (data["positions"] == null) data["positions"] = new JObject();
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

        /// <summary>The service's address, e.g. http://127.0.0.1:5420/; the app finds the API from Address + finderApiPaths.json.</summary>
        public Uri Address { get; private set; }

        /// <summary>The service's data as it is now (accounts, members, places, schedules, history).</summary>
        public JObject Data { get { lock (data) return (JObject)data.DeepClone(); } }

        /// <summary>Where the messages the service sends (codes, reset mails) go; the console by default.</summary>
        public TextWriter Messages { get; set; } = Console.Out;

        /// <summary>The verification code last sent to the phone, or null.</summary>
        public string CodeFor(string phone)
        {
            lock (data) return codes.TryGetValue(phone, out string code) ? code : null;
        }

        /// <summary>Forgets every session, as a restart of the service does: the next call with one is refused.</summary>
        public void ForgetSessions()
        {
            lock (data) sessions.Clear();
        }

        /// <summary>The answer to a call: the HTTP status and the JSON.</summary>
        public KeyValuePair<int, string> Answer(string service, string method, string body)
        {
            lock (data)
            {
                try
                {
                    JArray args = (JArray)Parse(string.IsNullOrEmpty(body) ? "[]" : body);
                    return new KeyValuePair<int, string>(200, Write(Call(service + "." + method, args)));
                }
                catch (Fault fault)
                {
                    JObject error = new JObject { ["class"] = "com.branovia.finder.api.exception." + fault.Message, ["message"] = fault.Message };
                    return new KeyValuePair<int, string>(500, Write(error));
                }
            }
        }

        private JToken Call(string call, JArray a)
        {
            switch (call)
            {
                case "auth.auth": return Auth((JObject)a[0]);
                case "auth.requestCredential": return RequestCredential((string)a[0]["data"], (string)a[2]);
                case "geo.getCoordForZipcode": return ZipCoordinate((string)a[0]);
            }
            Session session = SessionOf(a[0]);
            if (call == "signup.getSignUpPhoneInfo") return PhoneInfo(session.Phone);
            if (call == "signup.signUp") return SignUp(session, (JObject)a[1], (string)a[2], (string)a[3], (string)a[4], (JArray)a[5]);
            if (call == "geo.geocode") return Geocode((JObject)a[1]);
            if (call == "geo.reverseGeocode") return Nearest((long)a[1]["latitude"], (long)a[1]["longitude"]);
            JObject account = session.Account ?? throw new Fault("AuthorizationException$NotPermitted");
            switch (call)
            {
                case "account.getAccountData":
                    return new JObject { ["id"] = account["id"], ["name"] = account["name"], ["contactPhone"] = account["contactPhone"] ?? account["phone"], ["email"] = account["email"],
                        ["timezone"] = account["timezone"], ["isSuspended"] = false, ["zipcode"] = account["zipcode"] };
                case "account.changeAccountEmail": account["email"] = a[1]; return true;
                case "account.changeAccountTimezone": account["timezone"] = a[1]; return true;
                case "auth.changePassword":
                    if ((string)account["password"] != (string)a[1]) throw new Fault("AuthenticationException$BadCredentials");
                    account["password"] = a[2];
                    return true;
                case "asset.getAssets": return new JArray(List(account, "members").Select(Asset));
                case "asset.getNonAddedPhones": return new JArray(NonAddedPhones(account).Select(PhoneAccount));
                case "asset.addAsset": return Asset(AddMember(account, (string)a[1]["displayName"], (string)a[1]["mdn"]));
                case "asset.updateAsset": Item(account, "members", (long)a[1]["id"])["name"] = a[1]["name"]; return true;
                case "asset.deleteAsset": Item(account, "members", (long)a[1]).Remove(); return true;
                case "landmark.getLandmarks": return new JArray(List(account, "places").Select(Landmark));
                case "landmark.addLandmark": return Landmark(AddPlace(account, (JObject)a[1], (JObject)a[2], (string)a[3]));
                case "landmark.updateLandmark": return UpdatePlace(account, (JObject)a[1]);
                case "landmark.deleteLandmark":
                    Item(account, "places", (long)a[1]).Remove();
                    foreach (JToken check in List(account, "schedules").Where(s => (long)s["landmarkId"] == (long)a[1]).ToList()) check.Remove();
                    return true;
                case "alert.getScheduleChecks": return new JArray(List(account, "schedules"));
                case "alert.addScheduleCheck": return AddSchedule(account, (JObject)a[1]);
                case "alert.updateScheduleCheck": Item(account, "schedules", (long)a[1]["id"]).Replace(Schedule((JObject)a[1], (long)a[1]["id"])); return true;
                case "alert.deleteScheduleCheck": Item(account, "schedules", (long)a[1]).Remove(); return true;
                case "location.requestLocation": return RequestLocation(account, (long)a[1]);
                case "location.checkLocationRequestStatus": return CheckLocation(account, string.Join(",", a[1].Select(b => (int)b)));
                case "history.getLocationHistoryForAsset": return History(account, (long)a[1], (DateTime)a[2], (DateTime)a[3], (int)a[4]);
            }
            throw new Fault("OperationException$InvalidParameter");
        }

        // ---- sessions and sign-in ----

        private Session SessionOf(JToken token)
        {
            string key = token is JObject && token["sessionId"] != null ? string.Join(",", token["sessionId"].Select(b => (int)b)) : "";
            int minutes = (int?)data["sessionMinutes"] ?? 30;
            if (!sessions.TryGetValue(key, out Session session) || DateTime.UtcNow - session.LastUsed > TimeSpan.FromMinutes(minutes))
                throw new Fault("AuthorizationException$InvalidToken");
            session.LastUsed = DateTime.UtcNow;
            return session;
        }

        /// <summary>Signs in with the account's password, or (before sign-up) with the code sent to the phone.</summary>
        private JObject Auth(JObject credential)
        {
            string phone = (string)credential["phoneNumber"], password = (string)credential["password"];
            JObject account = AccountOf(phone);
            bool byCode = codes.TryGetValue(phone ?? "", out string code) && code == password;
            if (!(account != null && (string)account["password"] == password) && !byCode)
                throw new Fault("AuthenticationException$BadCredentials");
            byte[] id = new byte[8];
            random.NextBytes(id);
            sessions[string.Join(",", id.Select(b => (int)b))] = new Session { Phone = phone, Account = byCode ? null : account, LastUsed = DateTime.UtcNow };
            return new JObject
            {
                ["token"] = new JObject { ["class"] = "com.branovia.finder.core.v1.dto.TAuthToken", ["sessionId"] = new JArray(id.Select(b => (int)b)) },
                ["loginInfo"] = new JObject
                {
                    ["allowed"] = new JArray(byCode ? "SIGN_UP" : "SHOW_ACCOUNT_DETAILS"),
                    ["timezone"] = account == null ? "US/Pacific" : account["timezone"], ["locale"] = "en_US",
                },
            };
        }

        /// <summary>A code by text message to sign up with, or a password-reset mail to the account of the phone.</summary>
        private JObject RequestCredential(string phone, string purpose)
        {
            JObject account = AccountOf(phone);
            if (purpose == "RESET_PASSWORD")
            {
                if (account == null) throw new Fault("AuthenticationException$NoSuchAccount");
                Messages.WriteLine("[mail to " + account["email"] + "] reset your password with the token " + Guid.NewGuid().ToString("N"));
                return new JObject { ["actionTaken"] = "EMAIL_SENT", ["authReset"] = true, ["resend"] = false };
            }
            bool resend = codes.ContainsKey(phone);
            codes[phone] = random.Next(100000, 1000000).ToString(CultureInfo.InvariantCulture);
            Messages.WriteLine("[text to " + phone + "] your verification code is " + codes[phone]);
            return new JObject { ["actionTaken"] = "SMS_SENT", ["authReset"] = false, ["resend"] = resend };
        }

        private JObject PhoneInfo(string phone)
        {
            JArray phones = new JArray(CarrierPhones(phone).Select(p => new JObject
            {
                ["mdn"] = p, ["available"] = AccountOf(p) != null ? "ALREADY_REGISTERED" : "SERVICE_ALLOWED",
                ["alreadyBilled"] = false, ["highQualityLocatable"] = true, ["lowQualityLocatable"] = true,
            }));
            return new JObject { ["phones"] = phones };
        }

        /// <summary>Makes the account of the phone signed in by code; the session is then the account's.</summary>
        private bool SignUp(Session session, JObject credential, string contactPhone, string email, string zipcode, JArray assets)
        {
            if (AccountOf(session.Phone) != null) throw new Fault("OperationException$DuplicateAccount");
            JObject account = new JObject
            {
                ["id"] = ++nextId, ["name"] = session.Phone, ["phone"] = session.Phone, ["password"] = credential["password"], ["email"] = email,
                ["timezone"] = "US/Pacific", ["zipcode"] = zipcode, ["contactPhone"] = contactPhone,
                ["members"] = new JArray(), ["places"] = new JArray(), ["schedules"] = new JArray(), ["history"] = new JArray(),
            };
            ((JArray)data["accounts"]).Add(account);
            foreach (JObject asset in assets)
                AddMember(account, (string)asset["displayName"], (string)asset["mdn"]);
            codes.Remove(session.Phone);
            session.Account = account;
            return true;
        }

        // ---- members ----

        private JObject AddMember(JObject account, string name, string phone)
        {
            if (List(account, "members").Any(m => (string)m["phone"] == phone)) throw new Fault("OperationException$ChildAlreadyExists");
            if (!CarrierPhones((string)account["phone"]).Contains(phone)) throw new Fault("OperationException$NotFound");
            if (List(account, "members").Count() >= 5) throw new Fault("OperationException$AlreadyAtMaximum");
            JObject member = new JObject { ["id"] = ++nextId, ["name"] = name, ["phone"] = phone };
            List(account, "members").Add(member);
            return member;
        }

        private IEnumerable<string> NonAddedPhones(JObject account)
        {
            return CarrierPhones((string)account["phone"]).Where(p => !List(account, "members").Any(m => (string)m["phone"] == p));
        }

        private static JObject Asset(JToken member)
        {
            return new JObject
            {
                ["class"] = "com.branovia.finder.core.v1.dto.TAsset", ["id"] = member["id"], ["name"] = member["name"], ["contactPhone"] = member["phone"],
                ["permittedToLocate"] = true, ["beingTracked"] = false, ["locateNotification"] = "PERIODICALLY",
            };
        }

        private static JObject PhoneAccount(string phone)
        {
            return new JObject
            {
                ["mdn"] = phone, ["network"] = "GSM", ["status"] = "ACTIVE", ["allowParentRole"] = true, ["allowChildRole"] = true,
                ["highQualityLocatable"] = true, ["lowQualityLocatable"] = true,
            };
        }

        // ---- places and schedules ----

        private JObject AddPlace(JObject account, JObject location, JObject address, string name)
        {
            if (List(account, "places").Any(p => (string)p["name"] == name)) throw new Fault("OperationException$Duplicate");
            JObject place = new JObject
            {
                ["id"] = ++nextId, ["name"] = name, ["address"] = AddressOf(address),
                ["latitude"] = location["latitude"], ["longitude"] = location["longitude"],
            };
            List(account, "places").Add(place);
            return place;
        }

        private bool UpdatePlace(JObject account, JObject landmark)
        {
            long id = (long)landmark["id"];
            if (List(account, "places").Any(p => (string)p["name"] == (string)landmark["name"] && (long)p["id"] != id)) throw new Fault("OperationException$DuplicateName");
            JObject place = Item(account, "places", id);
            place["name"] = landmark["name"];
            place["address"] = AddressOf((JObject)landmark["address"]);
            place["latitude"] = landmark["location"]["latitude"];
            place["longitude"] = landmark["location"]["longitude"];
            return true;
        }

        private static JObject Landmark(JToken place)
        {
            return new JObject
            {
                ["class"] = "com.branovia.finder.core.v1.dto.TLandmark", ["id"] = place["id"], ["name"] = place["name"], ["address"] = place["address"],
                ["location"] = new JObject { ["latitude"] = place["latitude"], ["longitude"] = place["longitude"] },
            };
        }

        private JObject AddSchedule(JObject account, JObject check)
        {
            Item(account, "members", (long)check["assetId"]);
            Item(account, "places", (long)check["landmarkId"]);
            JObject schedule = Schedule(check, ++nextId);
            List(account, "schedules").Add(schedule);
            return schedule;
        }

        private static JObject Schedule(JObject check, long id)
        {
            JObject schedule = (JObject)check.DeepClone();
            schedule["id"] = id;
            schedule["class"] = "com.branovia.finder.core.v1.dto.alert.TScheduleCheck";
            return schedule;
        }

        // ---- locating and history ----

        private JObject RequestLocation(JObject account, long assetId)
        {
            JObject member = Item(account, "members", assetId);
            byte[] id = new byte[8];
            random.NextBytes(id);
            JObject job = new JObject { ["assetId"] = assetId, ["phone"] = member["phone"], ["jobId"] = new JArray(id.Select(b => (int)b)), ["ready"] = DateTime.UtcNow.AddSeconds((double?)data["locateSeconds"] ?? 5) };
            jobs[string.Join(",", id.Select(b => (int)b))] = job;
            return Job(job, false, null);
        }

        /// <summary>Pending until the locate has taken its time; then where the phone is (kept in the history), or the failure.</summary>
        private JObject CheckLocation(JObject account, string jobId)
        {
            if (!jobs.TryGetValue(jobId, out JObject job)) throw new Fault("OperationException$NotFound");
            if (DateTime.UtcNow < (DateTime)job["ready"]) return Job(job, false, null);
            jobs.Remove(jobId);
            string now = DateTimeOffset.Now.ToString(TimeFormat, CultureInfo.InvariantCulture);
            JObject position = (JObject)data["positions"][(string)job["phone"]];
            if (position == null)
                return Job(job, true, new JObject { ["observedTime"] = now, ["locationErrorCode"] = "DEVICE_UNREACHABLE", ["majorCode"] = 1, ["minorCode"] = 0 });
            JObject located = new JObject { ["assetId"] = job["assetId"], ["dateRecorded"] = now, ["latitude"] = position["latitude"], ["longitude"] = position["longitude"], ["radius"] = position["radius"] };
            List(account, "history").Add(located);
            return Job(job, true, LocateData(located));
        }

        private static JObject Job(JObject job, bool completed, JObject result)
        {
            bool success = result != null && result["locationErrorCode"] == null;
            return new JObject { ["assetId"] = job["assetId"], ["completed"] = completed, ["jobId"] = job["jobId"], ["result"] = result, ["success"] = success };
        }

        private JObject LocateData(JToken located)
        {
            return new JObject
            {
                ["observedTime"] = located["dateRecorded"],
                ["longLat"] = new JObject { ["latitude"] = located["latitude"], ["longitude"] = located["longitude"] },
                ["accuracy"] = new JObject { ["majorRadius"] = located["radius"], ["minorRadius"] = located["radius"], ["confidence"] = 0.68, ["angle"] = 0 },
                ["reverseGeocodedAddress"] = Nearest((long)located["latitude"], (long)located["longitude"]),
            };
        }

        /// <summary>The member's located positions recorded in the window (the phone's local times), newest last, at most count.</summary>
        private JArray History(JObject account, long assetId, DateTime from, DateTime to, int count)
        {
            JToken member = Item(account, "members", assetId);
            var located = List(account, "history").Where(h => (long)h["assetId"] == assetId)
                .Select(h => new { h, at = DateTimeOffset.ParseExact((string)h["dateRecorded"], TimeFormat, CultureInfo.InvariantCulture).LocalDateTime })
                .Where(x => x.at >= from && x.at < to).OrderBy(x => x.at).Take(count);
            return new JArray(located.Select(x => new JObject
            {
                ["assetId"] = assetId, ["assetName"] = member["name"], ["dateRecorded"] = x.h["dateRecorded"], ["result"] = LocateData(x.h),
            }));
        }

        // ---- geocoding ----

        private JObject ZipCoordinate(string zipcode)
        {
            JToken known = data["addresses"].FirstOrDefault(a => (string)a["zipcode"] == zipcode) ?? throw new Fault("GeoException$NoData");
            return new JObject { ["latitude"] = known["latitude"], ["longitude"] = known["longitude"] };
        }

        /// <summary>The known addresses that have every part given (street, city, state, zip; case and spaces aside).</summary>
        private JArray Geocode(JObject address)
        {
            string[] parts = { "streetaddr", "city", "state", "zipcode" };
            Func<JToken, string, string> text = (o, p) => ((string)o[p] ?? "").Trim().ToLowerInvariant();
            return new JArray(data["addresses"].Where(known => parts.All(p => text(address, p).Length == 0 || text(known, p).Contains(text(address, p))))
                .Select(known => new JObject { ["address"] = AddressOf((JObject)known), ["coord"] = new JObject { ["latitude"] = known["latitude"], ["longitude"] = known["longitude"] } }));
        }

        /// <summary>The known address nearest to the point (reverse geocoding); null when none is known.</summary>
        private JObject Nearest(long latitude, long longitude)
        {
            JToken nearest = data["addresses"].OrderBy(a => Math.Pow((long)a["latitude"] - latitude, 2) + Math.Pow((long)a["longitude"] - longitude, 2)).FirstOrDefault();
            return nearest == null ? null : AddressOf((JObject)nearest);
        }

        private static JObject AddressOf(JObject address)
        {
            JObject result = new JObject { ["class"] = "com.branovia.finder.core.v1.dto.TAddress" };
            foreach (string part in new[] { "streetaddr", "city", "state", "zipcode", "country" })
                if (address[part] != null && address[part].Type != JTokenType.Null) result[part] = address[part];
            return result;
        }

        // ---- data ----

        private JObject AccountOf(string phone)
        {
            return (JObject)data["accounts"].FirstOrDefault(a => (string)a["phone"] == phone);
        }

        private IEnumerable<string> CarrierPhones(string phone)
        {
            JToken line = data["carrierAccounts"].FirstOrDefault(c => c.Any(p => (string)p == phone));
            return line == null ? new[] { phone } : line.Select(p => (string)p);
        }

        private static JArray List(JObject account, string name)
        {
            if (account[name] == null) account[name] = new JArray();
            return (JArray)account[name];
        }

        private static JObject Item(JObject account, string list, long id)
        {
            return (JObject)List(account, list).FirstOrDefault(i => (long)i["id"] == id) ?? throw new Fault("OperationException$NotFound");
        }

        // Times are kept as the text they came in.
        private static JToken Parse(string json)
        {
            using (Newtonsoft.Json.JsonTextReader reader = new Newtonsoft.Json.JsonTextReader(new StringReader(json)) { DateParseHandling = Newtonsoft.Json.DateParseHandling.None })
                return JToken.ReadFrom(reader);
        }

        /// <summary>JSON as the service writes it: { "name" : value, ... }, the form the app's reader looks for.</summary>
        private static string Write(JToken token)
        {
            switch (token.Type)
            {
                case JTokenType.Object:
                    return "{ " + string.Join(", ", ((JObject)token).Properties().Select(p => Newtonsoft.Json.JsonConvert.ToString(p.Name) + " : " + Write(p.Value))) + " }";
                case JTokenType.Array:
                    return "[ " + string.Join(", ", token.Select(Write)) + " ]";
                default:
                    return token.ToString(Newtonsoft.Json.Formatting.None);
            }
        }

        // ---- HTTP ----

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
                response.KeepAlive = false;
                KeyValuePair<int, string> answer;
                string path = context.Request.Url.AbsolutePath;
                if (path.EndsWith("/finderApiPaths.json"))
                    answer = new KeyValuePair<int, string>(200, Write(new JObject { ["v1"] = new JObject { ["json"] = Address + "finder-api/json" } }));
                else if (path == "/finder-api/json")
                {
                    string body;
                    using (StreamReader reader = new StreamReader(context.Request.InputStream, Encoding.UTF8)) body = reader.ReadToEnd();
                    answer = Answer(context.Request.QueryString["service"], context.Request.QueryString["method"], body);
                }
                else answer = new KeyValuePair<int, string>(404, "");
                byte[] bytes = Encoding.UTF8.GetBytes(answer.Value);
                response.StatusCode = answer.Key;
                response.ContentType = "application/json";
                response.OutputStream.Write(bytes, 0, bytes.Length);
            }
        }

        public void Dispose()
        {
            listener.Close();
        }
    }
}
