// Replaces the care servers that 019 calls: `dotnet run --project stubs/CareServer -- <feed.xml> [port] [hidden service ...]`
// serves on 127.0.0.1 until stopped (Ctrl+C): GET /feed answers the Atom feed file; GET .../indevice/SERVICE?slc=..&sll=..
// redirects to the service's page in the user's language, or to /hidemenuitem for a service named as hidden;
// anything else is not found.
using System;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;

namespace CareServer
{
    public static class Program
    {
        public static int Main(string[] args)
        {
            if (args.Length < 1)
            {
                Console.Error.WriteLine("usage: CareServer <feed.xml> [port] [hidden service ...]");
                return 2;
            }
            string feed = File.ReadAllText(args[0]);
            string address = "http://127.0.0.1:" + (args.Length > 1 ? args[1] : "5760") + "/";
            var hidden = args.Skip(2).Select(s => s.ToLowerInvariant()).ToList();
            var listener = new HttpListener();
            listener.Prefixes.Add(address);
            listener.Start();
            Console.WriteLine("Care server on " + address + " (Ctrl+C stops it)");
            while (true)
            {
                HttpListenerContext context = listener.GetContext();
                string path = context.Request.Url.AbsolutePath.TrimEnd('/');
                string service = path.Substring(path.LastIndexOf('/') + 1).ToLowerInvariant();
                byte[] body = new byte[0];
                if (path == "/feed")
                {
                    context.Response.ContentType = "application/atom+xml";
                    body = Encoding.UTF8.GetBytes(feed);
                }
                else if (path.Contains("/indevice/"))
                {
                    context.Response.StatusCode = 302;
                    context.Response.RedirectLocation = address + (hidden.Contains(service)
                        ? "hidemenuitem" : service + "/" + (context.Request.QueryString["sll"] ?? "en"));
                }
                else
                {
                    context.Response.StatusCode = 404;
                }
                Console.WriteLine(context.Request.HttpMethod + " " + context.Request.Url.PathAndQuery + " -> " + context.Response.StatusCode);
                context.Response.OutputStream.Write(body, 0, body.Length);
                context.Response.Close();
            }
        }
    }
}
