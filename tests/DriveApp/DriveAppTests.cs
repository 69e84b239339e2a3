using System;
using System.Collections.Generic;
using System.Device.Location;
using System.IO;
using System.Linq;
using System.Text.Json.Nodes;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Threading;
using Drive;
using Drive.Entities;
using Drive.Model;
using Drive.Pages.FTU;
using Drive.Pages.Interfaces.FTU;
using Drive.ProtocolHandlers;
using Drive.Services;
using Drive.Services.Settings;
using Drive.Utils;
using MelsanorServer;
using Nokia.NMAA;
using PhoneHost;
using Windows.ApplicationModel.Store;
using Xunit;

namespace Tests.DriveApp
{
    [Collection("PhoneHost")]
    public class DriveAppTests
    {
        private static Host Start()
        {
            var host = new Host();
            host.Start("Drive", "/_default");
            // The app syncs the account's commutes two minutes after its start; other tests that
            // move the shared dispatcher's clock must not set it off.
            ApplicationContext.Services.MyRouteStorage.IsSyncAllowed = false;
            return host;
        }

        private static T Wait<T>(Task<T> task)
        {
            for (var end = DateTime.UtcNow.AddSeconds(10); !task.IsCompleted && DateTime.UtcNow < end;)
            {
                DispatcherLoop.Current.Pump();
                Thread.Sleep(10);
            }
            return task.Result;
        }

        [Fact]
        public void Start_EndsAtTheRegionalLicenceGate()
        {
            var host = Start();
            string shown = host.Execute("show");
            Assert.Contains("page: Drive.Pages.DeviceAccessDeniedPage /_default", shown);
            Assert.Contains("MessageText (TextBlock) text=\"Navigation isn't licensed for this phone in this country.\"", shown);
            Assert.False(ApplicationContext.Services.LicenseService.DeviceLicensed);
        }

        [Fact]
        public void LaunchUris_MapToTheErrorPageOrTheGate()
        {
            Start();
            var s = ApplicationContext.Services;
            var mapper = new UriMapper(s.AppSettings, Drive.Model.ApplicationModel.Instance, s.GuidanceSettings, s.NoAService, s.LicenseService, s.MyRouteAvailability);
            Assert.StartsWith("/Pages/ErrorPage.xaml?view=", mapper.MapUri(new Uri("/_default?view=radio", UriKind.Relative)).OriginalString);
            Assert.StartsWith("/Pages/ErrorPage.xaml?destination.longitude=", mapper.MapUri(new Uri("/Protocol?encodedLaunchUri=ms-drive-to%3A%3Fdestination.latitude%3D60.2", UriKind.Relative)).OriginalString);
            // A valid start goes through the licence gate first, whatever view it asks for.
            Assert.Equal("/Pages/DeviceAccessDeniedPage.xaml?view=myroute", mapper.MapUri(new Uri("/_default?view=myroute", UriKind.Relative)).OriginalString);
            Assert.Equal("/Pages/AboutPage.xaml", mapper.MapUri(new Uri("/Pages/AboutPage.xaml", UriKind.Relative)).OriginalString);
        }

        [Theory]
        [InlineData("/_default", true, "navigation")]
        [InlineData("/_default?destination.latitude=60.17&destination.longitude=24.94", true, "preview")]
        [InlineData("ms-drive-to:?destination.latitude=60.17&destination.longitude=24.94", false, "preview")]
        [InlineData("/_default?view=mycarlocation", true, "mycarlocation")]
        public void ProtocolHandler_TakesTheViewOrItsDefault(string uri, bool isDefault, string view)
        {
            IDictionary<string, string> errors;
            var parameters = new DefaultProtocolHandler(uri, isDefault).TryParseParameters(out errors);
            Assert.Empty(errors);
            Assert.Equal(view, parameters["view"]);
        }

        [Fact]
        public void ProtocolHandler_ADriveToLaunchNeedsAValidDestination()
        {
            IDictionary<string, string> errors;
            new DefaultProtocolHandler("ms-drive-to:?destination.latitude=95&view=preview", false).TryParseParameters(out errors);
            Assert.Equal(new[] { "destination.latitude", "destination.longitude" }, errors.Keys.OrderBy(k => k));
            Assert.True(App2AppProtocolHandler.Match("encodedLaunchUri=drive:?view=myroute"));
            new App2AppProtocolHandler("encodedLaunchUri=drive:?view=myroute").TryParseParameters(out errors);
            Assert.Empty(errors);
        }

