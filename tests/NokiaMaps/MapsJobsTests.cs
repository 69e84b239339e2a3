using System;
using System.IO;
using System.Linq;
using System.Threading;
using MelsanorServer;
using Nokia.Maps.Navigation.Mapper;
using Nokia.Maps.Services;
using Nokia.Maps.UIComponents.Helper;
using PhoneHost;
using Xunit;

namespace Tests.NokiaMaps
{
    /// <summary>The maps fragment's jobs from its start on the host: first-time usage, the main map, a protocol launch, the favourites' sync.</summary>
    [Collection("PhoneHost")]
    public class MapsJobsTests
    {
        private static Host Start(string startUri = "/Map")
        {
            Host host = new Host();
            host.Start("075_NokiaMaps", startUri);
            return host;
        }

        private static void Accepted(bool accepted)
        {
            SettingsService.Current.ApplicationSettings.FTUAccepted = accepted;
            SettingsService.Current.ApplicationSettings.LastFTUVersion = accepted ? 2 : 0;
            SettingsService.Current.Save();
        }

        [Fact]
        public void FirstTimeUsage_ShowsTheTerms_AndAcceptingThemOpensTheMap()
        {
            Accepted(false);
            Host host = Start();
            string terms = host.Execute("show");
            Assert.Contains("page: Nokia.Maps.UIProcess.FirstTimeUsagePage", terms);
            Assert.Contains("More about privacy in Maps\"", terms);
            Assert.Contains("AcceptButton (Button) content=\"next\"", terms);

            Assert.Contains("page: Nokia.Maps.UIProcess.Main /Nokia.Maps;component/UIProcess/Main.xaml?FTU=FTUPage", host.Execute("tap AcceptButton") + host.Execute("show"));
            Assert.True(SettingsService.Current.ApplicationSettings.FTUAccepted);
            Assert.Equal(2, SettingsService.Current.ApplicationSettings.LastFTUVersion);
        }

        [Fact]
        public void MainPage_OpensOnceTheTermsAreAccepted_WithItsApplicationBar()
        {
            Accepted(true);
            string main = Start().Execute("show");
            Assert.Contains("page: Nokia.Maps.UIProcess.Main /Map", main);
            Assert.Contains("appbar button: collections", main);
            Assert.DoesNotContain("appbar menu: feedback", main);
        }

        [Fact]
        public void ProtocolUri_OpensTheMapAtTheGivenView()
        {
            Accepted(true);
            Host host = Start("/Protocol?encodedLaunchUri=explore-maps%3A%2F%2Fv2.0%2Fshow%2Fmap%2F%3Flatlon%3D52.5163%2C13.3777%26zoom%3D15");
            Assert.Contains("page: Nokia.Maps.UIProcess.Main", host.Execute("show"));
            Assert.Equal(AppEntrypoint.Protocol, NokiaUriMapper.EntryPoint);
            Assert.Equal(52.5163, MapService.Current.MapControl.Center.Latitude, 4);
            Assert.Equal(13.3777, MapService.Current.MapControl.Center.Longitude, 4);
            Assert.Equal(15, MapService.Current.MapControl.ZoomLevel);
        }

        [Fact]
        public void Favorites_AreSyncedFromTheAccount_OntoTheMap()
        {
            string data = Path.GetTempFileName();
            // The service also answers the favourite deleted on it (the first fetch asks for deleted ones too); it is no place to pin.
            File.WriteAllText(data, "{ \"" + Environment.UserName + "\": { \"favoritePlace\": [ { \"id\": \"fav-0\", \"name\": \"Old Bakery\", \"placesId\": \"p-0\", \"lastModified\": 500, \"deleted\": true,"
                + " \"location\": { \"position\": { \"latitude\": 60.17, \"longitude\": 24.95 } } }, { \"id\": \"fav-1\", \"name\": \"Harbour Cafe\", \"placesId\": \"p-1\", \"lastModified\": 1000,"
                + " \"location\": { \"position\": { \"latitude\": 60.1699, \"longitude\": 24.9384 } } } ] } }");
            string phone = Directory.CreateTempSubdirectory("maps075-").FullName;
            using (var server = new SyncServer(data))
            {
                // A phone of its own: the sync client's store holds no favourites of other apps' tests.
                Environment.SetEnvironmentVariable("PHONE_APPDATA", phone);
                Environment.SetEnvironmentVariable("EVVOLOR_SERVICE_URL", server.Address.ToString());
                try
                {
                    Accepted(true);
                    Host host = Start();
                    for (DateTime end = DateTime.UtcNow.AddSeconds(20); DateTime.UtcNow < end && AppLayers.FavoritesLayer.MapObjects.Count == 0; Thread.Sleep(50))
                        host.Execute("show");
                    Assert.Equal(new[] { "Harbour Cafe" }, AppLayers.FavoritesLayer.MapObjects.Select(m => m.Title));
                    Assert.Equal(60.1699, AppLayers.FavoritesLayer.MapObjects[0].Location.Latitude, 4);
                }
                finally
                {
                    Environment.SetEnvironmentVariable("EVVOLOR_SERVICE_URL", null);
                    Environment.SetEnvironmentVariable("PHONE_APPDATA", null);
                    File.Delete(data);
                }
            }
        }
    }
}
