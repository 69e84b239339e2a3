using System;
using System.IO;
using System.Linq;
using System.Net;
using System.Threading;
using Microsoft.Phone.Shell;
using PhoneHost;
using TvGuideServer;
using Xunit;

namespace Tests.ScheduledTaskAgentPriroVel
{
    [Collection("PhoneHost")]
    public class ScheduledAgentTests
    {
        private const string Pinned = "/PlayVideo.xaml?Title=News&Id=100&Live=true&BackgroundColor=255,232,22,139";

        // The guide of today (UTC): channel 100 airs a show now and one after it; 6161 is never chosen.
        private static string Guide()
        {
            long now = DateTimeOffset.UtcNow.ToUnixTimeSeconds();
            string program = "{{\"name\":\"{0}\",\"startTime\":{1},\"duration\":60,\"stationName\":\"News One\"}}";
            string programs = "[" + string.Format(program, "Morning news", now - 600) + "," + string.Format(program, "Weather", now + 3000) + "]";
            return "{\"carrier-a/prirovel_3pg/4.0\":{\"channels\":["
                + "{\"displayName\":\"News\",\"hasProgramData\":\"true\",\"inventoryId\":\"100\"},"
                + "{\"displayName\":\"Promo\",\"hasProgramData\":\"true\",\"inventoryId\":\"6161\"},"
                + "{\"displayName\":\"Radio\",\"hasProgramData\":\"false\",\"inventoryId\":\"200\"}],"
                + "\"programs\":{\"100\":" + programs + "}}}";
        }

        [Fact]
        public void Agent_DrawsTheGuideOnTheMainAndPinnedTiles()
        {
            IWebProxy proxy = WebRequest.DefaultWebProxy;
            using (GuideServer server = new GuideServer(Guide()))
            {
                try
                {
                    // The agent runs in its app's package (010's, whose manifest's publisher is not Ixnotia).
                    Environment.SetEnvironmentVariable("PHONE_APP_NAME", "GalraZo-jalnoTra");
                    WebRequest.DefaultWebProxy = new WebProxy(server.Address);
                    UnpinAll();
                    ShellTile.Create(new Uri(Pinned, UriKind.Relative), new StandardTileData { Title = "News" });

                    Host host = new Host();
                    host.Start("ScheduledTaskAgentPriroVel");
                    string output = host.Execute("agent ScheduledAgent");
                    for (DateTime end = DateTime.UtcNow.AddSeconds(30); DateTime.UtcNow < end && !(output.Contains("PrimaryTile.jpg") && output.Contains("NewsOne.jpg"));)
                    {
                        Thread.Sleep(50);
                        output += host.Execute("show");
                    }

                    Assert.True(output.Contains("[tile] Update / StandardTileData BackTitle=  BackBackgroundImage=isostore:/Shared/ShellContent/PrimaryTile.jpg"),
                        output + string.Join("\n", server.Requests));
                    Assert.Contains("[tile] Update " + Pinned + " StandardTileData BackBackgroundImage=isostore:/Shared/ShellContent/NewsOne.jpg", output);
                    long midnight = DateTimeOffset.UtcNow.ToUnixTimeSeconds() / 86400 * 86400;
                    Assert.Contains("/guide/v3/lineup/carrier-a/prirovel_3pg/4.0/tv-live.json", server.Requests);
                    Assert.Equal(2, server.Requests.Count(r => r == "/guide/v3/program/carrier-a/prirovel_3pg/4.0/100/" + midnight + ".86400.json"));
                }
                finally
                {
                    WebRequest.DefaultWebProxy = proxy;
                    Environment.SetEnvironmentVariable("PHONE_APP_NAME", null);
                    Unpin(Pinned);
                }
            }
        }

        [Theory]
        [InlineData("Carrier A", "/guide/v3/lineup/carrier-a/prirovel_3pg/4.0/tv-live.json")]
        [InlineData("Ixnotia TV", "/guide/v3/lineup/carrier-b/prirovel/4.0/tv-live.json")]
        public void Agent_AsksThePublishersLineup_SkipsTilesThatAreNotLive_AndAFailedLineupLeavesTheMainTile(string publisher, string lineup)
        {
            const string film = "/PlayVideo.xaml?Title=Film&Id=300&Live=false";
            // A package of the agent's own (PHONE_APP_DIR) whose manifest names the publisher.
            string package = Path.Combine(Path.GetTempPath(), "tv-package-" + Guid.NewGuid().ToString("N"));
            IWebProxy proxy = WebRequest.DefaultWebProxy;
            using (GuideServer server = new GuideServer("{}"))
            {
                try
                {
                    Directory.CreateDirectory(package);
                    File.WriteAllText(Path.Combine(package, "WMAppManifest.xml"), "<Deployment><App Publisher=\"" + publisher + "\"/></Deployment>");
                    Environment.SetEnvironmentVariable("PHONE_APP_DIR", package);
                    WebRequest.DefaultWebProxy = new WebProxy(server.Address);
                    UnpinAll();
                    ShellTile.Create(new Uri(film, UriKind.Relative), new StandardTileData { Title = "Film" });

                    Host host = new Host();
                    host.Start("ScheduledTaskAgentPriroVel");
                    string output = host.Execute("agent ScheduledAgent");
                    for (int i = 0; i < 10; i++) output += host.Execute("show");

                    // The proxy is the process's: other tests' apps still reporting pass through it too.
                    Assert.Equal(new[] { lineup }, server.Requests.Where(r => r.StartsWith("/guide/")));
                    Assert.DoesNotContain("[tile] Update", output);
                }
                finally
                {
                    WebRequest.DefaultWebProxy = proxy;
                    Environment.SetEnvironmentVariable("PHONE_APP_DIR", null);
                    Directory.Delete(package, true);
                    Unpin(film);
                }
            }
        }

        /// <summary>The phone with only the app's main tile: other tests' secondary tiles are unpinned.</summary>
        private static void UnpinAll()
        {
            foreach (ShellTile tile in ShellTile.ActiveTiles.Skip(1).ToList()) tile.Delete();
        }

        private static void Unpin(string uri)
        {
            ShellTile tile = ShellTile.ActiveTiles.FirstOrDefault(t => t.NavigationUri.OriginalString == uri);
            if (tile != null) tile.Delete();
        }
    }
}
