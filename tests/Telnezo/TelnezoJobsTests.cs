using System;
using System.Linq;
using Newtonsoft.Json.Linq;
using PhoneHost;
using Xunit;
using static Tests.Telnezo.TelnezoApp;

namespace Tests.Telnezo
{
    /// <summary>The short-video app's jobs, from its splash screen on, against the replacement video service.</summary>
    [Collection("PhoneHost")]
    public class TelnezoJobsTests
    {
        private static JObject Cut(string id)
        {
            return (JObject)Server.Data["cuts"].First(c => (string)c["id"] == id);
        }

        private static JObject User(string id)
        {
            return (JObject)Server.Data["users"].First(u => (string)u["id"] == id);
        }

        private static bool Follows(string follower, string followee)
        {
            return Server.Data["follows"].Any(f => (string)f["follower"] == follower && (string)f["followee"] == followee);
        }

        [Fact]
        public void Register_AcceptsTheTerms_AndOpensTheHub()
        {
            Host host = Start();
            host.Execute("tap registerButton");
            host.Execute("text usernameField dora");
            host.Execute("text emailField dora@example.net");
            host.Execute("text passwordField secret1");
            host.Execute("text repeatPasswordField secret1");
            Until(host, "page: Telnezo.Pages.TermsOfUsePage", "appbar register");
            string hub = Until(host, "page: Telnezo.Pages.MainHubPage", "appbar accept");
            Assert.Contains("[messagebox] register: Welcome, dora", hub);
            Assert.Contains(Server.Data["users"], u => (string)u["username"] == "dora" && (string)u["passwordHash"] == global::Telnezo.Api.MD5.GetHashString("secret1"));
        }

        [Fact]
        public void Register_TakesAnAddressWithASubdomainAndALongTopLevelDomain()
        {
            Host host = Start();
            host.Execute("tap registerButton");
            host.Execute("text usernameField fred");
            host.Execute("text emailField fred@mail.example.info");
            host.Execute("text passwordField secret1");
            host.Execute("text repeatPasswordField secret1");
            Until(host, "page: Telnezo.Pages.TermsOfUsePage", "appbar register");
        }

        [Fact]
        public void LogIn_RefusesAWrongPassword_ThenShowsTheHubsFeeds()
        {
            Host host = Start();
            host.Execute("tap loginButton");
            host.Execute("text usernameTextField anna");
            host.Execute("text passwordTextField wrong");
            Until(host, "[messagebox] log in: Wrong password.", "appbar log in");
            host.Execute("text passwordTextField anna2026");
            string hub = Until(host, "\"Ben | Amsterdam\"", "appbar log in");
            Assert.Contains("page: Telnezo.Pages.MainHubPage", hub);
            Assert.Contains("Carla | Paris", Until(host, "TelnezoPicksControl"));
        }

        [Fact]
        public void ResetPassword_AsksTheServiceForTheUser()
        {
            Host host = Start();
            host.Execute("tap loginButton");
            Until(host, "page: Telnezo.Pages.ResetPasswordPage", "tap forgotPasswordButton");
            host.Execute("text usernameTextBox ben");
            Until(host, "[messagebox] password reset: Check your email for a link to choose a new password.", "appbar reset");
        }

        [Fact]
        public void Register_KeepsAPasswordThatHoldsAnAmpersandAndAnEqualsSign()
        {
            Host host = Start();
            host.Execute("tap registerButton");
            host.Execute("text usernameField gina");
            host.Execute("text emailField gina@example.net");
            host.Execute("text passwordField se&cret=1");
            host.Execute("text repeatPasswordField se&cret=1");
            Until(host, "page: Telnezo.Pages.TermsOfUsePage", "appbar register");
            Assert.Contains("[messagebox] register: Welcome, gina", Until(host, "page: Telnezo.Pages.MainHubPage", "appbar accept"));
            Assert.Contains(Server.Data["users"], u => (string)u["username"] == "gina" && (string)u["passwordHash"] == global::Telnezo.Api.MD5.GetHashString("se&cret=1"));
        }

