using System;
using System.Collections.Generic;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using CareUI.ContentProvider.Extensions;
using CareUI.ContentProvider.Models;
using CareUI.ContentProvider.Providers;
using CareUI.ContentProvider.Providers.Interfaces;
using Xunit;

namespace Tests.CareUIContentProvider
{
    public class ContentProviderTests
    {
        private const string Feed =
            "<feed xmlns='http://www.w3.org/2005/Atom' xmlns:media='http://search.yahoo.com/mrss/'>" +
            "<entry><media:group><media:title>Set up mail</media:title><media:description>How to</media:description>" +
            "<media:player url='http://videos.example/watch?v=abc123&amp;feature=feed'/>" +
            "<media:thumbnail url='http://img.example/vi/abc123/0.jpg'/><media:thumbnail url='http://img.example/vi/abc123/1.jpg'/></media:group></entry>" +
            "<entry><media:group><media:title>No id</media:title><media:player url='http://videos.example/list'/>" +
            "<media:thumbnail url='http://img.example/vi/x/default.jpg'/></media:group></entry></feed>";

        [Fact]
        public async Task Feedlinks_AreReadFromTheAtomFeed()
        {
            using (var server = new LocalServer(ctx => Reply(ctx, 200, Feed, null)))
            using (var factory = new WebClientFactory())
            {
                List<FeedlinkItem> items = await new YoutubeFeedlinksProvider(factory).GetFeedlinks(server.Url + "feed");

                Assert.Equal(2, items.Count);
                Assert.Equal("Set up mail", items[0].Title);
                Assert.Equal("abc123", items[0].Id);
                Assert.Equal("http://www.youtube.com/embed/abc123", items[0].Url.ToString());
                Assert.Equal("http://img.example/vi/abc123/mqdefault.jpg", items[0].ImageSource);
                Assert.Null(items[1].Id);
                Assert.Equal("http://img.example/vi/x/default.jpg", items[1].ImageSource);
            }
        }

        [Theory]
        [InlineData(404, Feed)]
        [InlineData(200, "<feed xmlns='http://www.w3.org/2005/Atom'><entry><title>no media group</title></entry></feed>")]
        public async Task Feedlinks_AFailedOrUnreadableFeedGivesNull(int status, string body)
        {
            using (var server = new LocalServer(ctx => Reply(ctx, status, body, null)))
            using (var factory = new WebClientFactory())
                Assert.Null(await new YoutubeFeedlinksProvider(factory).GetFeedlinks(server.Url + "feed"));
        }

        [Fact]
        public async Task Feedlinks_DisposingTheFactoryCancelsTheDownload()
        {
            var release = new ManualResetEventSlim();
            using (var server = new LocalServer(ctx => { release.Wait(5000); Reply(ctx, 200, Feed, null); }))
            {
                var factory = new WebClientFactory();
                Task<List<FeedlinkItem>> pending = new YoutubeFeedlinksProvider(factory).GetFeedlinks(server.Url + "feed");
                factory.Dispose();
                Assert.Null(await pending.WaitAsync(TimeSpan.FromSeconds(10)));
                release.Set();
            }
        }

        [Fact]
        public async Task SocialService_IsHiddenOnlyWhenTheServerRedirectsToHideTheMenuItem()
        {
            var asked = new List<string>();
            using (var server = new LocalServer(ctx =>
            {
                lock (asked) asked.Add(ctx.Request.Url.PathAndQuery);
                if (ctx.Request.Url.AbsolutePath.EndsWith("twitter")) Reply(ctx, 302, "", "http://social.example/hidemenuitem");
                else if (ctx.Request.Url.AbsolutePath.EndsWith("facebook")) Reply(ctx, 302, "", "http://social.example/facebook/fi");
                else Reply(ctx, 200, "ok", null);
            }))
            using (var factory = new WebClientFactory())
            {
                var provider = new SocialServiceAvailabilityProvider(new Settings(server.Url), new UserCulture("FI", "fi"), factory);

                Assert.False(await provider.GetServiceAvailability(SocialService.Twitter));
                Assert.True(await provider.GetServiceAvailability(SocialService.Facebook));
                Assert.True(await provider.GetServiceAvailability(SocialService.NokiaDiscussions));
                Assert.Null(provider.GetServiceAvailability((SocialService)7));
                Assert.Equal(new[] { "/indevice/twitter?slc=fi&sll=fi", "/indevice/facebook?slc=fi&sll=fi", "/device/indevice/discussions?slc=fi&sll=fi" }, asked);
            }
        }

