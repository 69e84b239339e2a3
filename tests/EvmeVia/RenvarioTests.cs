using System;
using System.Collections.Generic;
using System.IO;
using System.IO.IsolatedStorage;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using EvmeVia;
using Xunit;

namespace Tests.EvmeVia
{
    public class RenvarioTests
    {
        /// <summary>The test's own collector on 127.0.0.1, reached as the web proxy: it keeps each requested URL and answers 200.</summary>
        internal sealed class Collector : IDisposable
        {
            private readonly TcpListener listener = new TcpListener(IPAddress.Loopback, 0);
            private readonly List<string> urls = new List<string>();
            private readonly IWebProxy proxy = WebRequest.DefaultWebProxy;

            public Collector()
            {
                listener.Start();
                WebRequest.DefaultWebProxy = new WebProxy("http://127.0.0.1:" + ((IPEndPoint)listener.LocalEndpoint).Port);
                Task.Run(Serve);
                // An earlier run's files stay in the store; with the folder there, no install message races the session.
                IsolatedStorageFile.GetUserStoreForApplication().CreateDirectory("Renvario");
            }

            private async Task Serve()
            {
                while (true)
                {
                    using (TcpClient client = await listener.AcceptTcpClientAsync())
                    using (NetworkStream stream = client.GetStream())
                    {
                        StreamReader reader = new StreamReader(stream, Encoding.ASCII);
                        string requestLine = reader.ReadLine();
                        while (!string.IsNullOrEmpty(reader.ReadLine())) { }
                        lock (urls) urls.Add(requestLine.Split(' ')[1]);
                        byte[] answer = Encoding.ASCII.GetBytes("HTTP/1.1 200 OK\r\nContent-Length: 0\r\nConnection: close\r\n\r\n");
                        stream.Write(answer, 0, answer.Length);
                    }
                }
            }

            public string WaitFor(string part)
            {
                for (int i = 0; i < 200; i++)
                {
                    lock (urls)
                    {
                        string url = urls.FirstOrDefault(u => u.Contains(part));
                        if (url != null) { urls.Remove(url); return url; }
                    }
                    Thread.Sleep(50);
                }
                throw new TimeoutException("no request with " + part);
            }

            public void Dispose()
            {
                Renvario.StopSession();
                WebRequest.DefaultWebProxy = proxy;
                listener.Stop();
            }
        }

        [Fact]
        public void EventsRevenueAndDeviceInformationReachTheServerUnderTheSender()
        {
            using (Collector collector = new Collector())
            {
                Renvario.StartSession("key1", senderId: "4242");
                Assert.StartsWith("http://api.geo.renvario.net/api/v1/key1/pgr/?s=4242&ts=", collector.WaitFor("/pgr/"));
                Assert.Equal("4242", Renvario.GetSenderId());

                Renvario.CustomEvent(RenvarioEvent.MapClicked, RenvarioEventCategory.Maps, "", null, 2);
                Assert.EndsWith("&n=Map_Clicked&st1=Maps&l=2", collector.WaitFor("/evt/"));
                Renvario.RevenueTracking("0.99");
                Assert.EndsWith("&v=0.99", collector.WaitFor("/mtu/"));
                Renvario.SendDeviceInformation("1.2", "WP8");
                Assert.Contains("&v_maj=1.2&d=WP8&os=", collector.WaitFor("/cpu/"));
            }
            Assert.Null(Renvario.GetSenderId());
            Renvario.CustomEvent(RenvarioEvent.MapClicked, RenvarioEventCategory.Maps);
        }

        [Fact]
        public void TestServersGetTheMessages_AndAGeneratedSenderIdIsKeptForTheNextSession()
        {
            using (Collector collector = new Collector())
            {
                Renvario.StartSession("key2", enableTest: true);
                string first = collector.WaitFor("/pgr/");
                Assert.StartsWith("http://test-server.renvario.com/api/v1/key2/pgr/?s=" + Renvario.GetSenderId() + "&ts=", first);
                Assert.True(ulong.TryParse(Renvario.GetSenderId(), out _));
                string sender = Renvario.GetSenderId();
                Renvario.StopSession();

                Renvario.StartSession("key2", enableTest: true);
                collector.WaitFor("/pgr/");
                Assert.Equal(sender, Renvario.GetSenderId());
            }
        }
    }
}
