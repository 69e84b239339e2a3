using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using System.Reflection;
using System.Windows;
using System.Windows.Controls;
using System.Xml.Linq;
using BaseRadioControllers.Controller;
using Microsoft.Phone.Controls;
using Media.Playlist;
using Mirovia.Media;
using Mirovia.Radio;
using Mirovia.Radio.Pages;
using Platform;
using Reporting.Report;
using Xunit;
using ZensaVex.Controller;

namespace Tests.ZensaVex
{
    [Collection("PhoneHost")]
    public class RadioAppTests : IClassFixture<RadioApp>
    {
        private readonly RadioApp app;

        public RadioAppTests(RadioApp app)
        {
            this.app = app;
            app.Home();
        }

        private static BasePlayerController PC
        {
            get { return BaseRadioApplication.PC; }
        }

        private static List<string> Titles(FrameworkElement list)
        {
            return ((ListBox)list).Items.Cast<RadioMenuItem>().Select(i => i.title).ToList();
        }

        /// <summary>From home to a station list: the genre pivot, then the folder.</summary>
        private void OpenFolder(int folder)
        {
            app.Host.Execute("select HomeListBox 1");
            app.Until(() => app.Host.Page is RadioPivotPage && ((ListBox)app.Named("GenreRadioListBox")).Items.Count == 2);
            app.Host.Execute("select GenreRadioListBox " + folder);
            app.Until(() => app.Host.Page is StationListPage && ((ListBox)app.Named("StationListBox")).Items.Count > 0);
        }

        private void PlayTestersFm()
        {
            OpenFolder(0);
            app.Host.Execute("select StationListBox 0");
            app.Until(() => app.Host.Page is PlayerPage);
            // Picking the station played last only shows it again.
            if (!PC.IsActive)
                app.Host.Execute("appbar Play");
            app.Until(() => PC.IsPlaying);
        }

        /// <summary>A new personal station seeded by the artist, playing on the personal radio page.</summary>
        private void PlayPersonal(string artist)
        {
            PropertiesManager.SetProperty("DONTSHOWPERSONALRADIO", 1);
            app.Host.Execute("select HomeListBox 4");
            app.Until(() => app.Host.Page is RadioPivotPage && ((ListBox)app.Named("PersonalRadioListBox")).Items.Count == 1);
            app.Host.Execute("select PersonalRadioListBox 0");
            app.Until(() => app.Host.Page is MiroviaPersonalRadioPlayer);
            app.Host.Execute("text SearchText " + artist);
            app.Host.Execute("tap SearchArtistNameButton");
            app.Until(() => ((ListBox)app.Named("ResultsListBox")).Items.Count == 1);
            app.Host.Execute("select ResultsListBox 0");
            app.Until(() => PC.IsPlaying && PC.CurrentStationFormatType == "http/personal" && PC.CurrentStation == artist + " Radio");
        }

        private XElement Playlist()
        {
            using (HttpClient http = new HttpClient())
                return XElement.Parse(http.GetStringAsync(PC.CurrentStationURL).Result);
        }

        [Fact]
        public void Launch_AsksForTheLicenceAndDataUse_ThenTheTrialStarts()
        {
            Assert.Equal(new[] { "End User License Agreement", "Warning", "Trial" }, app.LaunchAlerts);
            Assert.True(app.Launch.IsTrial());
            Assert.StartsWith("m", global::Platform.Platform.MiroViaID);
        }

        [Fact]
        public void PivotMenu_ShowsEachSectionsStations()
        {
            app.Host.Execute("select HomeListBox 1");
            app.Until(() => app.Host.Page is RadioPivotPage && ((ListBox)app.Named("GenreRadioListBox")).Items.Count == 2);
            Assert.Equal(new[] { "Rock", "Ambient" }, Titles(app.Named("GenreRadioListBox")));
            string[][] sections = { new[] { "2", "NewsTalkSportsListBox", "Radio Voice" }, new[] { "3", "LocalRadioListBox", "City Testers" }, new[] { "4", "PersonalRadioListBox", "miroVia" } };
            foreach (string[] section in sections)
            {
                app.Host.Execute("select MainPivot " + section[0]);
                app.Until(() => ((ListBox)app.Named(section[1])).Items.Count > 0);
                Assert.Equal(section[2], Titles(app.Named(section[1]))[0]);
            }
            app.Host.Execute("select MainPivot 5");
            Assert.Same(BaseRadioApplication.RecentlyPlayed_Controller.MenuItemList, ((ListBox)app.Named("RecentlyPlayedListBox")).ItemsSource);
            app.Host.Execute("select MainPivot 0");
            Assert.Same(BaseRadioApplication.Favorites_Controller.MenuItemList, ((ListBox)app.Named("FavoritesListBox")).ItemsSource);
        }