        [Fact]
        public void RouteSettings_ChangesCountUntilSavedAndTheLaunchCanSetThem()
        {
            var storage = new SettingsStorageService();
            foreach (var key in new[] { "RouteType", "Ferry", "Motorway", "RailFerry", "TollRoad", "Tunnell", "UnpavedRoad" })
                System.IO.IsolatedStorage.IsolatedStorageSettings.ApplicationSettings.Remove("RouteSettings." + key);
            var settings = new RouteSettingsService(storage);
            Assert.False(settings.AllowTollRoads);
            Assert.False(settings.AllSettingsOn);
            settings.RouteType = settings.RouteType;
            Assert.False(settings.HasChanges);

            new Dictionary<string, string> { { "route.type", "shortest" }, { "route.allowtollroads", "true" } }.PopulateRouteSettings(settings);
            Assert.Equal(TRouteType.rtShortest, settings.RouteType);
            Assert.True(settings.HasChanges);
            settings.RestoreDefaults();
            Assert.Equal(TRouteType.rtFastest, settings.RouteType);

            settings.EnableAll();
            settings.SaveAsDefaults();
            Assert.True(new RouteSettingsService(storage).AllSettingsOn);
        }

        [Theory]
        [InlineData(-5, " - min")]
        [InlineData(0, "0min")]
        [InlineData(30, "1min")]
        [InlineData(150, "2min")]
        [InlineData(3725, "1:02h")]
        [InlineData(37800, "10h")]
        public void TimeHelper_RoundsToMinutesAndHours(double seconds, string text)
        {
            Assert.Equal(text, TimeHelper.GetReadableTimeString(seconds));
        }

        [Fact]
        public void Upgrade_TheStoreListsTheProducts_AndAPurchaseAnswersUnpaid()
        {
            string products = Path.GetTempFileName();
            File.WriteAllText(products, "MyCarLocation|My Car Location|Finds the way back to the car.|EUR 1.99|/Assets/Products/MyCarLocation.png\n");
            Environment.SetEnvironmentVariable("PHONE_STORE_PRODUCTS", products);
            try
            {
                var host = Start();
                host.Execute("go /Pages/InAppPurchasePage.xaml");
                string listed = "";
                for (var end = DateTime.UtcNow.AddSeconds(10); DateTime.UtcNow < end && !listed.Contains("(ListItem)");)
                {
                    Thread.Sleep(20);
                    listed = host.Execute("show");
                }
                Assert.Contains("(ListItem) content=\"My Car Location\"", listed);
                host.Execute("tap My Car Location");
                Assert.Contains("ProductPrice (TextBlock) text=\"EUR 1.99\"", host.Execute("show"));
                Assert.Contains("[store] purchase MyCarLocation (unpaid)", host.Execute("tap BuyButton"));
                var purchaser = ApplicationContext.Services.InAppPurchaser;
                Assert.False(purchaser.HasBeenBought("MyCarLocation"));

                CurrentApp.SetProductLicense("MyCarLocation", true);
                try { Assert.True(purchaser.HasBeenBought("MyCarLocation")); }
                finally { CurrentApp.SetProductLicense("MyCarLocation", false); }
            }
            finally
            {
                Environment.SetEnvironmentVariable("PHONE_STORE_PRODUCTS", null);
                File.Delete(products);
            }
        }

