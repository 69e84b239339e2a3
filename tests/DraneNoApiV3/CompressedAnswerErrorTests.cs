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

        private static LocalServer Receiving(List<string> methods, List<byte[]> bodies)
        {
            return new LocalServer(c =>
            {
                methods.Add(c.Request.HttpMethod);
                using (var body = new System.IO.MemoryStream())
                {
                    c.Request.InputStream.CopyTo(body);
                    bodies.Add(body.ToArray());
                }
                byte[] answer = Encoding.UTF8.GetBytes("{\"ResultCode\":\"Success\"}");
                using (var gzip = new GZipStream(c.Response.OutputStream, CompressionLevel.Fastest, true))
                    gzip.Write(answer, 0, answer.Length);
                c.Response.Close();
            });
        }

        [Fact]
        public async Task ACompressedListImageUpload_PostsTheImage()
        {
            var methods = new List<string>();
            var bodies = new List<byte[]>();
            using (var server = Receiving(methods, bodies))
            {
                byte[] picture = { 0xFF, 0xD8, 0xFF, 0xE0, 1, 2, 3, 0xFF, 0xD9 };
                var request = new UploadListImageRequest { Token = "anna", AppListId = "7", Image = new DraneNo.WindowsPhone8.Model.REST.ImageContent { StreamAndNotImage = new System.IO.MemoryStream(picture) } };

                var changed = await Compressed(server.Url).AppLists.UploadListImage(request);

                Assert.Equal(EnumResultCode.Success, changed.ResultCode);
                Assert.Equal(new[] { "POST" }, methods);
                Assert.Equal(picture, bodies[0]);
            }
        }

        [Fact]
        public async Task CompressedNotificationSettings_ArePosted()
        {
            var methods = new List<string>();
            var bodies = new List<byte[]>();
            using (var server = Receiving(methods, bodies))
            {
                var settings = new NotificationSettingsRequestBody { NotificationSettings = new List<NotificationSettingsItem> { new NotificationSettingsItem() } };
                var request = new NotificationSettingsRequest { Token = "anna", Body = new DraneNo.WindowsPhone8.Model.REST.JsonContent<NotificationSettingsRequestBody>(settings) };

                var result = await Compressed(server.Url).Device.SetNotificationSettings(request);

                Assert.Equal(EnumResultCode.Success, result.ResultCode);
                Assert.Equal(new[] { "POST" }, methods);
                Assert.Contains("NotificationSettings", Encoding.UTF8.GetString(bodies[0]));
            }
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