        [Fact]
        public void StationList_AFolderOpensItsStations()
        {
            OpenFolder(0);
            Assert.Equal("Rock", RadioApp.Text(app.Named("StationName")));
            Assert.Equal(new[] { "Testers FM", "Mock Rock" }, Titles(app.Named("StationListBox")));
        }

        [Fact]
        public void StationList_EveryStationOfAFolderPlays()
        {
            OpenFolder(1);
            List<string> stations = Titles(app.Named("StationListBox"));
            for (int i = 0; i < stations.Count; i++)
            {
                if (i > 0)
                    app.Host.Execute("back");
                app.Until(() => app.Host.Page is StationListPage);
                app.Host.Execute("select StationListBox " + i);
                app.Until(() => app.Host.Page is PlayerPage);
                if (!PC.IsActive)
                    app.Host.Execute("appbar Play");
                app.Until(() => PC.IsPlaying && PC.CurrentStation == stations[i] && RadioApp.Text(app.Named("TitleName")) != string.Empty);
                // Played a while, it is still playing, and no error was shown.
                for (DateTime end = DateTime.UtcNow.AddSeconds(2); DateTime.UtcNow < end; System.Threading.Thread.Sleep(20))
                    app.Host.Execute("pump");
                Assert.True(PC.IsPlaying);
                Assert.Null(app.Alert("MessageBox"));
            }
            PC.Stop();
        }

        [Fact]
        public void PlayingAStation_BuffersThenShowsTheSongTheStreamNames_AndStops()
        {
            List<BasePlayerController.PlayerStates> states = new List<BasePlayerController.PlayerStates>();
            PC.PropertyChanged += (s, e) => { if (e.PropertyName == "PlayerState") states.Add(PC.PlayerState); };
            PlayTestersFm();
            app.Until(() => RadioApp.Text(app.Named("TitleName")) != string.Empty);

            Assert.Equal(new[] { BasePlayerController.PlayerStates.BUFFERING, BasePlayerController.PlayerStates.PLAY }, states.Distinct().Take(2));
            Assert.Contains(PC.CurrentArtist + " - " + PC.CurrentTitle, new[] { "The Testers - First Light", "The Testers - Second Cup", "The Mocks - Fake It" });
            Assert.Equal(PC.CurrentTitle, RadioApp.Text(app.Named("TitleName")));
            Assert.Equal(PC.CurrentArtist, RadioApp.Text(app.Named("ArtistName")));

            app.Host.Execute("appbar Stop");
            Assert.Equal(BasePlayerController.PlayerStates.ENDOFPLAYLIST, PC.PlayerState);
            Assert.Contains("appbar button: Play", app.Host.Execute("show"));
        }

        [Fact]
        public void Favorites_AreAddedAndRemovedFromThePlayer()
        {
            PlayTestersFm();
            app.Host.Execute("appbar Add Favorite");
            Assert.True(BaseRadioApplication.Favorites_Controller.Contains("Testers FM", PC.CurrentStationURL));
            app.Host.Execute("appbar UnFavorite");
            Assert.False(BaseRadioApplication.Favorites_Controller.Contains("Testers FM", PC.CurrentStationURL));
            PC.Stop();
        }

        [Fact]
        public void PersonalRadio_IsCreatedLovedBannedSearchedForSimilarAndRemoved()
        {
            PlayPersonal("Null Set");
            Assert.Equal("First Light", PC.CurrentTitle);

            app.Host.Execute("appbar ban");
            app.Until(() => PC.CurrentTitle == "Second Cup");
            app.Until(() => Playlist().Elements("item").First().Element("title").Value == "Second Cup");
            Assert.DoesNotContain("First Light", Playlist().Elements("item").Select(i => i.Element("title").Value));

            app.Host.Execute("tap SearchSimilarArtistsButton");
            app.Until(() => ((ListBox)app.Named("ResultsListBox")).Items.Count == 2);
            Assert.Equal(new[] { "Null Set", "The Mocks" }, ((ListBox)app.Named("ResultsListBox")).Items.Cast<XElement>().Select(a => a.Value));

            ListBox stations = (ListBox)app.Named("StationListBox");
            app.Until(() => stations.Items.Count == 1);
            Assert.Contains("[contextmenu] delete | delete all", app.Host.Execute("hold Null Set Radio"));
            app.Host.Execute("tap delete");
            app.Until(() => stations.Items.Count == 0);
            PC.Stop();
        }

