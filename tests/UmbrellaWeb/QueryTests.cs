using System;
using System.IO;
using System.Linq;
using System.Net;
using System.Reactive.Concurrency;
using System.Reactive.Linq;
using System.Text;
using Umbrella.Web.Serialization.Json;
using velneNex.Umbrella.Patterns.Serialization;
using velneNex.Umbrella.Web.Cache;
using velneNex.Umbrella.Web.Query;
using velneNex.Umbrella.Web.Query.Cache;
using Xunit;

namespace Tests.UmbrellaWeb
{
    [Collection("PhoneHost")]
    public class QueryTests
    {
        public class Video
        {
            public long Id { get; set; }
            public string Name { get; set; }
            public string Tags { get; set; }
        }

        // A deserializer as the code generator writes them over the static base.
        private sealed class VideoDeserializer : StaticJsonDeserializerBase<Video>
        {
            public Video Read(Stream stream)
            {
                char? over;
                return BaseDeserialize(new JsonReader(stream), out over);
            }

            protected override void ReadProperty(Video entity, string propertyName, JsonReader reader, out char? overChar)
            {
                var value = reader.ReadValue(reader.ReadNonWhiteSpaceChar(), out overChar);
                switch (propertyName)
                {
                    case "ID": entity.Id = long.Parse(value); break;
                    case "NAME": entity.Name = value; break;
                    case "TAGS": entity.Tags = value; break;
                }
            }
        }

        private sealed class Serializer : ISerializer
        {
            public T Deserialize<T>(Stream stream) { return (T)(object)new VideoDeserializer().Read(stream); }
            public Stream Serialize<T>(T instance) { throw new NotSupportedException(); }
        }

        [Fact]
        public void Get_ReadsTheEntityWithTheStaticDeserializer_AndAMultipartPostSendsItsParts()
        {
            var container = UmbrellaApp.Start();
            container.Register<ISerializer>(new Serializer());
            string uploaded = null, uploadType = null;
            using (var server = new LocalServer(context =>
            {
                string reply;
                if (context.Request.HttpMethod == "GET")
                {
                    reply = "{ \"id\": " + context.Request.QueryString["id"] + ", \"name\": \"Lake \\\"at\\\" dawn\", \"owner\": {\"name\": \"x\", \"ids\": [1, 2]}, \"tags\": [\"a\",\"b\"] }";
                }
                else
                {
                    uploadType = context.Request.ContentType;
                    uploaded = new StreamReader(context.Request.InputStream).ReadToEnd();
                    reply = "{\"id\":9,\"name\":\"uploaded\"}";
                }
                var body = Encoding.UTF8.GetBytes(reply);
                context.Response.OutputStream.Write(body, 0, body.Length);
                context.Response.Close();
            }))
            {
                var factory = container.Resolve<IQueryBuilderFactory>();
                var video = factory.Get(new Uri(server.Url + "videos")).Param("id", "42").ToQuery().ToEntity<Video>().Wait();
                Assert.Equal(42, video.Id);
                Assert.Equal("Lake \"at\" dawn", video.Name);
                Assert.Equal("[\"a\",\"b\"]", video.Tags);

                var created = factory.PostMultipart(new Uri(server.Url + "upload"))
                    .Part("file_data", new MemoryStream(Encoding.UTF8.GetBytes("MOVIE")), "video/mp4", "clip.mp4")
                    .PayloadParam("ticket_id", "t-1")
                    .ToQuery().ToEntity<Video>().Wait();
                Assert.Equal("uploaded", created.Name);
                Assert.StartsWith("multipart/form-data; boundary=", uploadType);
                Assert.Contains("name=\"file_data\"; filename=\"clip.mp4\"\r\nContent-Type: video/mp4\r\n\r\nMOVIE", uploaded);
                Assert.Contains("name=\"ticket_id\"\r\n\r\nt-1", uploaded);
            }
        }

        [Fact]
        public void ACachedQuery_KeysItsKeptParametersAsSent_WhenOthersAreIgnored()
        {
            var container = UmbrellaApp.Start();
            container.Register<ICacheService>(new WeakReferenceMemoryCache(Scheduler.Immediate, Scheduler.Immediate, Scheduler.Immediate, TimeSpan.FromMinutes(1)));
            var query = container.Resolve<IQueryBuilderFactory>().Get(new Uri("http://127.0.0.1/search?q=rock%26roll&hd&token=t-1")).ToQuery()
                .Cache(TimeSpan.FromMinutes(5)).CacheIgnoreParameter("token");
            Assert.Equal("http://127.0.0.1/search?q=rock%26roll&hd", query.Uri.ToString());
        }

        // The entity cache asks for the cache service named "MemoryCache".
        private sealed class NamedCache : velneNex.Umbrella.Patterns.IoC.IResolver
        {
            public object TryResolve(Type type, string name, velneNex.Umbrella.Patterns.IoC.Container context)
            {
                return name == "MemoryCache" ? new WeakReferenceMemoryCache(Scheduler.Immediate, Scheduler.Immediate, Scheduler.Immediate, TimeSpan.FromMinutes(1)) : null;
            }
        }

        [Fact]
        public void ACachedEntity_UnderTheDiscardPolicy_IsFetchedFromTheService()
        {
            var container = UmbrellaApp.Start();
            container.Register<ISerializer>(new Serializer());
            container.Register<IQueryCoordinator>(new PassThroughQueryCoordinator());
            container.AddResolver(new NamedCache());
            using (var server = new LocalServer(context =>
            {
                var body = Encoding.UTF8.GetBytes("{\"id\": 7, \"name\": \"Fresh\"}");
                context.Response.OutputStream.Write(body, 0, body.Length);
                context.Response.Close();
            }))
            {
                var entity = container.Resolve<IQueryBuilderFactory>().Get(new Uri(server.Url + "videos/7")).ToQuery().ToEntity<Video>().Cache();
                Video video;
                using (new QueryCacheTransaction(CachePolicy.Discard))
                {
                    video = entity.Wait();
                }
                Assert.Equal("Fresh", video.Name);
            }
        }

        [Fact]
        public void StaticDeserializer_GivesNullForNull_AndRejectsWhatIsNoObject()
        {
            var reader = new VideoDeserializer();
            Assert.Null(reader.Read(new MemoryStream(Encoding.UTF8.GetBytes("  null"))));
            Assert.Throws<FormatException>(() => reader.Read(new MemoryStream(Encoding.UTF8.GetBytes("[1]"))));
        }

        [Fact]
        public void AFailedQuery_CarriesTheServersReply()
        {
            UmbrellaApp.Start();
            using (var server = new LocalServer(context =>
            {
                context.Response.StatusCode = 404;
                var body = Encoding.UTF8.GetBytes("{\"error\":\"no such video\"}");
                context.Response.OutputStream.Write(body, 0, body.Length);
                context.Response.Close();
            }))
            {
                var query = new QueryBuilderFactory(Microsoft.Practices.ServiceLocation.ServiceLocator.Current, System.Reactive.Concurrency.Scheduler.Default);
                var error = Assert.Throws<velneNex.Umbrella.Web.WebExceptionWithResponse>(() =>
                    ((IQueryBuilderFactory)query).Get(new Uri(server.Url + "videos/1")).ToQuery().Wait());
                Assert.Contains("no such video", error.ResponsePayload);
            }
        }
    }
}