        [Fact]
        public void Favorites_AreSavedRenamedPinnedAndRemovedOnThePagesAndSyncedWithTheAccount()
        {
            string data = Path.GetTempFileName();
            // The app's data stays between runs, so the place is a new one each time.
            var position = new GeoCoordinate(60.16 + new Random().NextDouble() / 100, 24.93);
            GeoCoordinateWatcher.DevicePosition = position;
            using (var server = new SyncServer(data))
            {
                Environment.SetEnvironmentVariable("EVVOLOR_SERVICE_URL", server.Address.ToString());
                try
                {
                    var host = Start();
                    string account = ApplicationContext.Services.NoAService.AccountId;
                    Func<string, JsonObject> stored = name => server.Objects(account, "favoritePlace").OfType<JsonObject>().FirstOrDefault(o => (string)o["name"] == name);
                    // The sync button's sync ends (the test waits for it, so that no request outlives the service).
                    Action<Func<bool>> sync = done =>
                    {
                        host.Execute("tap SyncButton");
                        for (var end = DateTime.UtcNow.AddSeconds(10); (!done() || ApplicationContext.Services.FavoritesService.IsSynchronizing) && DateTime.UtcNow < end; Thread.Sleep(20))
                            host.Execute("show");
                    };

                    host.Execute("go /Pages/NavigationPage.xaml");
                    host.Execute("tap SaveLocationTile");
                    string place = ApplicationContext.Services.FavoritesService.Favorites.Single(f => f.Position.GetDistanceTo(position) < 1).AddressTitle;
                    Assert.Contains("DialogMessage (TextBlock) text=\"" + place + "\"", host.Execute("show"));
                    host.Execute("tap FirstButton");
                    host.Execute("go /Pages/FavoritesPage.xaml");
                    sync(() => stored(place) != null);
                    Assert.NotNull(stored(place));

                    host.Execute("hold " + place);
                    host.Execute("tap Rename");
                    host.Execute("text NameTextBox Harbour " + place);
                    host.Execute("appbar save");
                    Assert.Contains("\"Harbour " + place + "\"", host.Execute("show"));
                    sync(() => stored("Harbour " + place) != null);
                    Assert.NotNull(stored("Harbour " + place));

                    host.Execute("hold Harbour " + place);
                    Assert.Contains("[tile] Create /_default%3Fdestination.name%3DHarbour", host.Execute("tap Pin To Start"));

                    // The service's answer to the last sync holds the phone's own rename: the
                    // deletion is still what goes to it.
                    host.Execute("hold Harbour " + place);
                    host.Execute("tap Delete");
                    host.Execute("tap FirstButton");
                    sync(() => (bool)stored("Harbour " + place)["deleted"]);
                    Assert.True((bool)stored("Harbour " + place)["deleted"]);
                    Assert.DoesNotContain(ApplicationContext.Services.FavoritesService.Favorites, f => f.AddressTitle.EndsWith(place));
                }
                finally
                {
                    Environment.SetEnvironmentVariable("EVVOLOR_SERVICE_URL", null);
                    GeoCoordinateWatcher.DevicePosition = null;
                    File.Delete(data);
                }
            }
        }

        [Fact]
        public void Settings_OpenWithEachItemsState()
        {
            var host = Start();
            Assert.DoesNotContain("[exception]", host.Execute("go /Pages/SettingsPage.xaml"));
            var page = (System.Windows.FrameworkElement)host.Page;
            Assert.Equal("Metric (kilometres, metres)", ((Drive.Controls.ListItem)page.FindName("UnitsItem")).SubTitle);
            // The last item's state is loaded after the units' and the online item's.
            Assert.NotNull(((Drive.Controls.ListItem)page.FindName("LocationItem")).SubTitle);
        }

        [Fact]
        public void SpeedLimitSettings_TheWarningAndItsMarginAreKept()
        {
            var host = Start();
            host.Execute("go /Pages/SettingsPage.xaml");
            host.Execute("tap SpeedLimitItem");
            var page = (System.Windows.FrameworkElement)host.Page;
            bool enabled = ((System.Windows.Controls.CheckBox)page.FindName("EnabledItem")).IsChecked == true;
            // The app's data stays between runs, so the margin is another one each time.
            int low = ((System.Windows.Controls.Slider)page.FindName("LowSpeedSlider")).Value == 5 ? 6 : 5;
            host.Execute("tap EnabledItem");
            host.Execute("text LowSpeedSlider " + low);
            host.Execute("back");
            host.Execute("tap SpeedLimitItem");
            string shown = host.Execute("show");
            Assert.Contains("EnabledItem (CheckBoxListItem) checked=" + !enabled, shown);
            Assert.Contains("LowSpeedSlider (Slider) value=" + low + " of", shown);
        }

        [Fact]
        public void ClearHistory_ClearedDestinationsStayCleared()
        {
            var host = Start();
            new RecentDestinationsDB().Add(new Destination { CustomTitle = "Harbour", Position = new GeoCoordinate(60.17, 24.94) });
            host.Execute("go /Pages/SettingsPage.xaml");
            host.Execute("tap ClearHistoryItem");
            Assert.DoesNotContain("RecentDestinationsItem (ListItem) disabled", host.Execute("show"));
            host.Execute("tap RecentDestinationsItem");
            host.Execute("back");
            host.Execute("tap ClearHistoryItem");
            Assert.Contains("RecentDestinationsItem (ListItem) disabled", host.Execute("show"));
            Assert.True(new RecentDestinationsDB().IsEmpty());
        }