        [Fact]
        public void Lyrics_OfThePlayingSongOpenOverThePlayer()
        {
            PlayPersonal("The Testers");
            app.Until(() => app.Named("LyricsButton").Visibility == Visibility.Visible);
            app.Host.Execute("tap LyricsButton");
            app.Until(() => app.Named("LyricsPopupText") != null && app.Named("LyricsRoot").Visibility == Visibility.Visible);
            XElement song = app.Data.Elements("song").First(e => (string)e.Attribute("title") == PC.CurrentTitle);
            Assert.Equal(song.Value.Trim(), ((Phone.Controls.ScrollableTextBlock)app.Named("LyricsPopupText")).Text);
            PC.Stop();
        }

        [Fact]
        public void Lyrics_OfASecondSongWithTheSameCutNumber_AreFetched()
        {
            PersonalRadio.LyricsControllerEx lyrics = new PersonalRadio.LyricsControllerEx("lyrics-test");
            lyrics.GetLyrics("The Testers", "Mornings", "First Light");
            app.Until(() => lyrics.Lyrics.StartsWith("Wake up"));
            // Disc 1002, cut 1: the same cut number as disc 1001's First Light.
            lyrics.GetLyrics("Null Set", "Empty Rooms", "Nothing Here");
            app.Until(() => lyrics.Lyrics != "" && !lyrics.Lyrics.StartsWith("Wake up"), 5);
            Assert.Equal("There is nothing here but the sound of the room", lyrics.Lyrics);
        }

        [Fact]
        public void Registration_AWrongPinIsAskedAgain_AnUnpaidNumberIsNotRegistered()
        {
            app.Launch.SetSubscription(SUBSCRIPTION_STATE.DENIED);
            try
            {
                OpenFolder(0);
                app.Host.Execute("select StationListBox 0");
                app.Until(() => RadioApp.Text(app.Alert("Title")) == "No Valid Subscription");
                app.Tap(app.Alert("HasSubLnk"));
                app.Until(() => app.Host.Page is BaseRadioControllers.Pages.EnterMDNPage);
                app.Host.Execute("text MDNText 3125550199");
                app.Host.Execute("tap EnterBtn");
                app.Until(() => app.Host.Page is global::ZensaVex.Pages.EnterPINPage);

                app.Host.Execute("text PINText " + (app.Server.Pins["3125550199"] == "0000" ? "1111" : "0000"));
                app.Host.Execute("tap EnterBtn");
                app.Until(() => RadioApp.Text(app.Alert("Title")) == "AT&T Radio");
                Assert.Equal("The PIN is not correct. Please enter it again.", ((EvvaTo.Windows.Controls.LinkLabel)app.Alert("MessageBox")).Text);

                app.Tap(app.Alert("RCmd"));
                app.Host.Execute("text PINText " + app.Server.Pins["3125550199"]);
                app.Host.Execute("tap EnterBtn");
                app.Until(() => ((EvvaTo.Windows.Controls.LinkLabel)app.Alert("MessageBox")).Text == "This device could not be registered.");
                Assert.False(app.Launch.IsSubscription());
            }
            finally
            {
                app.Launch.SetSubscription(SUBSCRIPTION_STATE.TRIAL);
            }
        }

        [Fact]
        public void Subscribing_TheBuyPageBillsTheNumber_OnlyAPaidOneSubscribes()
        {
            app.Launch.SetSubscription(SUBSCRIPTION_STATE.DENIED);
            try
            {
                Action subscribe = () =>
                {
                    app.Home();
                    BaseRadioApplication.DisplayAlert(BaseRadioApplication.getInstance().GetNewSubscriptionAlert(false));
                    app.Tap(app.Alert("LCmd"));
                    app.Until(() => app.Host.Page is global::ZensaVex.Pages.GetMDNFailPage || app.Host.Page is BuyPage);
                };
                subscribe();
                if (app.Host.Page is global::ZensaVex.Pages.GetMDNFailPage)
                {
                    // The device's number is not known yet: it is entered and confirmed first.
                    app.Host.Execute("text MDNText 4125550123");
                    app.Host.Execute("tap SubscribeBtn");
                    app.Until(() => app.Host.Page is global::ZensaVex.Pages.EnterPINPage);
                    app.Host.Execute("text PINText " + app.Server.Pins["4125550123"]);
                    app.Host.Execute("tap EnterBtn");
                    app.Until(() => ((EvvaTo.Windows.Controls.LinkLabel)app.Alert("MessageBox")).Text == "Your subscription could not be billed.");
                    subscribe();
                }
                Assert.IsType<BuyPage>(app.Host.Page);
                app.Host.Execute("tap LButton");
                app.Until(() => RadioApp.Text(app.Named("BuyDescription")) == "Your subscription could not be billed.");
                Assert.False(app.Launch.IsSubscription());

                // The billing of the number the service holds for this phone (given here or at registration) is paid.
                foreach (string number in new[] { "3125550199", "4125550123" })
                    app.Server.SetPaid(number);
                subscribe();
                app.Host.Execute("tap LButton");
                app.Until(() => RadioApp.Text(app.Named("BuyDescription")) == "Thank you, your subscription is active.");
                Assert.True(app.Launch.IsSubscription());
            }
            finally
            {
                if (!app.Launch.IsSubscription())
                    app.Launch.SetSubscription(SUBSCRIPTION_STATE.TRIAL);
            }
        }