        [Fact]
        public void MovieDetails_ShowTheMovie_TakeAComment_AndALike()
        {
            Host host = LogIn("carla", "carla2026");
            Until(host, "(Button) content=\"Ben\"");
            string details = Until(host, "commentText (TextBlock) text=\"Great canal shot\"", "tap Ben");
            Assert.Contains("movieLocation (TextBlock) text=\"Amsterdam\"", details);
            host.Execute("select PanoContainer 1");
            host.Execute("tap CommentMessage");
            host.Execute("text CommentMessage Lovely light");
            Until(host, "commentText (TextBlock) text=\"Lovely light\"", "appbar comment");
            Assert.Contains(Cut("c1")["comments"], c => (string)c["message"] == "Lovely light" && (string)c["author"] == "u3");

            Until(host, "appbar button: like", "appbar unlike");
            Assert.DoesNotContain("u3", Cut("c1")["likes"].Select(l => (string)l));
            Until(host, "appbar button: unlike", "appbar like");
            Assert.Contains("u3", Cut("c1")["likes"].Select(l => (string)l));
        }

        [Fact]
        public void FollowAndUnfollow_ALikerOfAMovie()
        {
            Host host = LogIn("ben", "ben2026");
            Until(host, "(Button) content=\"Ben\"");
            host.Execute("tap Ben");
            Until(host, "followed (CheckBox) checked=False", "select PanoContainer 2");
            Until(host, "followed (CheckBox) checked=True", "tap followButton");
            Assert.True(Follows("u2", "u3"));
            host.Execute("tap unfollowButton");
            for (DateTime end = DateTime.UtcNow.AddSeconds(20); Follows("u2", "u3") && DateTime.UtcNow < end; System.Threading.Thread.Sleep(50)) { }
            Assert.False(Follows("u2", "u3"));
            Assert.DoesNotContain("checked=True", host.Execute("show"));
        }

        [Fact]
        public void Profile_ListsTheUsersMoviesLikesAndFollows()
        {
            Host host = LogIn("anna", "anna2026");
            Until(host, "(Button) content=\"Ben\"");
            host.Execute("tap Ben");
            Until(host, "appbar button: unlike", "appbar like");
            host.Execute("back");
            Until(host, "MyLikesList (InfiniteLongListSelector)\n          movieDirector (TextBlock) text=\"Ben\"", "tap profileButton");
            Until(host, "FollowingList (InfiniteLongListSelector)\n          userName (TextBlock) text=\"Ben\"");
            host.Execute("tap userName");
            Until(host, "MyVideos (InfiniteLongListSelector)\n          movieDirector (TextBlock) text=\"Ben\"");
            Until(host, "FollowersList (InfiniteLongListSelector)\n          userName (TextBlock) text=\"anna\"");
        }

        [Fact]
        public void Search_FindsMoviesByTag()
        {
            Host host = LogIn("anna", "anna2026");
            host.Execute("appbar search");
            host.Execute("text SearchTermsTextBox street");
            string found = Until(host, "\"Paris\"", "tap searchButton");
            Assert.DoesNotContain("\"Amsterdam\"", found.Substring(found.LastIndexOf("page: ", StringComparison.Ordinal)));
        }

        [Fact]
        public void Notifications_ShowWhatOthersDidToTheUsersMovies()
        {
            Host liker = LogIn("anna", "anna2026");
            liker.Execute("tap Ben");
            Until(liker, "appbar button: unlike", "appbar like");
            Host host = LogIn("ben", "ben2026");
            host.Execute("tap notificationsButton");
            Assert.Contains("\"anna\"", Until(host, "\"liked your movie\"", "appbar You"));
        }

        [Fact]
        public void EditProfile_SavesTheNewName()
        {
            Host host = LogIn("eve", "eve2026");
            host.Execute("tap settingsButton");
            host.Execute("text profileNameField Eve Ever");
            Until(host, "page: Telnezo.Pages.SettingsPage", "appbar save");
            for (DateTime end = DateTime.UtcNow.AddSeconds(20); (string)User("u4")["displayName"] != "Eve Ever" && DateTime.UtcNow < end; System.Threading.Thread.Sleep(50)) { }
            Assert.Equal("Eve Ever", (string)User("u4")["displayName"]);
        }

