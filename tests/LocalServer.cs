using System;
using System.Net;
using System.Net.Sockets;
using System.Threading.Tasks;

namespace Tests
{
    /// <summary>An HTTP server on 127.0.0.1 that answers each request with the test's handler.</summary>
    internal sealed class LocalServer : IDisposable
    {
        private readonly HttpListener listener = new HttpListener();

        public LocalServer(Action<HttpListenerContext> handler)
        {
            var probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            int port = ((IPEndPoint)probe.LocalEndpoint).Port;
            probe.Stop();
            Url = "http://127.0.0.1:" + port + "/";
            listener.Prefixes.Add(Url);
            listener.Start();
            Task.Run(async () =>
            {
                while (listener.IsListening)
                {
                    HttpListenerContext ctx;
                    try { ctx = await listener.GetContextAsync(); } catch { return; }
                    _ = Task.Run(() => { try { handler(ctx); } catch { } });
                }
            });
        }

        public string Url { get; private set; }

        public void Dispose() { listener.Close(); }
    }
}