        [Fact]
        public void LogPageAndFileBrowser_ShowTheLogAndTheAppsFiles()
        {
            app.Host.Execute("select SettingsListBox 7");
            app.Until(() => app.Host.Page is global::Mirovia.Pages.LogPage);
            Assert.Contains("[Lifetime]Launching", ((TextBox)app.Named("TxtBxLogs")).Text);
            string debugFile = ((ListBox)app.Named("listBox1")).Items.Cast<string>().First(f => f.StartsWith("DEBUG_"));

            app.Host.Execute("go /BaseRadioControllers;component/Pages/FileBrowserPage.xaml");
            app.Until(() => app.Host.Page is FileBrowserPage);
            List<string> files = ((ListBox)app.Named("MenuItemsList")).Items.Cast<FileItem>().Select(f => f.Title).ToList();
            app.Host.Execute("select MenuItemsList " + files.IndexOf(debugFile));
            app.Until(() => app.Host.Page is TextPage);
            Assert.Equal(debugFile, RadioApp.Text(app.Named("TextPageTitle")));
        }

        [Fact]
        public void Reports_KeptFromAnEarlierRun_AreSentToTheServer()
        {
            app.Until(() => app.Server.Reports.Any(r => r.ContainsKey(BaseReporter.NAME_NAV)), 60);
            Assert.StartsWith(RadioApp.EarlierReports, app.Server.Reports.First(r => r.ContainsKey(BaseReporter.NAME_NAV))[BaseReporter.NAME_NAV]);
        }

        [Fact]
        public void MenuXml_ItemsTakeTheirKindActionAndStreams()
        {
            XElement menu = XElement.Parse("<menu><folder><id>f</id><title>F</title><uri>http://x/menu?id=f</uri></folder>"
                + "<content><title>P</title><uri>http://x/p</uri><formattype>http/personal</formattype></content>"
                + "<content><title>S</title><uri>http://x/s</uri><formattype>http/live</formattype><streams>"
                + "<stream><uri>http://x/hi</uri><pscorehi>90</pscorehi><pscorelow>10</pscorelow></stream>"
                + "<stream><uri>http://x/lo</uri><pscorehi>40</pscorehi><pscorelow>70</pscorelow></stream></streams></content>"
                + "<content><title>Sub</title><subscribed>TRUE</subscribed><cost>4.99</cost></content></menu>");
            RadioMenuItem[] items = menu.Elements().Select(e => new RadioMenuItem(e, e.Name == "folder")).ToArray();

            Assert.Equal(new[] { BaseRadioApplication.MiroviaAction.OPENMENU, BaseRadioApplication.MiroviaAction.PLAYPERSONAL, BaseRadioApplication.MiroviaAction.PLAYGENRE },
                items.Take(3).Select(i => i.action));
            Assert.Null(items[1].radioStreams);
            Assert.Equal(new[] { 90, 40 }, items[2].radioStreams.Select(r => r.pscorehi));
            // Low quality (the default) plays the stream with the best low-quality score.
            Assert.Equal("http://x/lo", BaseRadioApplication.chooseStream(items[2].uri, items[2].radioStreams));
            Assert.True(items[3].isSubInfo && items[3].subscribed);
            Assert.Equal("4.99", items[3].cost);
        }

        [Fact]
        public void StreamHandler_TakesTheCodecAndMetadataIntervalFromTheResponse()
        {
            SilverlightMediaStreamSourceHandler handler = new SilverlightMediaStreamSourceHandler(new MediaElement());
            handler.Play(new Uri(app.Server.Address + "stream/nullset"));
            app.Until(() => handler.PlaybackState == IMediaHandler.PlaybackStates.PLAYING && handler.ShoutcastTitle != null);
            Assert.Equal("Null Set", handler.ShoutcastArtist);
            Assert.Contains(handler.ShoutcastTitle, new[] { "Echoes", "Nothing Here" });
            handler.Stop();
        }

