using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using libnca;
using Xunit;

namespace Tests.libnca
{
    public class ReaderTests
    {
        [Fact]
        public void StatusReader_FollowsTheStatusStreamOfTheNca()
        {
            var statuses = new BlockingCollection<eServerStatus>();
            using (var server = new NcaServer((i, s) =>
            {
                Head(s);
                Chunk(s, "Status: 101");
                Thread.Sleep(100);
                Chunk(s, "Status: busy");
                Chunk(s, "");
            }))
            {
                var reader = new StatusReader();
                reader.statusStateChanged += (o, e) => statuses.Add(e.Code);
                reader.start(new NCAServer("anna", "s3cret"));

                Assert.Equal(eServerStatus.NCAStatusConnected, Take(statuses));
                Assert.True(reader.isOnline());
                // A number that can't be read makes the status Invalid.
                Assert.Equal(eServerStatus.NCAStatusInvalid, Take(statuses));
                Assert.True(reader.isError());

                string request = Take(server.Requests);
                Assert.StartsWith("GET /status HTTP/1.1\r\n", request);
                Assert.Contains("User-Agent: nca_oba\r\n", request);
                Assert.Contains("Authorization: " + new NCAServer("anna", "s3cret").sign("/status") + "\r\n", request);
            }
        }

        [Fact]
        public void NotificationReader_DeliversNotifications_AndReopensADroppedStreamUntilStopped()
        {
            var contents = new BlockingCollection<string>();
            var states = new BlockingCollection<bool>();
            using (var server = new NcaServer((i, s) =>
            {
                Head(s);
                if (i == 0)
                {
                    Chunk(s, "{\"id\":\"7\",\"type\":\"device\",\"meta\":{\"friendly_name\":\"Tablet\",\"meta\":{\"pairing_status\":\"paired\"}}}");
                    Chunk(s, "");
                }
                else
                {
                    Thread.Sleep(5000);
                }
            }))
            {
                var reader = new NotificationReader("anna", "dev-1", false);
                reader.notificationEvent += (o, e) => contents.Add(e.Content);
                reader.StateChanged += (o, e) => states.Add(e.Connected);
                reader.start(new NCAServer("anna", "s3cret"));

                Notification n = data.ReadToObject<Notification>(Take(contents));
                Assert.Equal("Tablet", n.meta.friendly_name);
                Assert.Equal("paired", n.meta.meta.pairing_status);
                Assert.True(Take(states));
                Assert.False(Take(states));
                Assert.True(Take(states));

                string first = Take(server.Requests);
                Assert.StartsWith("POST /api/v1.0/users/anna/devices/dev-1/Notification HTTP/1.1\r\n", first);
                Assert.EndsWith(NotificationReader.generateNotificationContent(false), first);
                Assert.StartsWith("POST /api/v1.0/users/anna/devices/dev-1/Notification", Take(server.Requests));

                reader.stop();
                Assert.False(server.Requests.TryTake(out _, 500));
                Assert.False(reader.isConnected());
            }
        }

        [Theory]
        [InlineData(0, eServerStatus.NCAStatusInvalid, true)]
        [InlineData(1, eServerStatus.NCAStatusNotAuthorized, true)]
        [InlineData(100, eServerStatus.NCAStatusRunning, false)]
        [InlineData(101, eServerStatus.NCAStatusConnected, false)]
        [InlineData(102, eServerStatus.NCAStatusNotConnected, false)]
        [InlineData(103, eServerStatus.NCAStatusNeedUpdate, true)]
        [InlineData(104, eServerStatus.NCAStatusUnknownUser, true)]
        [InlineData(105, eServerStatus.NCAStatusUnknown, true)]
        public void StatusCodes_MapToServerStates(int code, eServerStatus status, bool isError)
        {
            Assert.Equal(status, StatusReader.getStatusFromStatusCode(code));
            var statuses = new BlockingCollection<eServerStatus>();
            using (new NcaServer((i, s) => { Head(s); Chunk(s, "Status: " + code); Chunk(s, ""); }))
            {
                var reader = new StatusReader();
                reader.statusStateChanged += (o, e) => statuses.Add(e.Code);
                reader.start(null);
                Take(statuses);
                Assert.Equal(isError, reader.isError());
            }
        }

        [Fact]
        public void Data_SerializesDictionariesAndPairingRequests()
        {
            var dict = data.deserializeToDictionary("{\"user\":\"anna\",\"port\":9000}");
            Assert.Equal("anna", dict["user"]);
            Assert.Equal("{\"user\":\"anna\",\"port\":9000}", data.serializeFromDictionary(dict));

            var args = new connect_args("home", "anna", "Tab", "red", "pw", new peer_device("u1", "10.0.0.5", "Phone", "blue"));
            string json = data.WriteFromObject(args);
            // The peer goes under "peer_device" and takes the tablet's colour.
            Assert.Contains("\"peer_device\":{", json);
            Assert.Contains("\"device_color\":\"red\"", json);
            Assert.Equal("9000", data.ReadToObject<connect_args>(json).peer.private_port);
        }

        private static T Take<T>(BlockingCollection<T> items)
        {
            T item;
            Assert.True(items.TryTake(out item, 10000), "nothing arrived");
            return item;
        }

        private static void Head(Stream s)
        {
            Write(s, "HTTP/1.1 200 OK\r\nContent-Type: text/plain\r\nTransfer-Encoding: chunked\r\nConnection: close\r\n\r\n");
        }

        private static void Chunk(Stream s, string text)
        {
            byte[] bytes = Encoding.UTF8.GetBytes(text);
            Write(s, bytes.Length.ToString("X") + "\r\n" + text + "\r\n");
        }

        private static void Write(Stream s, string text)
        {
            byte[] bytes = Encoding.UTF8.GetBytes(text);
            s.Write(bytes, 0, bytes.Length);
            s.Flush();
        }

        /// <summary>The NCA on localhost:9000: records each request and answers it with the test's handler.</summary>
        private sealed class NcaServer : IDisposable
        {
            private readonly TcpListener listener = new TcpListener(IPAddress.IPv6Any, 9000);
            public readonly BlockingCollection<string> Requests = new BlockingCollection<string>();

            public NcaServer(Action<int, Stream> respond)
            {
                listener.Server.DualMode = true;
                listener.Start();
                Task.Run(async () =>
                {
                    for (int n = 0; ; n++)
                    {
                        TcpClient client;
                        try { client = await listener.AcceptTcpClientAsync(); } catch { return; }
                        int index = n;
                        _ = Task.Run(() =>
                        {
                            using (client)
                            {
                                try
                                {
                                    NetworkStream stream = client.GetStream();
                                    Requests.Add(ReadRequest(stream));
                                    respond(index, stream);
                                }
                                catch (IOException) { }
                            }
                        });
                    }
                });
            }

            private static string ReadRequest(Stream s)
            {
                var bytes = new List<byte>();
                while (!Encoding.ASCII.GetString(bytes.ToArray()).EndsWith("\r\n\r\n"))
                {
                    int b = s.ReadByte();
                    if (b < 0) break;
                    bytes.Add((byte)b);
                }
                string head = Encoding.ASCII.GetString(bytes.ToArray());
                int length = 0;
                foreach (string line in head.Split("\r\n"))
                    if (line.StartsWith("Content-Length:", StringComparison.OrdinalIgnoreCase))
                        length = int.Parse(line.Substring(15).Trim());
                byte[] body = new byte[length];
                for (int read = 0; read < length;) read += s.Read(body, read, length - read);
                return head + Encoding.UTF8.GetString(body);
            }

            public void Dispose() { listener.Stop(); }
        }
    }
}
