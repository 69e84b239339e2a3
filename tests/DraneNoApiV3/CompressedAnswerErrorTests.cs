using System.Collections.Generic;
using System.IO.Compression;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading.Tasks;
using DraneNo.ApiV3;
using DraneNo.WindowsPhone8.Model.Models;
using DraneNo.WindowsPhone8.Model.Models.Requests;
using Raldavan.Common.REST;
using Xunit;

namespace Tests.DraneNoApiV3
{
    public class CompressedAnswerErrorTests
    {
        // The answers come gzipped, so every call takes the byte path.
        private static DraneNoAPIV3 Compressed(string url)
        {
            return new DraneNoAPIV3(new WebAPI(url, new Dictionary<string, string> { { "format", "Json" }, { "compressed", "true" } }));
        }

        private static LocalServer Answering(int status, string json)
        {
            return new LocalServer(c =>
            {
                c.Response.StatusCode = status;
                byte[] body = Encoding.UTF8.GetBytes(json);
                using (var gzip = new GZipStream(c.Response.OutputStream, CompressionLevel.Fastest, true))
                    gzip.Write(body, 0, body.Length);
                c.Response.Close();
            });
        }

        [Fact]
        public async Task ACompressedLogin_WithAWrongPassword_Throws()
        {
            using (var server = Answering(200, "{\"ResultCode\":\"InvalidCredentials\"}"))
            {
                var refused = await Assert.ThrowsAsync<APIException<EntityResultV3<UserV3>>>(
                    () => Compressed(server.Url).User.Login(new LoginRequest { Username = "anna", PasswordHash = "wrong" }));

                Assert.Equal(EnumResultCode.InvalidCredentials, refused.Error.ResultCode);
            }
        }

        [Fact]
        public async Task ACompressedLeaderboard_WithNoServer_ReportsANetworkError()
        {
            var probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            int port = ((IPEndPoint)probe.LocalEndpoint).Port;
            probe.Stop();

            var failed = await Assert.ThrowsAsync<APIException<LeaderBoardResultV4>>(
                () => Compressed("http://127.0.0.1:" + port + "/").Leaderboard.Overview());

            Assert.Equal(EnumResultCode.NetworkError, failed.Error.ResultCode);
        }

        [Fact]
        public async Task ACompressedInstalledAppsUpdate_RefusedByTheServer_IsAnApiException()
        {
            using (var server = Answering(401, "{\"ResultCode\":\"InvalidCredentials\"}"))
            {
                var refused = await Assert.ThrowsAsync<APIException<BaseResultV3>>(
                    () => Compressed(server.Url).User.UpdateInstalledAppsAsync(new UpdateInstalledAppsRequest { Token = "nobody" }));

                Assert.Equal(EnumResultCode.InvalidCredentials, refused.Error.ResultCode);
            }
        }
    }
}
