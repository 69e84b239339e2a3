using System;
using System.Collections.Generic;
using System.IO;
using ErrorEventArgs = Nokia.Beamer.Server.ErrorEventArgs;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Net.Sockets;
using System.Text;
using System.Threading.Tasks;
using Nokia.Beamer.Server;
using SimpleJson;
using Xunit;

namespace Tests.NokiaBeamerServer
{
    public class BeamerServerTests
    {
        /// <summary>The test's own web proxy on 127.0.0.1: refuses HTTPS tunnels, answers plain GETs with the given status and keeps each request line.</summary>
        private sealed class Proxy : IDisposable
        {
            private readonly TcpListener listener = new TcpListener(IPAddress.Loopback, 0);
            private readonly IWebProxy previous = HttpClient.DefaultProxy;
            private readonly int getStatus;
            public readonly List<string> Requests = new List<string>();

            public Proxy(int getStatus)
            {
                this.getStatus = getStatus;
                // WebRequest's default proxy starts as a copy of HttpClient's: fix it first so other tests' web requests don't see this one.
                GC.KeepAlive(WebRequest.DefaultWebProxy);
                listener.Start();
                HttpClient.DefaultProxy = new WebProxy("http://127.0.0.1:" + ((IPEndPoint)listener.LocalEndpoint).Port);
                Task.Run(Serve);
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
                        lock (Requests) Requests.Add(requestLine);
                        int status = requestLine.StartsWith("CONNECT") ? 403 : getStatus;
                        byte[] answer = Encoding.ASCII.GetBytes("HTTP/1.1 " + status + " X\r\nContent-Length: 2\r\nConnection: close\r\n\r\n{}");
                        stream.Write(answer, 0, answer.Length);
                    }
                }
            }

            public void Dispose()
            {
                HttpClient.DefaultProxy = previous;
                listener.Stop();
            }
        }

        private sealed class FakeApi : IBeamerServerAPI
        {
            public string VersionJson;
            public int Sessions;

            public Task<string> GetVersionInfoAsync(string appVersion)
            {
                return Task.FromResult(VersionJson);
            }

            public Task<JsonObject> CreateSessionAsync()
            {
                Sessions++;
                return Task.FromResult((JsonObject)SimpleJson.SimpleJson.DeserializeObject("{\"token\":\"t1\",\"session_url\":\"u1\"}"));
            }

            public Task<bool> GrantSessionAsync(string sessionUrl, string clientId) { throw new WebException("down"); }

            public Task DeleteSessionAsync(string sessionId, string token) { throw new WebException("down"); }
        }

        [Fact]
        public async Task ConnectOverAServerReachableOnlyByHttpFailsWithOnlySupportsHttp()
        {
            using (Proxy proxy = new Proxy(200))
            {
                BeamerServerConnection connection = new BeamerServerConnection(new BeamerServerAPI());
                ErrorEventArgs failure = null;
                connection.ConnectFailed += (s, e) => failure = e;

                Assert.Null(await connection.ConnectAsync("1.2"));
                Assert.Equal("OnlySupportsHTTP", failure.Exception.Message);
                Assert.Contains(proxy.Requests, r => r.StartsWith("CONNECT sb.beam.example:443"));
                Assert.Contains(proxy.Requests, r => r.StartsWith("GET http://sb.beam.example/sb/config/1.2"));
                Assert.False(connection.IsConnecting);
            }
        }

        [Fact]
        public async Task WhenHttpFailsTooTheHttpsErrorIsReportedAndSessionCallsFail()
        {
            using (Proxy proxy = new Proxy(500))
            {
                BeamerServerAPI api = new BeamerServerAPI();
                await Assert.ThrowsAsync<HttpRequestException>(() => api.GetVersionInfoAsync("1.2"));
                Assert.False(await new BeamerServerConnection(api).AddQRCodeToSession("http://s/1", "c1"));
                await Assert.ThrowsAsync<HttpRequestException>(() => new BeamerServerConnection(api).DeleteSessionAsync("s1", "t1"));
                await Assert.ThrowsAsync<ArgumentNullException>(() => api.GrantSessionAsync(null, "c1"));
            }
        }

        [Theory]
        [InlineData("update", Status.UPDATE)]
        [InlineData("expired", Status.EXPIRED)]
        [InlineData("Expired", Status.OK)]
        public void VersionStatusIsMatchedExactly(string status, Status expected)
        {
            ApplicationVersionInfo info = new ApplicationVersionInfo("{\"version id\":\"v7\",\"version status\":\"" + status + "\"}");
            Assert.Equal("v7", info.CurrentVid);
            Assert.Equal(expected, info.CurrentStatus);
        }

        [Fact]
        public async Task ConnectionCreatesASessionUnlessTheVersionIsExpired()
        {
            FakeApi api = new FakeApi { VersionJson = "{\"version id\":\"v\",\"version status\":\"update\"}" };
            BeamerServerConnection connection = new BeamerServerConnection(api);
            int connected = 0;
            Status? versionStatus = null;
            connection.Connected += (s, e) => connected++;
            connection.BeamerServerAppVersionInfo += (s, e) => versionStatus = e.CurrentStatus;

            Assert.Equal("t1", (await connection.ConnectAsync("1"))["token"]);
            Assert.Equal(1, connected);

            api.VersionJson = "{\"version id\":\"v\",\"version status\":\"expired\"}";
            Assert.Null(await connection.ConnectAsync("1"));
            Assert.Equal(Status.EXPIRED, versionStatus);
            Assert.Equal(1, api.Sessions);

            ErrorEventArgs failure = null;
            connection.ConnectFailed += (s, e) => failure = e;
            api.VersionJson = "{\"version id\":\"v\",\"version status\":null}";
            Assert.Null(await connection.ConnectAsync("1"));
            Assert.IsType<NullReferenceException>(failure.Exception);
        }

        [Fact]
        public void WebExceptionHelperReadsOnlyHttpResponses()
        {
            HttpStatusCode code;
            string description;
            Assert.False(WebExceptionHelper.GetStatusAndCodeDescription(new WebException("x"), out code, out description));
            Assert.Equal(HttpStatusCode.OK, code);
            Assert.Null(description);
            Assert.False(WebExceptionHelper.GetStatusAndCodeDescription(null, out code, out description));
        }
    }
}
