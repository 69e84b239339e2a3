using System;
using System.Threading;
using PhoneHost;
using TvGuideServer;
using Xunit;

namespace Tests.NextGenTV
{
    /// <summary>
    /// The app, started once through PhoneHost against the TV service's replacement (its runtime keeps
    /// process-wide state, as the phone runs one app a process); each job starts from the home page.
    /// </summary>
    public sealed class AppSession : IDisposable
    {
        private const string Data = "{\"nextgentv/phone/1.0\":{"
            + "\"channels\":[{\"displayName\":\"News 24\",\"hasProgramData\":\"true\",\"inventoryId\":\"100\"},"
            + "{\"displayName\":\"Sports\",\"hasProgramData\":\"true\",\"inventoryId\":\"200\"}],"
            + "\"programs\":{\"200\":[{\"title\":\"Match\",\"startTime\":1767250800,\"duration\":90},"
            + "{\"title\":\"Goals\",\"startTime\":1767256200,\"duration\":30},{\"title\":\"Late Match\",\"startTime\":1767258000,\"duration\":90}]},"
            + "\"vod\":[{\"id\":\"m1\",\"title\":\"The Long Road\",\"description\":\"A drama.\",\"genre\":\"Drama\",\"duration\":95},"
            + "{\"id\":\"m2\",\"title\":\"Night Sky\",\"description\":\"Stars.\",\"genre\":\"Documentary\",\"duration\":52,\"premium\":true}]}}";

        public readonly GuideServer Server = new GuideServer(Data);
        public readonly Host Host = new Host();

        public AppSession()
        {
            Host.Start("010_NextGenTV", "/MainPage.xaml?tvservice=" + Server.Address);
        }

        public void Dispose()
        {
            Server.Dispose();
        }

        /// <summary>Shows the page until it holds every text (the script answers on its own thread).</summary>
        public string Until(params string[] texts)
        {
            string output = "";
            for (DateTime end = DateTime.UtcNow.AddSeconds(20); DateTime.UtcNow < end; Thread.Sleep(50))
            {
                output = Host.Execute("show");
                if (Array.TrueForAll(texts, output.Contains)) return output;
            }
            throw new Xunit.Sdk.XunitException("never shown: " + string.Join(", ", texts) + "\n" + output);
        }

        /// <summary>Goes back to the home page, with its tiles.</summary>
        public void Home()
        {
            while (!Host.Execute("show").Contains("GalraZo_jalnoTra.HomePage")) Host.Execute("back");
            Until("home_title (TextBlock) text=\"NextGenTV\"", "items=2");
        }
    }

    [Collection("PhoneHost")]
    public class AppJobsTests : IClassFixture<AppSession>
    {
        private readonly AppSession app;
        private readonly Host host;
        private readonly GuideServer server;

        public AppJobsTests(AppSession app)
        {
            this.app = app;
            host = app.Host;
            server = app.Server;
            app.Home();
        }

        private string Until(params string[] texts)
        {
            return app.Until(texts);
        }

        [Fact]
        public void Home_ShowsTheCatalogueTiles_EachByItsRowTemplate()
        {
            Assert.Contains("GalraZo_jalnoTra.HomePage", Until("home_tiles (VerticalListBox)", "items=2", "\"The Long Road | Drama\"", "\"Night Sky | Documentary\""));
            Assert.Contains("/guide/v3/vod/nextgentv/phone/1.0/catalog.json", server.Requests);
        }

        [Fact]
        public void LiveGuide_ListsTheChannels_AndAChannelOpensItsProgrammeGuide()
        {
            host.Execute("tap home_nav_btn_live");
            Until("NextGenTV.LiveGuide", "items=2");
            host.Execute("select LayoutRoot 1");
            Until("live_program_guide_title (TextBlock) text=\"Sports\"", "items=3");
        }

        [Fact]
        public void VodGuide_OpensTheDetailsOfATitle()
        {
            host.Execute("tap home_nav_btn_vod");
            Until("NextGenTV.VodGuide", "items=2");
            host.Execute("select LayoutRoot 1");
            Until("vod_details_title (TextBlock) text=\"Night Sky\"", "text=\"Documentary, 52 min, premium\"");
        }

        [Fact]
        public void Play_TheEngineOpensAndPlaysTheServersMp4ToItsEnd()
        {
            host.Execute("tap home_nav_btn_vod");
            Until("NextGenTV.VodGuide", "items=2");
            host.Execute("select LayoutRoot 0");
            Until("vod_details_btn_play");
            host.Execute("tap vod_details_btn_play");
            Until("play_title (TextBlock) text=\"The Long Road\"", "play_status (TextBlock) text=\"completed\"");
            Assert.Contains("/stream/main/m1/start/0", server.Requests);
        }

        [Fact]
        public void Favourites_ListWhatWasAdded()
        {
            host.Execute("tap home_nav_btn_vod");
            Until("NextGenTV.VodGuide", "items=2");
            host.Execute("select LayoutRoot 0");
            Until("vod_details_btn_favorite");
            host.Execute("tap vod_details_btn_favorite");
            Until("content=\"In favourites\"");
            app.Home();
            host.Execute("tap home_nav_btn_favorites");
            Until("favorites_title (TextBlock) text=\"Favourites\"", "items=1");
        }

        [Fact]
        public void Search_FindsTitlesOfTheCatalogueAndTheGuide()
        {
            host.Execute("tap home_nav_btn_search");
            Until("search_text");
            host.Execute("tap search_btn");
            Until("text=\"Type what to look for\"");
            host.Execute("text search_text match");
            host.Execute("tap search_btn");
            Until("search_status (TextBlock) text=\"2 found\"", "items=2");
        }
    }
}