        [Fact]
        public async Task SocialService_IsHiddenWhenTheServerCannotBeReached()
        {
            string url;
            using (var server = new LocalServer(ctx => Reply(ctx, 200, "ok", null)))
                url = server.Url;
            using (var factory = new WebClientFactory())
            {
                var provider = new SocialServiceAvailabilityProvider(new Settings(url), new UserCulture("FI", "fi"), factory);
                Assert.False(await provider.GetServiceAvailability(SocialService.Facebook));
            }
        }

        [Fact]
        public void ServerSettings_ComeFromTheApplicationResources()
        {
            var app = new Application();
            app.Resources.Add("Social_server", "http://social.example/");
            app.Resources.Add("FAQ_pageSize", 20);
            app.Resources.Add("CoremediaContentBaseFullUrlProd", "http://media.example/full");
            app.Resources.Add("CoremediaContentBaseUpdateUrlProd", 5);
            IServerSettings settings = new ServerSettingsProvider();

            Assert.Equal("http://social.example/", settings.SocialServer);
            Assert.Equal(20, settings.FAQPageSize);
            Assert.Equal("http://media.example/full", settings.MediaCoreFullServer);
            // The full-content address is kept once read; a missing or non-text address reads as null.
            app.Resources.Remove("CoremediaContentBaseFullUrlProd");
            app.Resources.Add("CoremediaContentBaseFullUrlProd", "http://media.example/other");
            Assert.Equal("http://media.example/full", settings.MediaCoreFullServer);
            Assert.Null(settings.MediaCoreUpdateServer);
            Assert.Null(ServerSettingsProvider.GetConfigResourceString("CoremediaContentBaseConfigUrlProd"));
        }

        [Fact]
        public void QueryParameters_StartWithAQuestionMarkOnlyWhenFirst()
        {
            Assert.Equal("http://x/a?p=1&q=2", "http://x/a".AddUriQueryParameter("p", "1", true).AddUriQueryParameter("q", "2"));
        }

        private static void Reply(HttpListenerContext ctx, int status, string body, string location)
        {
            ctx.Response.StatusCode = status;
            if (location != null) ctx.Response.RedirectLocation = location;
            byte[] bytes = Encoding.UTF8.GetBytes(body);
            ctx.Response.OutputStream.Write(bytes, 0, bytes.Length);
            ctx.Response.Close();
        }

        private sealed class Settings : IServerSettings
        {
            public Settings(string social) { SocialServer = social; }
            public string SocialServer { get; private set; }
            public string DateFormatKey { get { return null; } }
            public string CCSServer { get { return null; } }
            public string CCSQAServer { get { return null; } }
            public string CSSServerVersion { get { return null; } }
            public string FAQServer { get { return null; } }
            public string FAQQAServer { get { return null; } }
            public string FAQPublicKey { get { return null; } }
            public string FAQSecretKey { get { return null; } }
            public int FAQPageSize { get { return 0; } }
            public string UpdateServer { get { return null; } }
            public string SupportServer { get { return null; } }
            public string MediaCoreFullServer { get { return null; } }
            public string MediaCoreUpdateServer { get { return null; } }
            public string MediaCoreConfigServer { get { return null; } }
            public string MediaCoreInfoServer { get { return null; } }
            public string MediaCoreInfoUpdateServer { get { return null; } }
            public string AboutServiceTerms { get { return null; } }
            public string AboutPrivacyPolicy { get { return null; } }
            public string WarrantyDetailsWithParam { get { return null; } }
            public string WarrantyDetails { get { return null; } }
            public string WarrantyHowItWorksWithParam { get { return null; } }
            public string MobileInsuranceContact { get { return null; } }
            public string WarrantyExtensionWithParam { get { return null; } }
            public string WarrantyTermsAndConditionsWithParam { get { return null; } }
            public string WarrantyWithParam { get { return null; } }
            public string UserGuideDownloadServer { get { return null; } }
            public string UserGuideDownloadServerQA { get { return null; } }
            public string UserGuideDownloadServerDEVQA { get { return null; } }
            public string PushChannel { get { return null; } }
        }

        private sealed class UserCulture : IApplicationCulture
        {
            public UserCulture(string territory, string language) { Territory = territory; Language = language; }
            public string Territory { get; private set; }
            public string Language { get; private set; }
            public System.Globalization.CultureInfo UICulture { get { return null; } }
            public System.Globalization.CultureInfo Culture { get { return null; } }
            public System.Globalization.RegionInfo Region { get { return null; } }
        }

    }
}