        [Fact]
        public void Contributors_CameraButton_OpensTheRecorder()
        {
            Host host = LogIn("anna", "anna2026");
            new global::Telnezo.Services.Storage.TransientPhoneStateService().Save<System.Collections.Generic.IList<global::Telnezo.Api.Model.UserCard>>("contributorsKey",
                new[] { "Ben", "Carla" }.Select(n => new global::Telnezo.Api.Model.UserCard { DisplayName = n }).ToList());
            Until(host, "page: Telnezo.Pages.ContributorsPage", "go /Pages/ContributorsPage.xaml");
            // The recorder opens; the host has no camera that it can set up, so it says so.
            Until(host, "[messagebox] Recording failed. Try again.", "appbar new video");
        }

        [Fact]
        public void Upload_SendsARecordedMovieInParts_AndMakesItAMovie()
        {
            Host host = LogIn("eve", "eve2026");
            byte[] movie = System.Text.Encoding.ASCII.GetBytes("a short movie");
            string folder = System.IO.Path.Combine(global::Windows.Storage.ApplicationData.Current.LocalFolder.Path, "u4");
            System.IO.Directory.CreateDirectory(folder);
            System.IO.File.WriteAllBytes(System.IO.Path.Combine(folder, "clip.mp4"), movie);
            Until(host, "clip.mp4 | Waiting to upload", "tap uploadsButton");
            Until(host, "clip.mp4 | Published", "tap upload");
            JObject cut = (JObject)Server.Data["cuts"].Last(c => (string)c["owner"] == "u4");
            Assert.Equal("AUTO", (string)cut["kind"]);
            using (var http = new System.Net.Http.HttpClient())
                Assert.Equal(movie, http.GetByteArrayAsync(Server.Address + "media/" + cut["id"] + ".mp4").Result);
            // The app started again finds the upload's saved state and lists the movie.
            Until(LogIn("eve", "eve2026"), "clip.mp4 | Published", "tap uploadsButton");
        }

        [Fact]
        public void UploadStep1_DeletesACameraRollVideo_AndForgetsIt()
        {
            Host host = LogIn("anna", "anna2026");
            string folder = global::Windows.Storage.KnownFolders.CameraRoll.Path;
            System.IO.Directory.CreateDirectory(folder);
            string path = System.IO.Path.Combine(folder, "WP_20240501.mp4");
            System.IO.File.WriteAllBytes(path, System.Text.Encoding.ASCII.GetBytes("a short movie"));
            // The video as the camera roll selection hands it to the first upload step.
            new global::Telnezo.Services.Storage.TransientPhoneStateService().Save(global::Telnezo.Resources.AppResources.VideoPlayerTransientVideoPathKey,
                new global::Telnezo.Common.Model.VideoModel { Name = "WP_20240501.mp4", Path = path });
            Until(host, "page: Telnezo.Pages.UploadMovieStep1Page", "go /Pages/UploadMovieStep1Page.xaml");
            var step = (global::Telnezo.ViewModels.UploadVideoPageViewModel)((System.Windows.FrameworkElement)host.Page).DataContext;
            for (DateTime end = DateTime.UtcNow.AddSeconds(20); !step.VideoLoaded && DateTime.UtcNow < end; System.Threading.Thread.Sleep(50)) host.Execute("show");
            Until(host, "page: Telnezo.Pages.MainHubPage", "appbar delete");
            var videos = global::Telnezo.ViewModels.Base.VMLocator.Instance.Resolve<global::Telnezo.Services.Videos.IVideosService>().Videos;
            for (DateTime end = DateTime.UtcNow.AddSeconds(20); videos.Any(v => v.Model.Path == path) && DateTime.UtcNow < end; System.Threading.Thread.Sleep(50)) host.Execute("show");
            Assert.False(System.IO.File.Exists(path));
            Assert.DoesNotContain(videos, v => v.Model.Path == path);
        }

