using System;
using System.Linq;
using System.Net;
using System.Reactive.Linq;
using AdMarvelServer;
using velneNex.Umbrella.Concurrency;
using velneNex.Umbrella.Utilities.Ads.Providers;
using velneNex.Umbrella.Utilities.Ads.Services;
using velneNex.Umbrella.Utilities.Core.Ads.Entity;
using Xunit;

namespace Tests.UmbrellaAds
{
    [Collection("PhoneHost")]
    public class AdsTests
    {
        private const string Ads =
            "<sites><site id=\"videos\" partner=\"p-1\">"
            + "<ad type=\"text\"><clickurl>http://shop.example/a</clickurl><text>Hiking boots</text><pixels><pixel>http://track.example/1</pixel></pixels></ad>"
            + "<ad type=\"image\"><clickurl>http://shop.example/b</clickurl><image><url>http://img.example/b.png</url><alt>Tent</alt><width>300</width><height>50</height></image></ad>"
            + "<ad type=\"xhtml\"><clickurl>http://shop.example/c</clickurl><xhtml>&lt;b&gt;Sale&lt;/b&gt;</xhtml></ad>"
            + "</site></sites>";

        [Fact]
        public void AdsService_RotatesTheNetworksAds_KeepingOnlyTheAllowedKinds()
        {
            var container = UmbrellaApp.Start();
            IWebProxy proxy = WebRequest.DefaultWebProxy;
            using (var server = new AdServer(Ads))
            {
                try
                {
                    WebRequest.DefaultWebProxy = new WebProxy(server.Address);
                    var provider = new AdMarvelProvider(new AdMarvelRepository(container), "videos", "p-1", "1.0");
                    using (var ads = new AdsService(provider, container.Resolve<ISchedulers>(), TimeSpan.FromMilliseconds(700), AdType.Literal, AdType.Image))
                    {
                        var shown = ads.GetAds().Take(3).ToArray().Timeout(TimeSpan.FromSeconds(20)).Wait();

                        Assert.Equal(new[] { AdType.Text, AdType.Image, AdType.Text }, shown.Select(ad => ad.Type));
                        Assert.Equal("Hiking boots", shown[0].LiteralContent);
                        Assert.Equal(new[] { "http://track.example/1" }, shown[0].Pixels);
                        Assert.Equal("Tent", shown[1].Image.AlternateText);
                        Assert.Equal(300, shown[1].Image.Width);
                    }
                }
                finally
                {
                    WebRequest.DefaultWebProxy = proxy;
                }
            }
        }

        [Fact]
        public void AnAdWithAnEmptyPixelsElement_IsRead()
        {
            var container = UmbrellaApp.Start();
            IWebProxy proxy = WebRequest.DefaultWebProxy;
            using (var server = new AdServer("<sites><site id=\"videos\" partner=\"p-1\"><ad type=\"text\"><clickurl>http://shop.example/a</clickurl><pixels/><text>Hiking boots</text></ad></site></sites>"))
            {
                try
                {
                    WebRequest.DefaultWebProxy = new WebProxy(server.Address);
                    var ad = new AdMarvelProvider(new AdMarvelRepository(container), "videos", "p-1", "1.0").GetAd().Timeout(TimeSpan.FromSeconds(20)).Wait();
                    Assert.Equal("Hiking boots", ad.LiteralContent);
                    Assert.Empty(ad.Pixels);
                }
                finally
                {
                    WebRequest.DefaultWebProxy = proxy;
                }
            }
        }

        [Fact]
        public void AnUnknownPartner_GetsAnErrorAd()
        {
            var container = UmbrellaApp.Start();
            IWebProxy proxy = WebRequest.DefaultWebProxy;
            using (var server = new AdServer(Ads))
            {
                try
                {
                    WebRequest.DefaultWebProxy = new WebProxy(server.Address);
                    var ad = new AdMarvelProvider(new AdMarvelRepository(container), "videos", "p-2", "1.0").GetAd().Wait();
                    Assert.Equal(AdType.Error, ad.Type);
                }
                finally
                {
                    WebRequest.DefaultWebProxy = proxy;
                }
            }
        }
    }
}
