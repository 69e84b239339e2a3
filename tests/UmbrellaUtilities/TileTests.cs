using System;
using System.Linq;
using System.Reactive.Concurrency;
using System.Reactive.Linq;
using Microsoft.Phone.Shell;
using PhoneHostRuntime;
using velneNex.Umbrella;
using velneNex.Umbrella.Phone.Utilities.Tiles.Managers;
using velneNex.Umbrella.Utilities.Tiles;
using Xunit;

namespace Tests.UmbrellaUtilities
{
    [Collection("PhoneHost")]
    public class TileTests
    {
        [Fact]
        public void TileService_PinsADeclaredTile_AndUpdatesItFromItsData()
        {
            UmbrellaApp.Start();
            HostRecords.Clear();
            var views = 0;
            var service = new TileService(new ExtendedPhoneTileManager(), Scheduler.Default, Scheduler.Immediate);
            service.Build(b => b.DeclareFlipTile("Channel", tb => tb
                .Title("Nature")
                .SupportsWide(false)
                .UsingData((IFlipDataTileBuilder<string> db) => db
                    .Source(() => AsyncValue.DeferredStart(() => "Video " + ++views, Scheduler.Default))
                    .BackTitle(video => video))));
            try
            {
                service.PinTile("Channel", "7").Wait();
                Assert.Contains(HostRecords.All, r => r.StartsWith("tile: Create /Channel/7 ") && r.Contains("Title=Nature") && r.Contains("BackTitle=Video 1"));
                Assert.Single(service.GetPinnedTiles().Wait(), t => t.TileType == "Channel" && t.TileId == "7");

                service.UpdateTiles().Wait();
                Assert.Contains(HostRecords.All, r => r.StartsWith("tile: Update /Channel/7 ") && r.Contains("BackTitle=Video 2"));
            }
            finally
            {
                service.UnpinTile("Channel").ToArray().Wait();
            }
            Assert.DoesNotContain(ShellTile.ActiveTiles, t => t.NavigationUri.OriginalString == "/Channel/7");
        }
    
        [Fact]
        public void TileRecords_ShowUpdateAndHideTheirShellTile()
        {
            HostRecords.Clear();
            var name = "news" + Guid.NewGuid().ToString("N");
            using (var tiles = new velneNex.Umbrella.Phone.Utilities.Tasks.Tile.Service.TileService())
            {
                var tile = tiles.GetOrCreate(name, new Uri("/News.xaml?feed=" + name, UriKind.Relative));
                tile.FrontTitle = "News";
                tile.Show();
                tiles.Flush();
                tile.BackTitle = "3 new";
                tiles.Flush();
                tile.Hide();
                tiles.Flush();
            }

            Assert.Contains(HostRecords.All, r => r.StartsWith("tile: Create /News.xaml?feed=" + name + " ") && r.Contains("Title=News"));
            Assert.Contains(HostRecords.All, r => r.StartsWith("tile: Update /News.xaml?feed=" + name + " ") && r.Contains("BackTitle=3 new"));
            Assert.Contains("tile: Delete /News.xaml?feed=" + name, HostRecords.All);
        }

        [Fact]
        public void ARemovedTileRecord_IsNoLongerListed_AndCanBeCreatedAgain()
        {
            HostRecords.Clear();
            var name = "news" + Guid.NewGuid().ToString("N");
            var uri = new Uri("/News.xaml?feed=" + name, UriKind.Relative);
            using (var tiles = new velneNex.Umbrella.Phone.Utilities.Tasks.Tile.Service.TileService())
            {
                var tile = tiles.GetOrCreate(name, uri);
                tile.Show();
                tiles.Flush();

                tiles.Remove(tile);
                Assert.DoesNotContain(tiles.Tiles, t => t.Name == name);
                var again = tiles.GetOrCreate(name, uri);
                Assert.NotSame(tile, again);
                again.Show();
                tiles.Flush();
            }

            Assert.StartsWith("tile: Create /News.xaml?feed=" + name + " ", HostRecords.All.Last(r => r.Contains("/News.xaml?feed=" + name)));
        }
}
}
