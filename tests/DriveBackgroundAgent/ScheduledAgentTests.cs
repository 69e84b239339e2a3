using System;
using System.Device.Location;
using System.Globalization;
using System.IO;
using System.IO.IsolatedStorage;
using System.Linq;
using System.Threading;
using Drive.Entities;
using Drive.Model;
using Microsoft.Phone.Shell;
using Nokia.NMAA;
using PhoneHost;
using Xunit;

namespace Tests.DriveBackgroundAgent
{
    [Collection("PhoneHost")]
    public class ScheduledAgentTests : IDisposable
    {
        private const string CommuteTile = "/_default?view=myroute";
        // The app's id in its WMAppManifest.xml (025's), which the agent reads: it runs in the app's package.
        private const string ProductId = "{7C4D1E2A-0B6E-4C43-9A51-3E5F0D2B8A10}";
        private readonly IMyRoute myRoute = MyRoute.Instance();

        public ScheduledAgentTests()
        {
            Environment.SetEnvironmentVariable("PHONE_APP_NAME", "Drive");
            myRoute.Initialize(@"C:\Data\Users\DefApps\AppData\" + ProductId + @"\Local\MyRoute\");
            myRoute.DeleteLocalData();
            GeoCoordinateWatcher.DevicePosition = new GeoCoordinate(60.1699, 24.9384);
            ShellTile.Create(new Uri(CommuteTile, UriKind.Relative), new FlipTileData { Title = "Commute" });
        }

        public void Dispose()
        {
            Environment.SetEnvironmentVariable("PHONE_APP_NAME", null);
            IsolatedStorageSettings.ApplicationSettings.Remove("online");
            ShellTile.ActiveTiles.First(t => t.NavigationUri.OriginalString == CommuteTile).Delete();
            GeoCoordinateWatcher.DevicePosition = null;
            myRoute.DeleteLocalData();
        }

        private static string RunAgent()
        {
            Host host = new Host();
            host.Start("Drive.BackgroundAgent");
            string output = host.Execute("agent ScheduledAgent");
            for (DateTime end = DateTime.UtcNow.AddSeconds(10); DateTime.UtcNow < end && !output.Contains("[tile] Update " + CommuteTile);)
            {
                Thread.Sleep(50);
                output += host.Execute("show");
            }
            return output;
        }

        [Fact]
        public void ACommuteSetUpInTheApp_IsDrawnOnTheCommuteTile()
        {
            Host app = new Host();
            app.Start("Drive", "/_default");
            Drive.ApplicationContext.Services.MyRouteStorage.IsSyncAllowed = false;
            app.Execute("go /Pages/CommuteListPage.xaml");
            app.Execute("tap New commute");
            // The commute starts where the phone is; its end is the Work favourite, as the favourites page picks it.
            ApplicationModel.Instance.CommuteEditInfo.EndPoint = new Destination { CustomTitle = "Work", Position = new GeoCoordinate(60.2055, 24.6559), Address = new Address { City = "Espoo" } };
            app.Execute("tap WhenButton");
            app.Execute("text TimeToPicker " + DateTime.Now.ToString("HH:mm", CultureInfo.InvariantCulture));
            app.Execute("back");
            app.Execute("tap SaveButton");
            string list = "";
            for (DateTime end = DateTime.UtcNow.AddSeconds(10); DateTime.UtcNow < end && !list.Contains("page: Drive.Pages.CommuteListPage");)
            {
                Thread.Sleep(50);
                list = app.Execute("show");
            }
            Assert.Contains("\"To Work | ", list);

            string output = RunAgent();

            Assert.Contains("[tile] Update " + CommuteTile + " FlipTileData", output);
            Assert.Contains(@"WideBackgroundImage=isostore:\Shared\ShellContent\WideTile.png", output);
            Assert.Matches("\\[image\\] isostore:/Shared/ShellContent/WideTile.png shows \".* \\| To Work \\| ", output);
            Assert.Contains("SmallBackgroundImage=Assets/Images/commute_empty_tile_small.png", output);
        }

        [Fact]
        public void Agent_Offline_ShowsTheWarningTile()
        {
            IsolatedStorageSettings.ApplicationSettings["online"] = false;

            string output = RunAgent();

            Assert.Contains("[tile] Update " + CommuteTile + " FlipTileData", output);
            Assert.Contains("SmallBackgroundImage=Assets/Images/commute_warning_tile_small.png", output);
        }
    }
}