        [Fact]
        public void MediaHandler_StoppedWhileBuffering_DoesNotPlay()
        {
            MediaElement element = new MediaElement();
            SilverlightMediaHandler handler = new SilverlightMediaHandler(element);
            handler.Play(new Uri(app.Server.Address + "stream/nullset"));
            Assert.Equal(IMediaHandler.ErrorStates.SUCCESS, handler.Stop());
            for (int i = 0; i < 10; i++)
                app.Host.Execute("pump");
            Assert.Equal(IMediaHandler.PlaybackStates.STOPPED, handler.PlaybackState);
            Assert.Null(element.Source);
        }

        [Theory]
        [InlineData("mocks.pls", "audio/x-scpls", "mocks")]
        [InlineData("nullset.m3u", "audio/x-mpegurl", "nullset")]
        public void PlaylistFiles_AreRefreshedToTheStreamTheyName(string file, string type, string stream)
        {
            IcecastPlaylist playlist = new IcecastPlaylist("station", app.Server.Address + "stream/" + file, null, type);
            bool refreshed = false;
            playlist.PlayListRefreshCompleteEvent = () => refreshed = true;
            playlist.Refresh();
            app.Until(() => refreshed);
            Assert.Equal(app.Server.Address + "stream/" + stream, playlist.Peek().contenturi);
            Assert.Equal(global::Media.Playlist.Playlist.PlaylistState.START, playlist.State);
        }

        [Fact]
        public void PlaylistFile_ThatCannotBeDownloaded_EndsInError()
        {
            IcecastPlaylist playlist = new IcecastPlaylist("station", app.Server.Address + "stream/missing.pls", null, "audio/x-scpls");
            playlist.Refresh();
            app.Until(() => playlist.State == global::Media.Playlist.Playlist.PlaylistState.ERROR);
            Assert.False(playlist.IsRefreshing);
        }

        [Fact]
        public void IcecastItem_KeepsTheLength_ThatTheNextMetadataResponseRepeats()
        {
            int polls = 0;
            using (LocalServer server = new LocalServer(ctx =>
            {
                byte[] body = System.Text.Encoding.UTF8.GetBytes("title: Song " + System.Threading.Interlocked.Increment(ref polls) + "\nlength: 30\n");
                ctx.Response.OutputStream.Write(body, 0, body.Length);
                ctx.Response.Close();
            }))
            {
                IcecastAudioItem item = new IcecastAudioItem(server.Url + "stream", "station", server.Url + "meta?id=1", "audio/mpeg");
                int ready = 0;
                item.MetaDataReadyEvent = () => ready++;
                try
                {
                    item.BeginMetaDataFetch();
                    app.Until(() => ready == 1);
                    item.BeginMetaDataFetch();
                    app.Until(() => ready == 2);
                    Assert.Equal("Song 2", item.title);
                    Assert.Equal("30", item.length);
                }
                finally
                {
                    item.StopMediaDataFetch();
                }
            }
        }

        [Fact]
        public void TrialTimer_WhenTheTrialRunsOut_PlayingStopsAndTheSubscriptionIsOffered()
        {
            IXNOTIARadioLaunchDataController launch = (IXNOTIARadioLaunchDataController)app.Launch;
            PropertyInfo secondsLeft = typeof(IXNOTIARadioLaunchDataController).GetProperty("TrialOverDueTime", BindingFlags.NonPublic | BindingFlags.Instance);
            bool subscribed = launch.IsSubscription();
            launch.SetSubscription(SUBSCRIPTION_STATE.TRIAL);
            try
            {
                secondsLeft.SetValue(launch, 2);
                PlayTestersFm();
                app.Until(() => !PC.IsActive && RadioApp.Text(app.Alert("Title")) == "No Valid Subscription");
                Assert.False(launch.IsTrial());
                Assert.True((int)PropertiesManager.GetProperty("TrialTimeLeft") <= 0);
            }
            finally
            {
                secondsLeft.SetValue(launch, 300);
                PropertiesManager.RemoveProperty("TrialTimeLeft");
                launch.SetSubscription(subscribed ? SUBSCRIPTION_STATE.SUBSCRIBED : SUBSCRIPTION_STATE.TRIAL);
            }
        }
    }
}
