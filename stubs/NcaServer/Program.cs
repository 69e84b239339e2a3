// Replaces the phone's local agent that 060 reads: `dotnet run --project stubs/NcaServer -- <nca.json>` answers on
// localhost:9000 (the agent's address on the phone) until stopped (Ctrl+C). The data file names the users and their
// secrets, the agent's status codes and the notifications. Each request must carry "Authorization: NCA USER:SIGNATURE",
// the HMAC-SHA256 of its path with the user's secret: GET /status streams "Status: CODE" a chunk each (code 1, not
// authorized, for a wrong signature); POST .../users/USER/devices/DEVICE/Notification streams the notifications
// and stays open a minute (401 for a wrong signature).
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Security.Cryptography;
using System.Text;
using System.Text.Json;
using System.Threading;

namespace NcaServer
{
    public static class Program
    {
        public static int Main(string[] args)
        {
            if (args.Length < 1)
            {
                Console.Error.WriteLine("usage: NcaServer <nca.json>");
                return 2;
            }
            JsonElement data = JsonDocument.Parse(File.ReadAllText(args[0])).RootElement;
            var listener = new HttpListener();
            listener.Prefixes.Add("http://localhost:9000/");
            listener.Start();
            Console.WriteLine("Local agent on http://localhost:9000/ (Ctrl+C stops it)");
            while (true)
            {
                HttpListenerContext context = listener.GetContext();
                ThreadPool.QueueUserWorkItem(_ => Answer(context, data));
            }
        }

        private static void Answer(HttpListenerContext context, JsonElement data)
        {
            string path = context.Request.Url.AbsolutePath;
            bool signed = IsSigned(context.Request.Headers["Authorization"], path, data.GetProperty("users"));
            Console.WriteLine(context.Request.HttpMethod + " " + path + (signed ? string.Empty : " (wrong signature)"));
            IEnumerable<string> chunks;
            if (path == "/status")
                chunks = signed ? data.GetProperty("status").EnumerateArray().Select(c => "Status: " + c.GetInt32()) : new[] { "Status: 1" };
            else if (path.EndsWith("/Notification") && context.Request.HttpMethod == "POST" && signed)
                chunks = data.GetProperty("notifications").EnumerateArray().Select(n => n.GetRawText());
            else
            {
                context.Response.StatusCode = signed ? 404 : 401;
                context.Response.Close();
                return;
            }
            context.Response.SendChunked = true;
            context.Response.ContentType = "text/plain";
            try
            {
                foreach (string chunk in chunks)
                {
                    byte[] bytes = Encoding.UTF8.GetBytes(chunk);
                    context.Response.OutputStream.Write(bytes, 0, bytes.Length);
                    context.Response.OutputStream.Flush();
                    Thread.Sleep(500);
                }
                // The notification stream stays open a while for more, as the agent's does.
                if (path != "/status")
                    Thread.Sleep(60000);
                context.Response.Close();
            }
            catch (HttpListenerException)
            {
                // The reader went away.
            }
        }

        private static bool IsSigned(string authorization, string path, JsonElement users)
        {
            if (authorization == null || !authorization.StartsWith("NCA ") || authorization.IndexOf(':') < 0)
                return false;
            string user = authorization.Substring(4, authorization.IndexOf(':') - 4);
            JsonElement secret;
            if (!users.TryGetProperty(user, out secret))
                return false;
            using (var hmac = new HMACSHA256(Encoding.UTF8.GetBytes(secret.GetString())))
                return authorization == "NCA " + user + ":" + Convert.ToBase64String(hmac.ComputeHash(Encoding.UTF8.GetBytes(path)));
        }
    }
}