        [Fact]
        public void UploadStep1_NextBeforeTheVideoHasLoaded_StaysOnThePage()
        {
            Host host = LogIn("anna", "anna2026");
            Until(host, "page: Telnezo.Pages.UploadMovieStep1Page", "go /Pages/UploadMovieStep1Page.xaml");
            string output = host.Execute("tap nextButton") + host.Execute("show");
            Assert.DoesNotContain("[exception]", output);
            Assert.Contains("page: Telnezo.Pages.UploadMovieStep1Page", output);
        }

        [Fact]
        public void Uploads_PrivacyCommand_SwitchesThePrivacy_AndUploadsNothing()
        {
            Host host = LogIn("anna", "anna2026");
            string folder = System.IO.Path.Combine(global::Windows.Storage.ApplicationData.Current.LocalFolder.Path, "u1");
            System.IO.Directory.CreateDirectory(folder);
            string path = System.IO.Path.Combine(folder, "private.mp4");
            System.IO.File.WriteAllBytes(path, System.Text.Encoding.ASCII.GetBytes("a short movie"));
            try
            {
                Until(host, "private.mp4 | Waiting to upload", "tap uploadsButton");
                var uploads = (global::Telnezo.ViewModels.UploadsPageViewModel)((System.Windows.FrameworkElement)host.Page).DataContext;
                var video = uploads.Videos.OfType<global::Telnezo.ViewModels.LocalVideoViewModel>().Single(v => v.Name == "private.mp4");
                Assert.Equal(global::Telnezo.Api.PrivacyLevel.Public, video.PrivacyLevel);
                uploads.PrivacyCommand.Execute(new System.Collections.Generic.List<object> { video });
                string shown = host.Execute("show");
                Assert.Equal(global::Telnezo.Api.PrivacyLevel.Private, video.PrivacyLevel);
                Assert.Contains("private.mp4 | Waiting to upload", shown);
            }
            finally
            {
                System.IO.File.Delete(path);
            }
        }

        [Fact]
        public void Remix_MakesANewCutOfTheMoviesSources()
        {
            Host host = LogIn("eve", "eve2026");
            host.Execute("tap Ben");
            Until(host, "appbar button: remix");
            Until(host, "CutPointsList (ItemsControl) items=2", "appbar remix");
            Until(host, "Your remix is made.", "tap uploadButton");
            Assert.Contains(Server.Data["cuts"], c => (string)c["owner"] == "u4" && (string)c["remixOf"] == "c1");
        }

        [Fact]
        public void Nearby_PutsTheMoviesNearThePhoneOnTheMap()
        {
            Host host = LogIn("anna", "anna2026");
            string places = System.IO.Path.GetTempFileName();
            System.IO.File.WriteAllLines(places, new[] { "52.0907,5.1214|||Utrecht||Netherlands", "52.3731,4.8922|||Amsterdam|North Holland|Netherlands" });
            Environment.SetEnvironmentVariable("PHONE_MAP_PLACES", places);
            Environment.SetEnvironmentVariable("PHONE_LOCATION", "52.37,4.89");
            try
            {
                Until(host, "[maps] ReverseGeocodeQuery 52.37, 4.89", "tap nearbyButton");
                var map = (System.Windows.DependencyObject)((System.Windows.FrameworkElement)host.Page).FindName("nearbyMap");
                var pins = Microsoft.Phone.Maps.Toolkit.MapExtensions.GetChildren(map).OfType<Microsoft.Phone.Maps.Toolkit.MapItemsControl>().First();
                for (DateTime end = DateTime.UtcNow.AddSeconds(20); pins.Items.Count == 0 && DateTime.UtcNow < end; System.Threading.Thread.Sleep(50)) host.Execute("show");
                Assert.Equal(new[] { "c1" }, pins.Items.Cast<global::Telnezo.Model.MoviePushpin>().Select(p => p.CutId));
                Assert.Contains("city (TextBlock) text=\"Amsterdam\"", host.Execute("show"));
            }
            finally
            {
                Environment.SetEnvironmentVariable("PHONE_LOCATION", null);
                Environment.SetEnvironmentVariable("PHONE_MAP_PLACES", null);
                System.IO.File.Delete(places);
            }
        }
    }
}
