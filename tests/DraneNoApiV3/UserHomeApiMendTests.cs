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
    public class UserHomeApiMendTests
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
    }
}
