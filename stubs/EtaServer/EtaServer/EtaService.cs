// Replaces the navigation service's ETA action for the phone's ETA tile agent: answers HTTP POSTs to
// /resource-cserver/alrovia-server-pb on 127.0.0.1. The body is a run of blocks, each a 4-byte little-endian length,
// an action id (UTF-8), a 4-byte length and a protocol buffers payload: "profile" (the user's, not read here), then
// "GET_ETA" with the request. The answer is one "GET_ETA" block: per item, the straight-line distance from origin to
// destination and the time to drive it at 50 km/h (no traffic: the dynamic ETA is the static one), status 0; a
// request with no items or a coordinate off the globe gets status 1 and an error message, and no results.
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using ProtoBuf;

namespace EtaServer
{
    public sealed class EtaService : IDisposable
    {
        public const string ServicePath = "/resource-cserver/alrovia-server-pb";
        public const string EtaAction = "GET_ETA";
        public const double MetresPerSecond = 50 / 3.6;
        private const double Scale = 100000;

        private readonly HttpListener listener = new HttpListener();

        public EtaService(int port = 0)
        {
            if (port == 0)
            {
                TcpListener probe = new TcpListener(IPAddress.Loopback, 0);
                probe.Start();
                port = ((IPEndPoint)probe.LocalEndpoint).Port;
                probe.Stop();
            }
            Address = new Uri("http://127.0.0.1:" + port + ServicePath);
            listener.Prefixes.Add("http://127.0.0.1:" + port + "/");
            listener.Start();
            new Thread(Serve) { IsBackground = true, Name = "EtaServer" }.Start();
        }

        /// <summary>The service's address, e.g. http://127.0.0.1:5751/resource-cserver/alrovia-server-pb.</summary>
        public Uri Address { get; private set; }

        /// <summary>A line for each answer given.</summary>
        public event Action<string> Answered;

        /// <summary>The answer to a request's ETA payload.</summary>
        public EtaResponse Answer(EtaRequest request)
        {
            EtaResponse response = new EtaResponse();
            foreach (EtaRequestItem item in request.Items)
            {
                if (Math.Abs(item.OriginLat) > 90 * Scale || Math.Abs(item.DestLat) > 90 * Scale
                    || Math.Abs(item.OriginLon) > 180 * Scale || Math.Abs(item.DestLon) > 180 * Scale)
                {
                    return new EtaResponse { Status = 1, ErrorMessage = "Invalid coordinate." };
                }
                double distance = Distance(item.OriginLat / Scale, item.OriginLon / Scale, item.DestLat / Scale, item.DestLon / Scale);
                long eta = (long)Math.Round(distance / MetresPerSecond);
                response.Results.Add(new EtaResult { StaticEta = eta, DynamicEta = eta, Distance = Math.Round(distance) });
                Say(string.Format("ETA {0},{1} -> {2},{3}: {4:0.0} km, {5} s", item.OriginLat / Scale, item.OriginLon / Scale,
                    item.DestLat / Scale, item.DestLon / Scale, distance / 1000, eta));
            }
            if (response.Results.Count == 0)
            {
                return new EtaResponse { Status = 1, ErrorMessage = "No destination." };
            }
            return response;
        }

        /// <summary>Great-circle distance in metres.</summary>
        private static double Distance(double lat1, double lon1, double lat2, double lon2)
        {
            double rad = Math.PI / 180;
            double a = Math.Pow(Math.Sin((lat2 - lat1) * rad / 2), 2)
                + Math.Cos(lat1 * rad) * Math.Cos(lat2 * rad) * Math.Pow(Math.Sin((lon2 - lon1) * rad / 2), 2);
            return 2 * 6371000 * Math.Asin(Math.Sqrt(a));
        }

        private void Say(string line)
        {
            Action<string> answered = Answered;
            if (answered != null) answered(line);
        }

        private void Serve()
        {
            while (listener.IsListening)
            {
                HttpListenerContext context;
                try { context = listener.GetContext(); }
                catch (Exception) { return; }
                ThreadPool.QueueUserWorkItem(_ =>
                {
                    // A client that goes away before its answer is written ends only its own request.
                    try { Handle(context); }
                    catch (HttpListenerException) { }
                });
            }
        }

        private void Handle(HttpListenerContext context)
        {
            using (HttpListenerResponse response = context.Response)
            {
                if (context.Request.Url.AbsolutePath != ServicePath || context.Request.HttpMethod != "POST")
                {
                    response.StatusCode = context.Request.Url.AbsolutePath != ServicePath ? 404 : 405;
                    return;
                }
                MemoryStream body = new MemoryStream();
                context.Request.InputStream.CopyTo(body);
                byte[] payload = Block(body.ToArray(), EtaAction);
                if (payload == null)
                {
                    response.StatusCode = 400;
                    return;
                }
                MemoryStream answer = new MemoryStream();
                Serializer.Serialize(answer, Answer(Serializer.Deserialize<EtaRequest>(new MemoryStream(payload))));
                byte[] id = Encoding.UTF8.GetBytes(EtaAction);
                MemoryStream block = new MemoryStream();
                BinaryWriter writer = new BinaryWriter(block);
                writer.Write(id.Length);
                writer.Write(id);
                writer.Write((int)answer.Length);
                writer.Write(answer.ToArray());
                response.ContentLength64 = block.Length;
                response.OutputStream.Write(block.ToArray(), 0, (int)block.Length);
            }
        }

        /// <summary>The payload of the body's block with the action id, or null when it has none or is cut short.</summary>
        private static byte[] Block(byte[] body, string action)
        {
            BinaryReader reader = new BinaryReader(new MemoryStream(body));
            try
            {
                while (reader.BaseStream.Position < body.Length)
                {
                    string id = Encoding.UTF8.GetString(reader.ReadBytes(reader.ReadInt32()));
                    int length = reader.ReadInt32();
                    byte[] payload = reader.ReadBytes(length);
                    if (payload.Length != length) return null;
                    if (id == action) return payload;
                }
            }
            catch (Exception e) when (e is EndOfStreamException || e is ArgumentException)
            {
            }
            return null;
        }

        public void Dispose()
        {
            listener.Close();
        }
    }
}