        [Fact]
        public void LocationSettings_TheLocationSwitchIsKept()
        {
            var host = Start();
            try
            {
                ApplicationContext.Services.AppSettings.LocationEnabled = true;
                host.Execute("go /Pages/SettingsPage.xaml");
                host.Execute("tap LocationItem");
                host.Execute("tap LocationItem");
                host.Execute("back");
                var page = (System.Windows.FrameworkElement)host.Page;
                Assert.Equal("Off", ((Drive.Controls.ListItem)page.FindName("LocationItem")).SubTitle);
                host.Execute("tap LocationItem");
                Assert.Contains("LocationItem (ToggleSwitch) content=\"Off\" checked=False", host.Execute("show"));
            }
            finally
            {
                ApplicationContext.Services.AppSettings.LocationEnabled = true;
            }
        }

        [Fact]
        public void VoiceList_TheChosenVoiceIsKeptAndNamedInTheSettings()
        {
            var host = Start();
            ApplicationContext.Services.GuidanceSettings.NavigationVoice = -1;
            host.Execute("go /Pages/SettingsPage.xaml");
            host.Execute("tap VoiceItem");
            host.Execute("tap DownloadNewButton");
            // Installed voices stay in the app's data; one that is not yet installed is downloaded.
            if (host.Execute("show").Contains("content=\"Suomi\""))
                host.Execute("tap Suomi");
            host.Execute("back");
            host.Execute("tap Suomi");
            host.Execute("back");
            Assert.Equal("Suomi - Female", ((Drive.Controls.ListItem)((System.Windows.FrameworkElement)host.Page).FindName("VoiceItem")).SubTitle);

            // The next start reads the settings again.
            System.IO.IsolatedStorage.IsolatedStorageSettings.Reload();
            host = Start();
            host.Execute("go /Pages/VoiceListPage.xaml");
            Assert.Contains("(InstalledVoiceItem) content=\"Suomi\" checked=True", host.Execute("show"));
        }

        [Fact]
        public void LocationSettings_TurningLocationOnStartsPositioningInTheSameRun()
        {
            GeoCoordinateWatcher.DevicePosition = new GeoCoordinate(60.17, 24.94);
            var host = Start();
            var positioning = ApplicationContext.Services.Positioning;
            try
            {
                // Location turned off at the start: positioning stays stopped.
                ApplicationContext.Services.AppSettings.LocationEnabled = false;
                positioning.Stop();
                host.Execute("go /Pages/LocationSettingsPage.xaml");
                host.Execute("tap LocationItem");
                host.Execute("show");
                Assert.True(positioning.GpsReady);
                host.Execute("tap LocationItem");
                host.Execute("show");
                Assert.False(positioning.GpsReady);
            }
            finally
            {
                ApplicationContext.Services.AppSettings.LocationEnabled = true;
                GeoCoordinateWatcher.DevicePosition = null;
            }
        }

        [Fact]
        public void LegalPages_ShowTheirTextsAndTheOpenSourceNotices()
        {
            var host = Start();
            host.Execute("go /Pages/AboutPage.xaml");
            string about = host.Execute("show");
            Assert.Contains("TitleBar (TextBlock) text=\"DRIVE\"", about);
            host.Execute("go /Pages/PrivacyPage.xaml");
            Assert.Contains("PrivacyPolicyHyperlink (HyperlinkButton) content=\"Privacy Policy\"", host.Execute("show"));
            host.Execute("go /Pages/NoticesPage.xaml");
            host.Execute("tap OpenSourceNoticesHyperlink");
            string notices = host.Execute("show");
            Assert.Contains("ContentContainer (ListBox) items=1", notices);
            Assert.Contains("\"SharpZipLib: MIT License\"", notices);
        }

        [Fact]
        public void Commutes_AreStoredWithTheirPlacesAndBothWays()
        {
            Start();
            var storage = ApplicationContext.Services.MyRouteStorage;
            foreach (var commute in storage.GetAllCommutes()) storage.DeleteCommute(commute);
            // Favourites known to the account (synced ones carry the service's id).
            // The app's data stays between runs, so the places are new ones each time.
            double shift = new Random().NextDouble() / 100;
            var home = new Destination { RemoteId = "fav-home-" + shift, CustomTitle = "Home", Position = new GeoCoordinate(60.17 + shift, 24.94), Address = new Address { City = "Helsinki" } };
            var work = new Destination { RemoteId = "fav-work-" + shift, CustomTitle = "Work", Position = new GeoCoordinate(60.20 + shift, 24.66), Address = new Address { City = "Espoo" } };

            var created = Wait(storage.CreateCommuteAsync(home, work, DateTime.Today.AddHours(8), DateTime.Today.AddHours(17)));

            Assert.Equal(MyRouteError.None, created.Error);
            var commutes = storage.GetAllCommutes();
            Assert.Equal(2, commutes.Count);
            Assert.Equal(new[] { "Home", "Work" }, commutes.Select(c => c.DestinationName).OrderBy(n => n));
            Assert.Single(storage.GetCommutesAround(new GeoCoordinate(60.171 + shift, 24.941)));
            Assert.True(storage.DeleteCommute(commutes[0]));
            Assert.Single(storage.GetAllCommutes());
        }

