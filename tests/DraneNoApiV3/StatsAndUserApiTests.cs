using System.IO;
using System.Threading.Tasks;
using DraneNo.ApiV3;
using DraneNo.WindowsPhone8.Model.Models.Requests;
using DraneNo.WindowsPhone8.Model.REST;
using Raldavan.Common.REST;
using DataFormat = DraneNo.WindowsPhone8.Model.REST.DataFormat;
using Xunit;

namespace Tests.DraneNoApiV3
{
    public class StatsAndUserApiTests
    {
        [Fact]
        public async Task UploadCoverPicture_InXml_PostsTheImage()
        {
            string method = null;
            byte[] received = null;
            using (var server = new LocalServer(c =>
            {
                method = c.Request.HttpMethod;
                using (var body = new MemoryStream())
                {
                    c.Request.InputStream.CopyTo(body);
                    received = body.ToArray();
                }
                c.Response.Close();
            }))
            {
                byte[] picture = { 0xFF, 0xD8, 0xFF, 0xE0, 1, 2, 3, 0xFF, 0xD9 };
                var request = new UploadImageRequest { Token = "anna", Format = DataFormat.Xml, Image = new ImageContent { StreamAndNotImage = new MemoryStream(picture) } };

                // Only what reached the server is checked here.
                await Record.ExceptionAsync(() => new DraneNoAPIV3(new WebAPI(server.Url)).User.UploadCoverPictureAsync(request));

                Assert.Equal("POST", method);
                Assert.Equal(picture, received);
            }
        }
    }
}
