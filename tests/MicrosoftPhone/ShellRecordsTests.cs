using System;
using System.Linq;
using System.Threading.Tasks;
using Microsoft.Phone.Shell;
using Microsoft.Phone.Tasks;
using PhoneHostRuntime;
using Xunit;

namespace Tests.MicrosoftPhone
{
    public class ShellRecordsTests
    {
        [Fact]
        public void SecondaryTileIsListedUpdatedAndDeleted()
        {
            Uri uri = new Uri("/Pages/Detail.xaml?id=" + Guid.NewGuid(), UriKind.Relative);
            ShellTile.Create(uri, new StandardTileData { Title = "One", Count = 1 });

            ShellTile tile = ShellTile.ActiveTiles.Single(t => t.NavigationUri == uri);
            Assert.Throws<InvalidOperationException>(() => ShellTile.Create(uri, new StandardTileData()));
            tile.Update(new FlipTileData { Title = "Two", WideBackContent = "wide" });
            Assert.Contains(HostRecords.All, r => r.StartsWith("tile: Update " + uri.OriginalString) && r.Contains("Title=Two") && r.Contains("WideBackContent=wide"));

            tile.Delete();
            Assert.DoesNotContain(ShellTile.ActiveTiles, t => t.NavigationUri == uri);
            Assert.Throws<InvalidOperationException>(() => ShellTile.ActiveTiles.First().Delete());
        }

        [Fact]
        public async Task LauncherIsRecordedAndChooserAnswersCancelWithoutHostAnswer()
        {
            string number = "555" + Environment.TickCount;
            new PhoneCallTask { PhoneNumber = number, DisplayName = "Ann" }.Show();
            Assert.Contains("launcher: PhoneCallTask PhoneNumber=" + number + " DisplayName=Ann", HostRecords.All);

            TaskCompletionSource<PhotoResult> done = new TaskCompletionSource<PhotoResult>();
            PhotoChooserTask chooser = new PhotoChooserTask();
            chooser.Completed += (s, e) => done.SetResult(e);
            chooser.Show();
            PhotoResult result = await done.Task.WaitAsync(TimeSpan.FromSeconds(5));
            Assert.Equal(TaskResult.Cancel, result.TaskResult);
            Assert.Null(result.ChosenPhoto);
        }
    }
}
