using System;
using System.Collections.Generic;
using System.IO;
using System.IO.IsolatedStorage;
using System.Linq;
using System.Reactive.Linq;
using System.Reactive.Subjects;
using System.Reflection;
using PhoneHost;
using Valraria.Business.Contracts;
using Valraria.ViewModel;
using velneNex.Umbrella;
using velneNex.Umbrella.Services.Contract.BackgroundTransfer;
using Xunit;
using static Tests.Valraria.ValrariaApp;
using ViewModelLocator = global::Valraria.ViewModel.ViewModelLocator;

namespace Tests.Valraria
{
    /// <summary>The video app's jobs from its start on the host, against the replacement video service.</summary>
    [Collection("PhoneHost")]
    public class ValrariaJobsTests
    {
        [Fact]
        public void SignIn_RefusesAWrongPassword_ThenShowsTheUsersHub()
        {
            Host host = SignIn();
            host.Execute("appbar account");
            Until(host, "If you log out pinned tiles with private content will be deleted.", "tap LogoutButton");
            string hub = Until(host, "page: Valraria.MainPage", "answer OK");
            Assert.Contains("WelcomeText (TextBlock) text=\"Welcome, Anna Berg\" collapsed", hub);
            Assert.Contains("MyFeed (MyFeedControl) collapsed", hub);

            host.Execute("tap SignInButton");
            host.Execute("text EmailTextBox anna@example.com");
            host.Execute("text PasswordBox wrongpw");
            Until(host, "Log in: Couldn't log you in. Check your email address and password.", "appbar done");
            host.Execute("answer OK");

            host.Execute("text PasswordBox secret");
            hub = Until(host, "\"Snow Camp\"", "appbar done");
            Assert.Contains("Welcome, Anna Berg", hub);
            Assert.Contains("StaffPickButton (Button) content=\"Harbour at Dawn\"", hub);
            Assert.Contains("\"Mountain Films | Peaks, trails and snow\"", hub);
            Assert.Contains("\"Outdoors\"", hub);
        }

        [Fact]
        public void Logout_LeavesNoStoredCredentials()
        {
            Host host = SignIn();
            host.Execute("back");
            host = Start();
            host.Execute("appbar account");
            Until(host, "If you log out pinned tiles with private content will be deleted.", "tap LogoutButton");
            Until(host, "page: Valraria.MainPage", "answer OK");
            host.Execute("back");

            IsolatedStorageSettings stored = IsolatedStorageSettings.ApplicationSettings;
            Assert.False(stored.Contains("token") || stored.Contains("token_secret") || stored.Contains("userId"));
        }

        [Fact]
        public void Channel_ListsItsVideos()
        {
            Host host = SignIn();
            Assert.Contains("ChannelTitle (TextBlock) text=\"Mountain Films\"", Until(host, "\"Ridge Walk\"", "tap Mountain Films"));
        }

        [Fact]
        public void Category_ListsItsVideosAndChannels()
        {
            Host host = SignIn();
            string page = Until(host, "\"Music Nights\"", "tap Music");
            Assert.Contains("\"Jazz Quartet Live\"", page);
            Assert.Contains("\"Street Drummers\"", page);
        }

        [Fact]
        public void Group_ListsItsVideos()
        {
            Host host = SignIn();
            Until(host, "\"Skaters\"", "tap MyGroupsButton");
            Assert.Contains("GroupTitle (TextBlock) text=\"Skaters\"", Until(host, "\"Bowl Session\"", "tap Skaters"));
        }

        [Fact]
        public void Album_ListsItsVideos()
        {
            Host host = SignIn();
            Until(host, "\"Holidays\"", "tap MyAlbumsButton");
            string album = Until(host, "\"Bowl Session\"", "tap Holidays");
            Assert.Contains("\"Snow Camp\"", album);
        }

        [Fact]
        public void VideoDetails_ShowsTheComments_AddsOne_AndLikes()
        {
            Host host = SignIn();
            string details = Until(host, "\"Ben Ode | Thanks!\"", "tap StaffPickButton");
            Assert.Contains("VideoTitle (TextBlock) text=\"Harbour at Dawn\"", details);

            Until(host, "commentField (TextBox)", "tap AddCommentButton");
            host.Execute("text commentField Gorgeous");
            // Back on the details, the comments and the like count are read again.
            Until(host, "\"Anna Berg | Gorgeous\"", "appbar done");

            bool liked = details.Contains("content=\"unlike\"");
            Until(host, liked ? "content=\"like\"" : "content=\"unlike\"", "tap LikeButton");
            Until(host, "Likes (TextBlock) text=\"" + (liked ? 0 : 1) + "\"");
        }

        [Fact]
        public void Play_StreamsTheVideosFile_AndTheMediaHistoryGrows()
        {
            Host host = SignIn();
            Until(host, "\"Ben Ode | Thanks!\"", "tap StaffPickButton");
            Until(host, "[media] RecentPlay Harbour at Dawn", "tap PlayButton");
            Until(host, "Address (TextBlock) text=\"" + Server.Address + "files/2001.mp4\"");
        }

        [Fact]
        public void MyVideos_ListsUploadsLikesAndWatchLater()
        {
            Host host = SignIn();
            string page = Until(host, "\"Jazz Quartet Live\"", "tap MyVideosButton");
            page = Until(host, "\"Street Drummers\"");
            Assert.Contains("\"Snow Camp\"", page);
            Assert.Contains("\"Ridge Walk\"", page);
        }