        [Fact]
        public void Commutes_AreListedShownOnTheMapAndEditedUntilDeleted()
        {
            var host = Start();
            var storage = ApplicationContext.Services.MyRouteStorage;
            foreach (var commute in storage.GetAllCommutes()) storage.DeleteCommute(commute);
            double shift = new Random().NextDouble() / 100;
            var home = new Destination { RemoteId = "fav-home-" + shift, CustomTitle = "Home", Position = new GeoCoordinate(60.17 + shift, 24.94), Address = new Address { City = "Helsinki" } };
            var work = new Destination { RemoteId = "fav-work-" + shift, CustomTitle = "Work", Position = new GeoCoordinate(60.20 + shift, 24.66), Address = new Address { City = "Espoo" } };
            Assert.Equal(MyRouteError.None, Wait(storage.CreateCommuteAsync(home, work, DateTime.Today.AddHours(8), null)).Error);

            host.Execute("go /Pages/CommuteListPage.xaml");
            Assert.Contains("\"To Work | Home - Work 08:00\"", host.Execute("show"));
            host.Execute("tap To Work");
            string overview = host.Execute("show");
            Assert.Contains("Track1 (TrackBrowserItem)", overview);
            Assert.Contains("\"19\"", overview);

            host.Execute("back");
            host.Execute("hold To Work");
            host.Execute("tap edit");
            string edit = host.Execute("show");
            Assert.Contains("CommuteToButtonTitle (TextBlock) text=\"Work\"", edit);
            Assert.Contains("TimeToValueItem (TextBlock) text=\"08:00\"", edit);
            host.Execute("tap DeleteButton");
            Assert.Contains("\"No commutes yet.\"", host.Execute("show"));
            Assert.Empty(storage.GetAllCommutes());
        }

        [Fact]
        public void FirstRun_EachStepIsRecordedAndLeadsBackToTheGate()
        {
            var host = Start();
            var settings = ApplicationContext.Services.AppSettings;
            try
            {
                host.Execute("go /Pages/FTU/WelcomePage.xaml");
                Assert.Contains("By using Drive you accept the Service Terms and the Privacy Policy.", host.Execute("show"));
                host.Execute("tap StartButton");
                Assert.True(settings.TermsAndConditionsAccepted);
                Assert.Contains("page: Drive.Pages.DeviceAccessDeniedPage", host.Execute("show"));

                host.Execute("go /Pages/FTU/LicensePage.xaml");
                host.Execute("tap ContinueButton");
                Assert.True(settings.FTUNavigationLicenseShown);
                host.Execute("go /Pages/FTU/SignInPage.xaml");
                host.Execute("tap NextButton");
                Assert.True(settings.FTUSignInPageShown);

                host.Execute("go /Pages/FTU/VoiceInstallationPage.xaml");
                host.Execute("tap SelectVoiceButton");
                host.Execute("tap Deutsch");
                Assert.Contains("SelectedVoiceTitle (TextBlock) text=\"Deutsch\"", host.Execute("show"));
                host.Execute("tap RightButton");
                host.Execute("show");
                Assert.Equal(VoiceInstallationPageState.Completed, ((VoiceInstallationPage)host.Page).CurrentState);
                Assert.Equal(1010, ApplicationContext.Services.GuidanceSettings.NavigationVoice);
                host.Execute("tap LeftButton");
                Assert.True(settings.FTUVoiceDownloadDone);
                Assert.Contains("page: Drive.Pages.DeviceAccessDeniedPage", host.Execute("show"));
            }
            finally
            {
                settings.TermsAndConditionsAccepted = settings.FTUNavigationLicenseShown = settings.FTUSignInPageShown = settings.FTUVoiceDownloadDone = false;
                ApplicationModel.Instance.FTUSelectedVoice = ApplicationModel.NO_FTU_VOICE;
            }
        }

        [Fact]
        public void RoutePlanning_AStraightLegIsListedRefusedUnlicensedAndDrivenBehindTheCheck()
        {
            GeoCoordinateWatcher.DevicePosition = new GeoCoordinate(60.17, 24.94);
            var host = Start();
            var guidance = ApplicationContext.Services.Guidance;
            try
            {
                host.Execute("go /Pages/RoutePlannerPage.xaml?destination.latitude=60.20&destination.longitude=24.66");
                Assert.Contains("route 15835 m", host.Execute("show"));
                host.Execute("tap DirectionsButton");
                string directions = host.Execute("show");
                Assert.Contains("content=\"Depart 0", directions);
                Assert.Contains("content=\"Arrive 15.8", directions);

                host.Execute("back");
                host.Execute("tap StartButton");
                Assert.Contains("DialogMessage (TextBlock) text=\"No navigation licence\"", host.Execute("show"));
                Assert.False(guidance.IsNavigating);
                host.Execute("tap FirstButton");
                Assert.Contains("route 15835 m", host.Execute("show"));

                // No licence names this route's countries here: guidance begins behind the check,
                // as the planner starts it once the route passes.
                guidance.StartGuidanceSimulation(ApplicationModel.Instance.CurrentRoute);
                host.Execute("go /Pages/NavigationPage.xaml");
                int start = guidance.DestinationDistance;
                DispatcherLoop.Current.Advance(TimeSpan.FromMinutes(5));
                Assert.InRange(start - guidance.DestinationDistance, 4000, 4300);
                Assert.Contains("ManeuverText (TextBlock) text=\"Arrive\"", host.Execute("show"));
                DispatcherLoop.Current.Advance(TimeSpan.FromMinutes(20));
                Assert.False(guidance.IsNavigating);
            }
            finally
            {
                guidance.Stop();
                GeoCoordinateWatcher.DevicePosition = null;
            }
        }

        private class CarLiveSightPanel : Drive.Pages.CarLsTextureProvider
        {
            public Nokia.Maps.OneWorld.Texture Request(Nokia.Maps.OneWorld.IMarker marker) { return GetDetailTexture(marker); }
        }

        [Fact]
        public void CarLiveSight_TheCarsPanelIsDrawnBeforeThePhoneHasAFix()
        {
            Start();
            var car = new Nokia.Maps.OneWorld.BubbleMarker { Title = "My car", Location = new GeoCoordinate(60.17, 24.94) };
            Assert.NotNull(new CarLiveSightPanel().Request(car).Element);
        }

        [Fact]
        public void CarLocation_TheDriveEndsWhereTheCarIsShown()
        {
            GeoCoordinateWatcher.DevicePosition = new GeoCoordinate(60.17, 24.94);
            var host = Start();
            var store = new MyCarLocationStore();
            try
            {
                store.SaveCarDetails(null);
                host.Execute("go /Pages/NavigationPage.xaml");
                host.Execute("tap MyCarLocationTile");
                host.Execute("tap OkButton");
                string shown = host.Execute("show");
                Assert.Contains("page: Drive.Pages.MyCarLocationPage", shown);
                Assert.Contains("DistanceText (TextBlock) text=\"0 ", shown);
                var saved = store.GetCarLocationModel();
                Assert.Equal(60.17, saved.CarLocation.Latitude, 4);
                Assert.NotNull(saved.Address);
                Assert.Equal(saved.CarLocation, ApplicationContext.Services.CarLocationAutoSaver.CarLocation);
            }
            finally
            {
                store.SaveCarDetails(null);
                GeoCoordinateWatcher.DevicePosition = null;
            }
        }

        [Fact]
        public void DaylightInfo_RecalculatesWithTextThatIsNotANumber()
        {
            GeoCoordinateWatcher.DevicePosition = new GeoCoordinate(60.17, 24.94);
            var host = Start();
            try
            {
                host.Execute("go /Pages/Debug/DaylightInfoPage.xaml");
                host.Execute("text Latitude north");
                var page = (System.Windows.FrameworkElement)host.Page;
                var button = ((System.Windows.Controls.Panel)page.FindName("ContentPanel")).Children.OfType<System.Windows.Controls.Button>().Single();
                button.RaiseTap();
                Assert.Equal("north", ((System.Windows.Controls.TextBox)page.FindName("Latitude")).Text);
            }
            finally
            {
                GeoCoordinateWatcher.DevicePosition = null;
            }
        }
    }
}