        [Fact]
        public void Upload_SendsTheCapturedVideoThroughTheTransferQueue()
        {
            string clip = Path.GetTempFileName();
            File.WriteAllText(clip, "a recorded clip");
            Environment.SetEnvironmentVariable("PHONE_CAMERA_VIDEO", clip);
            try
            {
                Host host = SignIn();
                host.Execute("appbar record");
                Until(host, "Status (TextBlock) text=\"recording video_", "tap RecordButton");
                Until(host, "SendButton (Button)", "tap StopButton");
                host.Execute("text TitleTextBox Harbour walk");
                string queue = Until(host, "\"Harbour walk | Upload complete", "tap SendButton");
                Assert.Contains("[transfer] Add POST " + Server.Address + "upload", queue);
                Assert.Contains("valraria.videos.upload.complete", Server.Requests);
            }
            finally
            {
                Environment.SetEnvironmentVariable("PHONE_CAMERA_VIDEO", null);
                File.Delete(clip);
            }
        }

        /// <summary>The upload service of an app closed once its upload is queued: the transfer goes on, the app never hears of it.</summary>
        private sealed class ClosedAppUploads : IUploadService
        {
            private readonly IUploadService service;
            public ClosedAppUploads(IUploadService service) { this.service = service; }
            public void Start() { service.Start(); }
            public ISubject<BackgroundTransferState> States { get { return service.States; } }
            public IAsyncValue<IBackgroundTransferItemStatusObservable[]> GetQueue() { return service.GetQueue(); }

            public IAsyncValue<IBackgroundTransferItemStatusObservable> Upload(string ticketId, string uploadEndpointUri, string isolatedStorageFilePath,
                string mimetype, TransferPreference preferences, Action<IDictionary<string, string>> extraDataSetter = null)
            {
                service.Upload(ticketId, uploadEndpointUri, isolatedStorageFilePath, mimetype, preferences, extraDataSetter).Subscribe(_ => { });
                return Observable.Never<IBackgroundTransferItemStatusObservable>().AsAsyncValue();
            }
        }

        [Fact]
        public void Upload_QueuedWhenTheAppClosed_IsCompletedAtTheNextStart()
        {
            string clip = Path.GetTempFileName();
            File.WriteAllText(clip, "a recorded clip");
            Environment.SetEnvironmentVariable("PHONE_CAMERA_VIDEO", clip);
            try
            {
                Host host = SignIn();
                FieldInfo uploads = typeof(UploadViewModel).GetField("_uploadService", BindingFlags.NonPublic | BindingFlags.Instance);
                uploads.SetValue(ViewModelLocator.UploadStatic, new ClosedAppUploads((IUploadService)uploads.GetValue(ViewModelLocator.UploadStatic)));
                host.Execute("appbar record");
                Until(host, "Status (TextBlock) text=\"recording video_", "tap RecordButton");
                Until(host, "SendButton (Button)", "tap StopButton");
                host.Execute("text TitleTextBox Quay walk");
                Until(host, "[transfer] Remove " + Server.Address + "upload", "tap SendButton");
                int completes = Server.Requests.Count(r => r == "valraria.videos.upload.complete");

                host = Start();
                Until(host, "\"Quay walk | Upload complete", "go /View/Upload/UploadPage.xaml");
                Assert.Equal(completes + 1, Server.Requests.Count(r => r == "valraria.videos.upload.complete"));
            }
            finally
            {
                Environment.SetEnvironmentVariable("PHONE_CAMERA_VIDEO", null);
                File.Delete(clip);
            }
        }

        [Fact]
        public void Search_FindsTheVideosOfAWord()
        {
            Host host = SignIn();
            host.Execute("appbar search");
            string found = Until(host, "\"Ridge Walk\"", "text searchTextBox mountain\\n");
            Assert.Contains("\"Snow Camp\"", found);
            Assert.DoesNotContain("\"Harbour at Dawn\"", found);
        }

        [Fact]
        public void Share_ByEmailAndSms_StartsTheComposeTasks()
        {
            Host host = SignIn();
            Until(host, "\"Ben Ode | Thanks!\"", "tap StaffPickButton");
            host.Execute("tap ShareButton");
            Assert.Contains("[launcher] EmailComposeTask", Until(host, "Harbour at Dawn " + Server.Address + "2001", "tap EmailButton"));
            Assert.Contains("[launcher] SmsComposeTask To= Body=Watch this video: Harbour at Dawn", host.Execute("tap SmsButton"));
        }

        [Fact]
        public void DeepLink_OpensTheVideo()
        {
            Host host = Start("/Protocol?encodedLaunchUri=valraria%3A%2F%2Fv%2F2002");
            Assert.Contains("page: Valraria.View.Video.VideoDetailsView", Until(host, "VideoTitle (TextBlock) text=\"Ridge Walk\""));
        }

        [Fact]
        public void Agent_RefreshesTheMainAndPinnedTiles()
        {
            Assert.NotNull(Server);
            Host host = new Host();
            host.Start("Valraria.Agent");
            host.Execute("pin /Channel/6002");
            string tiles = Until(host, "[tile] Update /Channel/6002 FlipTileData Title=Mountain Films", "agent ScheduledAgent");
            if (!tiles.Contains("[tile] Update / FlipTileData"))
                tiles = Until(host, "[tile] Update / FlipTileData");
            Assert.Contains("BackTitle=Harbour at Dawn", tiles);
        }

        [Fact]
        public void Agent_RefreshesThePinnedTileOnEachRun()
        {
            Host host = SignIn();
            host.Execute("back");
            host = new Host();
            host.Start("Valraria.Agent");
            host.Execute("pin /Channel/6002");
            Until(host, "[tile] Update /Channel/6002 FlipTileData Title=Mountain Films", "agent ScheduledAgent");
            Until(host, "[tile] Update /Channel/6002 FlipTileData Title=Mountain Films", "agent ScheduledAgent");
        }
    }
}
