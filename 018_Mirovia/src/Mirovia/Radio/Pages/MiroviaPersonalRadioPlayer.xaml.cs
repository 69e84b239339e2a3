/*
 * Hosts personal radio on a phone page with three pivots: the player, the saved personal stations
 * and a search. When the page is navigated to, it attaches to the application-wide player
 * controller and listens for its property changes. It then picks a pivot according to whether the
 * station in effect (the next one if set, otherwise the current one) has the format
 * "http/personal", and reloads the station list from the web. A search by artist name, or by
 * similarity to the playing artist or song, fills a results list. Picking a result creates a
 * station, fetches its stream URL, starts playback and reloads the list. Deletions count
 * outstanding web removals and reload the list when that count returns to zero, and the
 * application bar is swapped between two resources according to the selected pivot.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Ink;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Animation;
using System.Windows.Media.Imaging;
using Microsoft.Phone.Controls;
using System.Xml.Linq;
using BaseRadioControllers.Controller;
using Phone.Controls;
using System.Windows.Threading;
using Microsoft.Phone.Shell;

namespace Mirovia.Radio.Pages
{
    public partial class MiroviaPersonalRadioPlayer : PhoneApplicationPage
    {
        /// <summary>
        /// A single preference controller is built with the page and reused for every love and ban.
        /// Each call passes the disc, the cut and the playlist id that GetPID parses from the
        /// current station URL.
        /// </summary>
        private PersonalRadio.PreferenceController MyPreference = 
            new PersonalRadio.PreferenceController(Platform.Platform.MiroViaID);

        /// <summary>
        /// The menu item text doubles as state. AppBarFavorite_Click compares the text against
        /// ADD_FAVORITES_STRING to decide between adding and removing, so it must match exactly
        /// what UpdateAppBar writes.
        /// </summary>
        private const string ADD_FAVORITES_STRING = "add station to favorites";
        private const string REMOVE_FAVORITES_STRING = "remove station from favorites";
        private const string SELECTEDINDEX_STATENAME = "MiroviaPersonalRadioPlayerSelectedIndex";
        /// <summary>
        /// Seeds removeAllStationsRetryCount for a delete-all. UpdateMenu decrements the counter
        /// before testing it, so with 5 there is the first pass plus at most 4 repeat passes
        /// (counter values 4, 3, 2 and 1) before the failure message appears at 0.
        /// </summary>
        private const int REMOVE_ALL_STATIONS_RETRY_MAX = 5;

        /// <summary>
        /// Holds the shared controller while the page is shown. It is set to null in
        /// unregisterPlayerController, which is why pc_PropertyChanged checks it for null before
        /// use.
        /// </summary>
        private BasePlayerController mPC;
        /// <summary>
        /// Set when the user stops playback from the app bar and cleared on play or on navigation
        /// to the page. OnPlayerStateChange reads it so that a manual stop does not trigger the
        /// navigate-back at the end of a clip playlist.
        /// </summary>
        private bool mStopPressed = false;
        /// <summary>
        /// These controllers are kept in fields so that later callbacks can reach them. For
        /// example, MyPRUrl_PropertyChanged reads MyCreate.Artist, and match_PropertyChanged reads
        /// MyMatch.MatchResults. Each new search or create replaces the field with a fresh
        /// instance.
        /// </summary>
        private PersonalRadio.SimilarController similarController;
        private PersonalRadio.CreateController MyCreate;
        private PersonalRadio.PRUrlController MyPRUrl;
        private Mirovia.Controller.Menu.RadioMenuController mRadioMenuController;
        private PersonalRadio.MatchController MyMatch;
        /// <summary>
        /// Kept as one delegate instance so that the handler removed in unregisterPlayerController
        /// is the same object added in registerPlayerController.
        /// </summary>
        private PropertyChangedEventHandler PersonalRadioEventHandler;

        /// <summary>
        /// These fields point into whichever app bar is current. UpdateAppBar reassigns them each
        /// time and nulls those not present in that bar, so the heart, ban, skip and menu fields
        /// are null whenever the player pivot is not selected.
        /// </summary>
        private ApplicationBarIconButton AppBarHeart;
        private ApplicationBarIconButton AppBarBan;
        private ApplicationBarIconButton AppBarPlay;
        private ApplicationBarIconButton AppBarSkip;
        private ApplicationBarIconButton AppBarHome;
        private ApplicationBarMenuItem AppBarMenuHome;
        private ApplicationBarMenuItem AppBarMenuFavorite;

        /// <summary>
        /// Lets PivotRoot_SelectionChanged move focus to the page when the user changes pivot while
        /// the search text box still has focus.
        /// </summary>
        private bool searchTextBoxFocused = false;

        // Constructor
        public MiroviaPersonalRadioPlayer()
        {
            InitializeComponent();
            PersonalRadioEventHandler = new PropertyChangedEventHandler(pc_PropertyChanged);
            // Provides a 100 ms delay for NavigateHiddenPlayer. The Tick handler stops the timer
            // first, so each Start produces exactly one Tick.
            HidePlayerTimer = new DispatcherTimer();
            HidePlayerTimer.Interval = new TimeSpan(0, 0, 0, 0, 100);
            HidePlayerTimer.Tick += new EventHandler(HidePlayerTimer_Tick);
               
            // The pivot headers bind to the page itself (for example to HeaderBrush), not to the
            // player controller that later becomes the page DataContext.
            PlayerPivotItemHeader.DataContext = this;
            StationsPivotItemHeader.DataContext = this;
            SearchPivotItemHeader.DataContext = this;
        }

        /// <summary>
        /// Must run before any code that reads mPC. It takes the application controller, makes it
        /// the page binding source, subscribes the page handler and then hands the same controller
        /// to the embedded player control.
        /// </summary>
        protected void registerPlayerController()
        {
            mPC = BaseRadioApplication.PC;
            DataContext = mPC;
            mPC.PropertyChanged += PersonalRadioEventHandler;

            PlayerControl.PC = mPC;
            PlayerControl.registerPlayerController();
        }

        /// <summary>
        /// Undoes registration in reverse order. The handler is removed from
        /// BaseRadioApplication.PC, so that must still be the same controller that was subscribed
        /// to.
        /// </summary>
        protected void unregisterPlayerController()
        {
            PlayerControl.unregisterPlayerController();
            DataContext = null;

            BaseRadioApplication.PC.PropertyChanged -= PersonalRadioEventHandler;

            mPC = null;
        }

        protected override void OnNavigatedFrom(System.Windows.Navigation.NavigationEventArgs e)
        {
            // The "NavigatedFrom" state entry marks that the page was left; OnNavigatedTo removes
            // it once the page is set up again.
            this.State["NavigatedFrom"] = true;
            unregisterPlayerController();
            base.OnNavigatedFrom(e);
        }

        protected override void OnNavigatedTo(System.Windows.Navigation.NavigationEventArgs e)
        {
            // When NavigateHome reports true, the method returns before registration, so mPC stays
            // null and none of the setup below runs.
            if (BaseRadioApplication.NavigateHome())
                return;

            BaseRadioApplication.HideBusy();

            registerPlayerController();
            PlayerControl.handlePlayerState();

            if (mPC.IsActive)
            {
                // The next station's format takes precedence over the current one, so a station
                // being switched to decides the layout. For example, current "http/personal" with
                // a non-personal next station hides the player.
                string currentFormatType = (mPC.NextStationFormatType == null) ? mPC.CurrentStationFormatType : mPC.NextStationFormatType;
                if (currentFormatType == "http/personal")
                {
                    // don't show animation when fresh clicking on a personal station
                    if (NavigationContext.QueryString.ContainsKey("newurl"))
                        PlayerControl.ResetMetaDisplay();
                    else
                        PlayerControl.RefreshMetaDisplay();
                    PlayerControl.UpdateLyricsAvailability();
                    PivotRoot.SelectedItem = PlayerPivotItem;
                }
                else
                {
                    HidePlayer();
                }
            }

            // PlayingPersonalStation compares StationName against this same resource, so this
            // assignment is what makes that check true on this page.
            StationName.Text = Application.Current.Resources["PersonalRadioHeader"] as string;

            // This choice overrides the pivot chosen above. An "OpenMenu" query key, or a station
            // in effect that is not personal, opens the station list; otherwise the player is
            // shown.
            if (NavigationContext.QueryString.ContainsKey("OpenMenu") ||
                (((mPC.NextStationFormatType == null)? mPC.CurrentStationFormatType : mPC.NextStationFormatType) != "http/personal"))
                PivotRoot.SelectedItem = StationsPivotItem;
            else
                PivotRoot.SelectedItem = PlayerPivotItem;

            // restore search button image
            BitmapImage image = new BitmapImage(
                    new Uri((BaseRadioApplication.DarkThemeUI) ? "/Images/appbar.search.white.png" : "/Images/appbar.search.black.png", 
                                UriKind.Relative));
            ArtistNameIcon.Source = image;
            SimilarArtistsIcon.Source = image;
            SimilarSongsIcon.Source = image;

            mStopPressed = false;

            // The prompt is shown again because the search box content from a previous visit is
            // not checked here.
            ArtistNamePrompt.Visibility = System.Windows.Visibility.Visible;

            this.State.Remove("NavigatedFrom");            
            // UpdateSearchButtons reads NoStationsText's visibility as it stands now.
            // DownloadStations collapses that text later on the dispatcher, and UpdateMenu sets it
            // again after the reload.
            UpdateSearchButtons();            
            ShowSearchResultsPanel(false);
            DownloadStations();

            // The embedded player control's similar-artists and similar-songs buttons are routed
            // to this page's search methods.
            PlayerControl.SimilarArtistsHandler = new RoutedEventHandler(PlayerSimilarArtistsButton_Click);
            PlayerControl.SimilarSongsHandler = new RoutedEventHandler(PlayerSimilarSongsButton_Click);

            // A "SimilarArtist" or "SimilarSong" query key starts that search immediately. If both
            // keys are present, only the artist search runs.
            if (NavigationContext.QueryString.ContainsKey("SimilarArtist"))
            {
                SearchSimilarArtists();
            }
            else if (NavigationContext.QueryString.ContainsKey("SimilarSong"))
            {
                SearchSimilarSongs();
            }

            // This runs last because the pivot selection made above decides which app bar resource
            // is loaded.
            UpdateAppBar();
        }

        private void UpdateSearchButtons()
        {
            // The similar-artists button appears only while the controller is active and the
            // station list is not showing its empty message. The similar-songs button is not
            // changed here.
            if (mPC.IsActive && (NoStationsText.Visibility == Visibility.Collapsed))
            {
                SearchSimilarArtistsButton.Visibility = System.Windows.Visibility.Visible;                
            }
            else
            {
                SearchSimilarArtistsButton.Visibility = System.Windows.Visibility.Collapsed;
            }
        }

        private void UpdateAppBar()
        {
            if (PivotRoot.SelectedItem == PlayerPivotItem)
            {
                // Buttons and menu items are taken by position, so their order in the PlayerAppBar
                // resource must be heart, ban, play, skip, followed by the home and favorite menu
                // items.
                ApplicationBar = (ApplicationBar)Resources["PlayerAppBar"];
                AppBarHeart = (ApplicationBarIconButton)ApplicationBar.Buttons[0];
                AppBarBan = (ApplicationBarIconButton)ApplicationBar.Buttons[1];
                AppBarPlay = (ApplicationBarIconButton)ApplicationBar.Buttons[2];
                AppBarSkip = (ApplicationBarIconButton)ApplicationBar.Buttons[3];
                AppBarMenuHome = (ApplicationBarMenuItem)ApplicationBar.MenuItems[0];
                AppBarMenuFavorite = (ApplicationBarMenuItem)ApplicationBar.MenuItems[1];
                AppBarHome = null;
            }
            else
            {
                // In StandardAppBar, the home button comes first and play second.
                ApplicationBar = (ApplicationBar)Resources["StandardAppBar"];
                AppBarHome = (ApplicationBarIconButton)ApplicationBar.Buttons[0];
                AppBarPlay = (ApplicationBarIconButton)ApplicationBar.Buttons[1];
                AppBarHeart = null;
                AppBarBan = null;
                AppBarSkip = null;
                AppBarMenuHome = null;
                AppBarMenuFavorite = null;
            }

            BaseRadioApplication.SetApplicationBarBackground((ApplicationBar)ApplicationBar);

            // This reduces to IsActive or not PlayingPersonalStation. The button reads "play" only
            // when the controller is inactive and StationName still shows the personal radio
            // header.
            if ((mPC.IsActive) || ((!mPC.IsActive) && (!PlayingPersonalStation())))
            {
                AppBarPlay.IconUri = new Uri("Images/appbar.stop.png", UriKind.Relative);
                AppBarPlay.Text = "stop";
            }
            else
            {
                AppBarPlay.IconUri = new Uri("Images/appbar.play.png", UriKind.Relative);
                AppBarPlay.Text = "play";
            }

            // The button is enabled for "stop" only while the controller is playing, and for
            // "play" only while on a personal station. For example, an inactive controller that is
            // not playing, with the personal header shown, gives "play" enabled.
            AppBarPlay.IsEnabled = (((mPC.IsPlaying) && AppBarPlay.Text.ToLower() == "stop") ||
                                    ((PlayingPersonalStation()) && AppBarPlay.Text.ToLower() == "play"));

            if (PivotRoot.SelectedItem == PlayerPivotItem)
            {
                // The player-only controls are touched only in this branch, because their fields
                // are null on the other pivots.
                AppBarHeart.IsEnabled = mPC.IsActive;
                AppBarBan.IsEnabled = mPC.IsActive;
                AppBarSkip.IsEnabled = mPC.IsActive;
                PlayerControl.UpdateProgressDisplay();

                // The favorites menu text is chosen by looking up the current station by name and
                // URL in the favorites.
                if (BaseRadioApplication.Favorites_Controller.Contains(mPC.CurrentStation, mPC.CurrentStationURL))
                    AppBarMenuFavorite.Text = REMOVE_FAVORITES_STRING;
                else
                    AppBarMenuFavorite.Text = ADD_FAVORITES_STRING;

                // handles skip light up/down
                UpdateSkipButton();
            }
        }

        /// <summary>
        /// Refreshes the app bar and, at the end of a playlist whose format contains "clip",
        /// navigates back unless the user pressed stop.
        /// </summary>
        protected void OnPlayerStateChange()
        {
            UpdateAppBar();

            if (mPC.PlayerState == BasePlayerController.PlayerStates.ENDOFPLAYLIST)
            {
                if (mPC.CurrentStationFormatType != null && mPC.CurrentStationFormatType.Contains("clip") && !mStopPressed)
                {
                    BaseRadioApplication.NavigateBack();
                }
            }

        }

        private void pc_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            String propertyName;

            // Notifications are ignored while the page is detached (mPC is null) or when the
            // station in effect is not personal.
            if (e != null && e.PropertyName != null && mPC != null)
            {
                string currentFormatType = (mPC.NextStationFormatType == null) ? mPC.CurrentStationFormatType : mPC.NextStationFormatType;
                if (currentFormatType == "http/personal")
                {

                    propertyName = e.PropertyName;
                    switch (propertyName)
                    {
                        case "CurrentArtist":
                            UpdateSearchButtons();
                            break;

                        case "CurrentTitle":
                            // A new track brings the player pivot forward and closes any open
                            // search results.
                            PivotRoot.SelectedItem = PlayerPivotItem;
                            UpdateSearchButtons();
                            ShowSearchResultsPanel(false);
                            UpdateAppBar();
                            break;

                        case "PlayerState":
                            UpdateSearchButtons();
                            UpdateAppBar();
                            break;

                        case "SkipsRemaining":
                            UpdateAppBar();
                            break;
                    }
                }
            }
        }

        #region AppBarHandlers

        private void UpdateSkipButton()
        {
            // The skip count is clamped to 0 through 9 to pick an icon. For example, 12 gives
            // appbar.skip9.png and -1 gives appbar.skip0.png with the button disabled. This needs
            // the player bar, since AppBarSkip is null otherwise.
            int skipBlocks = mPC.SkipsRemaining;
            if (skipBlocks > 9)
            { skipBlocks = 9; }
            else if (skipBlocks < 0)
            { skipBlocks = 0; }

            String uriString = String.Format("/Images/appbar.skip{0}.png", skipBlocks);
            AppBarSkip.IconUri = new Uri(uriString, UriKind.Relative);
            AppBarSkip.IsEnabled = (mPC.IsActive && skipBlocks > 0);
        }

       
        private void AppBarHeart_Click(object sender, EventArgs e)
        {
            // After a love, the heart stays disabled until UpdateAppBar re-enables it, for example
            // on the next PlayerState or CurrentTitle change.
            MyPreference.LoveIt(mPC.CurrentDisc, mPC.CurrentCut, GetPID());
            
            AppBarHeart.IsEnabled = false;
        }

        private void AppBarBan_Click(object sender, EventArgs e)
        {
            // All three track buttons are disabled before the ban is recorded and the track is
            // skipped, so they cannot be pressed again until UpdateAppBar runs.
            AppBarHeart.IsEnabled = false;
            AppBarBan.IsEnabled = false;
            AppBarSkip.IsEnabled = false;

            MyPreference.HateIt(mPC.CurrentDisc, mPC.CurrentCut, GetPID());
            
            // Passes false to SkipCurrentTrack, where the skip button passes true.
            mPC.SkipCurrentTrack(false);
        }        

        // reads the playlist id from the query string of the current station url
        private string GetPID()
        {
            string pid = string.Empty;
            string url = mPC.CurrentStationURL;
            // Example: for "...?a=1&playlist=42" the query splits into "a=1" and "playlist=42",
            // and 42 is returned. The key comparison ignores case, the last match wins, and a URL
            // without '?' gives an empty string.
            int queryStart = url.IndexOf('?');
            if (queryStart >= 0)
            {
                string query = (queryStart < url.Length - 1) ? url.Substring(queryStart + 1) : string.Empty;
                string[] parameters = query.Split(new char[] { '&' });
                string[] pair = null;
                char[] separator = new char[] { '=' };
                foreach (string parameter in parameters)
                {
                    pair = parameter.Split(separator);
                    if (pair[0].ToLower() == "playlist")
                    {
                        pid = pair[1];
                    }
                }
            }
            return pid;
        }

        private void AppBarPlay_Click(object sender, EventArgs e)
        {
            // The button is disabled at once to block repeated taps; UpdateAppBar then recomputes
            // its state from the controller.
            AppBarPlay.IsEnabled = false;

            // The button's current text, not the controller state, decides whether this tap stops
            // or restarts playback.
            if (AppBarPlay.Text.ToLower() == "stop")
            {
                mStopPressed = true;
                mPC.Stop();
                BaseRadioApplication.HideBusy();
                PlayerControl.HideBusy();
            }
            else
            {
                mStopPressed = false;
                // Restarting replays the current station with all of its stored parameters.
                mPC.startPlaylist(
                    mPC.CurrentAction,
                    mPC.CurrentStationURL,
                    mPC.CurrentStation,
                    mPC.CurrentStationFormatType,
                    mPC.CurrentStationMetaDataURL,
                    mPC.CurrentStationContentType,
                    mPC.CurrentRadioStreams,
                    false
                );
            }
            UpdateAppBar();

            BaseRadioApplication.HideAlert();
            BaseRadioApplication.ResetDormancyTimer();
        }        

        private void AppBarSkip_Click(object sender, EventArgs e)
        {
            AppBarHeart.IsEnabled = false;
            AppBarBan.IsEnabled = false;
            AppBarSkip.IsEnabled = false;

            // Skipping brings the player pivot forward so the new track is visible.
            PivotRoot.SelectedItem = PlayerPivotItem;
            mPC.SkipCurrentTrack(true);
        }

        private void AppBarHome_Click(object sender, EventArgs e)
        {
            BaseRadioApplication.HideBusy();
            BaseRadioApplication.HideAlert();
            BaseRadioApplication.ResetDormancyTimer();
            BaseRadioApplication.BackToHome();
        }

        private void AppBarFavorite_Click(object sender, EventArgs e)
        {
            // The menu text is the only record of whether the station was found in the favorites
            // when the bar was last built.
            if (AppBarMenuFavorite.Text == ADD_FAVORITES_STRING)
            {
                BaseRadioApplication.AddToFavorites(
                    mPC.CurrentAction,
                    mPC.CurrentStation,
                    mPC.CurrentStationURL,
                    mPC.CurrentStationFormatType,
                    mPC.CurrentStationMetaDataURL,
                    mPC.CurrentStationContentType,
                    mPC.CurrentRadioStreams);

                AppBarMenuFavorite.Text = REMOVE_FAVORITES_STRING;
            }
            else
            {
                BaseRadioApplication.RemoveFromFavorites(mPC.CurrentStation, mPC.CurrentStationURL);
                AppBarMenuFavorite.Text = ADD_FAVORITES_STRING;
            }
        }
        #endregion

        private void SimilarArtistResultEvent(Platform.WEBAPI_RESULT result)
        {
            BaseRadioApplication.HideBusy();

            // Busy is hidden for any result, and a message appears only on failure. Successful
            // results arrive separately through similarController_PropertyChanged.
            if (result != Platform.WEBAPI_RESULT.SUCCESS)
            {
                MessageBox.Show("Unable to search for similar artists. Please try again.\n\ncode = " + result.ToString());
            }
        }

        private void SimilarSongResultEvent(Platform.WEBAPI_RESULT result)
        {
            BaseRadioApplication.HideBusy();

            // Same handling as the artist result: busy is hidden either way, and the message is
            // shown only on failure.
            if (result != Platform.WEBAPI_RESULT.SUCCESS)
            {
                MessageBox.Show("Unable to search for similar songs. Please try again.\n\ncode = " + result.ToString());
            }
        }

        private void similarController_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // Any property change resets the busy state, the new-search button and the list. Only
            // "ArtistMatchResults" fills the list, and it does so for both artist and song
            // searches, with the header naming the current artist.
            BaseRadioApplication.HideBusy();
            NewSearchButton.Opacity = 1;
            ArtistNamePrompt.Visibility = System.Windows.Visibility.Visible;
            ResultsListBox.DataContext = null;

            if (e.PropertyName == "ArtistMatchResults")
            {
                ResultsListBox.DataContext = similarController.ArtistMatchResults;
                ResultsListBox.UpdateLayout();

                if (ResultsListBox.Items.Count > 0)
                {
                    SetResultsHeader("Artists similar to ", mPC.CurrentArtist, "Select to play and create a personal radio station.");
                    ResultsListBox.ScrollIntoView(ResultsListBox.Items[0]);
                    SlideUpListBox(ResultsListBox);
                }
                else
                {
                    SetResultsHeader("No results found for ", mPC.CurrentArtist, "Try a different search.");
                }
            }
        }

        private void SlideUpListBox(ListBox listbox)
        {
            // The storyboard is stopped before it is retargeted, so the same animation can be
            // pointed at either the results list or the station list.
            SlideUpResults.Stop();
            Storyboard.SetTargetName(SlideUpResults, listbox.Name);
            SlideUpResults.Begin();
        }

        private void ResultsListBox_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // Setting SelectedIndex to -1 at the end of this handler raises it again; this guard
            // makes that second call do nothing.
            if (ResultsListBox.SelectedIndex == -1)
                return;

            if (BaseRadioApplication.getInstance().CanPlayPersonalRadio())
            {
                BaseRadioApplication.DisplayBusy();

                // Result items are XElements. The element text is used both as the artist and,
                // with " Radio" appended, as the station name.
                XElement artist = (XElement)e.AddedItems[0];
                MyCreate = new PersonalRadio.CreateController(Platform.Platform.MiroViaID);
                MyCreate.PropertyChanged += MyCreate_PropertyChanged;
                // This starts the chain: the create callback reports PlaylistID, which leads to a
                // URL request, whose StationUri callback then starts playback.
                MyCreate.AddWebResultEventHandle(CreateResultEvent);
                MyCreate.CreateByArtist(artist.Value, artist.Value + " Radio");
            }
            ResultsListBox.SelectedIndex = -1;
        }

        private void CreateResultEvent(Platform.WEBAPI_RESULT result)
        {
            if (result != Platform.WEBAPI_RESULT.SUCCESS)
            {
                BaseRadioApplication.HideBusy();
                // The failure message box is posted through the application dispatcher.
                Deployment.Current.Dispatcher.BeginInvoke(() => 
                {
                    MessageBox.Show("Unable to start new station. Please try again.\n\ncode = " + result.ToString());
                });
            }
        }

        private void MyCreate_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            string artist, playlistId;
            switch (e.PropertyName)
            {
                case "Artist":
                    artist = MyCreate.Artist;
                    break;
                case "PlaylistID":
                    // The new playlist id is used to request the station's stream URL, and the
                    // result comes back through MyPRUrl_PropertyChanged.
                    playlistId = MyCreate.PlaylistID;
                    MyPRUrl = new PersonalRadio.PRUrlController(Platform.Platform.MiroViaID);
                    MyPRUrl.PropertyChanged += MyPRUrl_PropertyChanged;
                    MyPRUrl.GetStationUrl(playlistId);
                    break;
                default:
                    break;
            }
        }

        private void MyPRUrl_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName == "StationUri")
            {
                // Plays the new station as personal radio, named after the artist read from
                // MyCreate. The metadata URL, content type and streams are passed as null.
                mPC.startPlaylist(BaseRadioApplication.MiroviaAction.PLAYPERSONAL,
                    MyPRUrl.StationUri,
                    MyCreate.Artist + " Radio",
                    "http/personal",
                    null,
                    null,
                    null,
                    false
                );

                // The list is reloaded so that the newly created station appears. A null header
                // means the player pivot is hidden, so it is restored and selected.
                DownloadStations();

                if ((PlayerPivotItem.Header == null))
                {
                    ShowPlayer();
                }
            }
        }

        private void ShowSearchResultsPanel(bool showResults)
        {
            // The search form and the results panel occupy the same space, and exactly one of them
            // is visible.
            if (showResults)
            {
                SearchLayoutRoot.Visibility = System.Windows.Visibility.Collapsed;
                ResultsLayoutRoot.Visibility = System.Windows.Visibility.Visible;
            }
            else
            {
                SearchLayoutRoot.Visibility = System.Windows.Visibility.Visible;
                ResultsLayoutRoot.Visibility = System.Windows.Visibility.Collapsed;
            }
        }

        private void OnBackKeyPress(object sender, System.ComponentModel.CancelEventArgs e)
        {
            // Back first closes open lyrics, then dismisses any busy or alert popup. Only when
            // neither is open does the page allow normal back navigation.
            if (PlayerControl.CloseLyrics())
            {
                e.Cancel = true;
                return;
            }

            if (BaseRadioApplication.IsBusyOpen()
                || BaseRadioApplication.IsPopupOpen())
            {
                BaseRadioApplication.HideAlert();
                BaseRadioApplication.HideBusy();
                e.Cancel = true;
            }
            else
            {
                e.Cancel = false;
            }
        }

        // remove keeps track of how many stations were deleted. If total reaches 0, menu is refreshed and busy dialog box hidden
        int removeStationCount = 0;
        /// <summary>
        /// Counts failures among the outstanding removals. It is reported and reset once
        /// removeStationCount returns to zero.
        /// </summary>
        int removeStationFailCount = 0;
        private void ContextMenuDelete_Click(object sender, RoutedEventArgs e)
        {
            BaseRadioApplication.DisplayBusy();
            // Both counters are reset before the single removal starts, so they track only this
            // delete.
            removeStationCount = 0;
            removeStationFailCount = 0;
            RadioMenuItem station = (RadioMenuItem)(sender as MenuItem).DataContext;

            if (station != null)                
            {
                BaseRadioApplication.RemoveFromFavorites(station);
                BaseRadioApplication.RemoveFromRecentlyPlayed(station);
                RemovePersonal(station.id);
                // The local list entry is removed at once, while the remote removal completes
                // later in RemoveResultEvent.
                mRadioMenuController.Remove(station, true);
            }
        }

        private void ContextMenuDeleteAll_Click(object sender, RoutedEventArgs e)
        {
            removeAllStationsRetryCount = REMOVE_ALL_STATIONS_RETRY_MAX;
            RemoveAllStations();
        }

        bool removingAllStations = false;
        int removeAllStationsRetryCount = 0;
        private void RemoveAllStations()
        {
            BaseRadioApplication.DisplayBusy();
            // This flag tells UpdateMenu that the next reload is a check that every station was
            // actually removed.
            removingAllStations = true;
            removeStationCount = 0;
            removeStationFailCount = 0;
            // One remote removal is issued for each listed station. The local list is then
            // cleared, and the reload that follows the last response shows whether any station
            // remains.
            foreach (RadioMenuItem station in mRadioMenuController.MenuItemList)
            {
                BaseRadioApplication.RemoveFromFavorites(station);
                BaseRadioApplication.RemoveFromRecentlyPlayed(station);
                RemovePersonal(station.id);
            }
            mRadioMenuController.RemoveAll();                    

        }

        private void RemovePersonal(string PID)
        {
            // The counter is incremented before the request is sent so that it always covers every
            // response still pending.
            ++removeStationCount;

            //RemovePersonal
            PersonalRadio.RemoveController MyRemove = new PersonalRadio.RemoveController(Platform.Platform.MiroViaID);
            MyRemove.AddWebResultEventHandle(RemoveResultEvent);
            MyRemove.RemoveByID(PID);
        }

        private void RemoveResultEvent(Platform.WEBAPI_RESULT result)
        {
            // Example: three removals where one fails take the count from 3 to 2, 1 and 0 with one
            // failure recorded. At zero the list is reloaded and the message shows the last
            // result's code.
            --removeStationCount;

            if (result != Platform.WEBAPI_RESULT.SUCCESS)
            {
                ++removeStationFailCount;
            }

            if (removeStationCount == 0) 
            {
                // The list is reloaded even when no removal failed, and UpdateMenu then hides
                // busy.
                DownloadStations();
                if (removeStationFailCount > 0)
                {
                    BaseRadioApplication.HideBusy();
                    MessageBox.Show("Unable to remove station. Please try again.\n\ncode = " + result.ToString());
                    removeStationFailCount = 0;
                }
            }
        }

        private void StationListBox_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // A station is started only when a row is really selected and personal radio is
            // allowed. The selection is then cleared so the same station can be picked again.
            if (StationListBox.SelectedIndex > -1 && BaseRadioApplication.getInstance().CanPlayPersonalRadio())
            {
                BaseRadioApplication.DisplayBusy();

                RadioMenuItem radioMenuItem = (RadioMenuItem)StationListBox.SelectedItem;
                mPC.startPlaylist(
                    radioMenuItem.action,
                    radioMenuItem.uri,
                    radioMenuItem.title,
                    radioMenuItem.formattype,
                    radioMenuItem.metadataurl,
                    radioMenuItem.contenttype,
                    radioMenuItem.radioStreams,
                    false
                );

                if ((PlayerPivotItem.Header == null))
                {
                    ShowPlayer();
                }
            }
            StationListBox.SelectedIndex = -1;
        }

        /// <summary>
        /// This counter is static, so it is shared by every instance of the page. Appending it
        /// makes each list request URL differ from the previous one: the first call adds
        /// "&amp;sequence=1", the next "&amp;sequence=2".
        /// </summary>
        static int sequence = 1;
        private void DownloadStations()
        {
            // The work is queued on the dispatcher. It clears the list and builds a fresh menu
            // controller whose Completed event leads to UpdateMenu. The empty-list texts stay
            // hidden until that reload decides them.
            Dispatcher.BeginInvoke(() => 
            {
                StationListBox.ItemsSource = null;
                StationListBox.UpdateLayout();
                mRadioMenuController = null;
                String url = Mirovia.Controller.Menu.RadioMenuController.generateWebURL(
                    Platform.PropertiesManager.GetProperty("mirovia_root_id_personal_radio") as string);
                url += "&sequence=" + sequence++;
                mRadioMenuController = new Mirovia.Controller.Menu.RadioMenuController(
                    Platform.PropertiesManager.GetProperty("personal_radio_title") as string, 
                    url,
                    false);

                mRadioMenuController.Completed += UpdateMenu;
                mRadioMenuController.Activate();

                NoStationsText.Visibility = System.Windows.Visibility.Collapsed;
                NoStationsSearchText.Visibility = System.Windows.Visibility.Collapsed;
            });
        }


        private void UpdateMenu(object sender, EventArgs args)
        {
            Dispatcher.BeginInvoke(() =>
            {
                Mirovia.Controller.Menu.MenuController control = sender as Mirovia.Controller.Menu.MenuController;
                // During a delete-all, a reload that still finds stations triggers another pass.
                // When the counter runs out, the user is told, and the remaining stations are
                // shown.
                if (removingAllStations && control.MenuItemList.Count > 0)
                {
                    if (--removeAllStationsRetryCount > 0)
                    {
                        RemoveAllStations();
                        return;
                    }
                    else
                    {
                        BaseRadioApplication.HideBusy();
                        MessageBox.Show("Unable to remove all stations. Check your internet connection and try again.");                    
                    }
                }
                // Clearing the flag here means that later ordinary reloads are not treated as
                // delete-all checks.
                removingAllStations = false;

                StationListBox.ItemsSource = control.MenuItemList;
                StationListBox.UpdateLayout();

                BaseRadioApplication.HideBusy();

                // An empty list sends the user to the search pivot so a station can be created.
                if (StationListBox.Items.Count == 0)
                {
                    PivotRoot.SelectedItem = SearchPivotItem;
                }
                else
                {
                    SlideUpListBox(StationListBox);
                }

                UpdateNoStationsMessage();

                // Example with a maximum of 50: 50/10 is 5, so 45 to 49 stations show the
                // near-limit text, and 50 or more show the limit warning. At the limit, the
                // results list is disabled so no new station can be created from it.
                int personalRadioMax = (int)(Platform.PropertiesManager.GetProperty("PRMaxStationsAllowed") as int?);
                if (StationListBox.Items.Count >= personalRadioMax)
                {
                    string template = Platform.PropertiesManager.GetProperty("StationCountWarningTemplate") as string;
                    StationListHeader.Text = string.Format(template, personalRadioMax);
                    StationCountWarningText.Text = StationListHeader.Text;
                    StationCountWarning.Visibility = System.Windows.Visibility.Visible;
                    StationCountWarningIcon.Visibility = System.Windows.Visibility.Visible;
                    StationCountWarningText.Visibility = System.Windows.Visibility.Visible;
                    StationListHeader.Visibility = System.Windows.Visibility.Visible;
                    ResultsListBox.IsEnabled = false;
                }
                else if (StationListBox.Items.Count >= ((int)(personalRadioMax - personalRadioMax/10)))
                {
                    string template = Platform.PropertiesManager.GetProperty("StationCountNearMaxTemplate") as string;
                    StationListHeader.Text = string.Format(template, StationListBox.Items.Count, personalRadioMax);
                    StationCountWarningText.Text = StationListHeader.Text;
                    StationCountWarning.Visibility = System.Windows.Visibility.Visible;
                    StationCountWarningIcon.Visibility = System.Windows.Visibility.Collapsed;
                    StationCountWarningText.Visibility = System.Windows.Visibility.Visible;
                    StationListHeader.Visibility = System.Windows.Visibility.Visible;
                    ResultsListBox.IsEnabled = true;
                }
                else
                {
                    StationCountWarning.Visibility = System.Windows.Visibility.Collapsed;
                    StationListHeader.Visibility = System.Windows.Visibility.Collapsed;
                    ResultsListBox.IsEnabled = true;
                }

                // Every listed station is given the personal-play action.
                BaseRadioApplication.getInstance().MenuListInheritAction(StationListBox.Items, BaseRadioApplication.MiroviaAction.PLAYPERSONAL);
            });
        }

        private void SearchText_GotFocus(object sender, RoutedEventArgs e)
        {
            searchTextBoxFocused = true;
            // The prompt overlays the empty text box and is hidden while the box has focus. On
            // losing focus it returns only if the box holds nothing but whitespace.
            ArtistNamePrompt.Visibility = System.Windows.Visibility.Collapsed;
        }

        private void SearchText_LostFocus(object sender, RoutedEventArgs e)
        {
            searchTextBoxFocused = false;
            ArtistNamePrompt.Visibility = (SearchText.Text.Trim().Length > 0) ? System.Windows.Visibility.Collapsed : System.Windows.Visibility.Visible;
        }

        private void SearchText_KeyDown(object sender, KeyEventArgs e)
        {
            // Enter is detected either by key or by platform key code 10.
            if (e.Key == Key.Enter || e.PlatformKeyCode == 10 /*VK_ENTER*/)
            {
                SearchArtistName();
            }
        }

        void SearchArtistName()
        {
            // Whitespace-only input is ignored. Otherwise the old results are cleared, busy is
            // shown and the new-search button is hidden until match_PropertyChanged restores it.
            if (SearchText.Text.Trim().Length > 0)
            {
                SetResultsHeader("Searching for artist name matching ", SearchText.Text);
                // clear out search results
                ResultsListBox.DataContext = null;
                ResultsListBox.UpdateLayout();

                BaseRadioApplication.DisplayBusy(true);

                // hide until search results come back
                NewSearchButton.Opacity = 0;

                // do the search
                MyMatch = new PersonalRadio.MatchController(Platform.Platform.MiroViaID);
                MyMatch.PropertyChanged += match_PropertyChanged;
                MyMatch.SearchByArtist(SearchText.Text);

                // show results panel
                ShowSearchResultsPanel(true);
            }
        }

        void match_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName == "MatchResults")
            {
                // The results are applied through the root frame's dispatcher.
                BaseRadioApplication.getInstance().RootFrame.Dispatcher.BeginInvoke(
                () =>
                {
                    NewSearchButton.Opacity = 1;

                    BaseRadioApplication.HideBusy();
                    ResultsListBox.DataContext = null;
                    ResultsListBox.DataContext = MyMatch.MatchResults;
                    ResultsListBox.UpdateLayout();

                    int resultCount = ResultsListBox.Items.Count;
                    if (resultCount > 0)
                    {
                        // Example: 1 result gives "1 artist name match for ", and 3 give "3 artist
                        // name matches for ".
                        string header = string.Format("{0} artist name match{1} for ", resultCount, (resultCount > 1) ? "es" : "");

                        SetResultsHeader(header, SearchText.Text, "Select to play and create a personal radio station.");

                        ArtistNamePrompt.Visibility = System.Windows.Visibility.Visible;
                        ResultsListBox.ScrollIntoView(ResultsListBox.Items[0]);
                        SlideUpListBox(ResultsListBox);
                    }
                    else
                    {
                        SetResultsHeader("No artist match found for ", SearchText.Text, "Try a different search.");
                    }

                    // The search box is cleared after each completed search.
                    SearchText.Text = "";
                });
            }
        }

        void PivotRoot_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            BaseRadioApplication.HideBusy();

            if (searchTextBoxFocused)
            { Focus(); }

            // The hidden player pivot has a null header. Landing on it is redirected, and prevItem
            // is not updated, so it still names the pivot the user came from.
            if (PivotRoot.SelectedItem == PlayerPivotItem && PlayerPivotItem.Header == null)
            {
                // handling of diving into the hidden player from the search pivot
                NavigateHiddenPlayer();
                return;
            }

            prevItem = PivotRoot.SelectedItem as PivotItem;

            if (PivotRoot.SelectedItem == SearchPivotItem)
            {
                // The similar-artists button is shown only when an artist name is known and the
                // station list is not empty.
                string formattedArtistName = (string.IsNullOrEmpty(mPC.CurrentArtist)) ? String.Empty : mPC.CurrentArtist.Trim();

                if (string.IsNullOrEmpty(formattedArtistName) || (NoStationsText.Visibility == System.Windows.Visibility.Visible))
                {
                    SearchSimilarArtistsButton.Visibility = System.Windows.Visibility.Collapsed;
                }
                else
                {
                    SearchSimilarArtistsButton.Visibility = System.Windows.Visibility.Visible;
                }
            }

            UpdateAppBar();
        }

        PivotItem prevItem = null;
        PivotItem nextItem = null;
        private void NavigateHiddenPlayer()
        {
            // Example: swiping onto the hidden player from Search goes to Stations, and from any
            // other pivot it goes to Search. The change is made by the timer 100 ms later rather
            // than inside this selection handler.
            if (prevItem == SearchPivotItem)
                nextItem = StationsPivotItem;
            else
                nextItem = SearchPivotItem;

            HidePlayerTimer.Start();
        }

        private void HidePlayerTimer_Tick(object sender, EventArgs e)
        {
            HidePlayerTimer.Stop();
            PivotRoot.SelectedItem = nextItem;
        }

        private void NewSearchButton_Click(object sender, RoutedEventArgs e)
        {
            ShowSearchResultsPanel(false);
        }

        private void AppBarSearch_Click(object sender, EventArgs e)
        {

        }

        private void SearchSimilarArtists()
        {
            // Opens the search pivot, clears old results, shows busy and header text, then runs a
            // fresh similar-artists query for the current artist.
            PivotRoot.SelectedItem = SearchPivotItem;

            // clear out search results
            ResultsListBox.DataContext = null;
            ResultsListBox.UpdateLayout();

            BaseRadioApplication.DisplayBusy(true);            
            SetResultsHeader("Searching for artists similar to ", mPC.CurrentArtist);

            // A new controller is created for each search. Its results come through
            // similarController_PropertyChanged, and failures through SimilarArtistResultEvent.
            similarController = new PersonalRadio.SimilarController(Platform.Platform.MiroViaID);
            similarController.PropertyChanged += similarController_PropertyChanged;
            similarController.AddWebResultEventHandle(SimilarArtistResultEvent);
            similarController.SearchByArtist(mPC.CurrentArtist);
            
            ShowSearchResultsPanel(true);
            NewSearchButton.Opacity = 0;            
        }

        private void SearchSimilarSongs()
        {
            // Works like SearchSimilarArtists, but queries by the current title and reports
            // failures through SimilarSongResultEvent.
            PivotRoot.SelectedItem = SearchPivotItem;

            // clear out search results
            ResultsListBox.DataContext = null;
            ResultsListBox.UpdateLayout();

            BaseRadioApplication.DisplayBusy(true);         
            SetResultsHeader("Searching for songs similar to ", mPC.CurrentTitle);

            similarController = new PersonalRadio.SimilarController(Platform.Platform.MiroViaID);
            similarController.PropertyChanged += similarController_PropertyChanged;
            similarController.AddWebResultEventHandle(SimilarSongResultEvent);
            similarController.SearchBySong(mPC.CurrentTitle);

            ShowSearchResultsPanel(true);
            NewSearchButton.Opacity = 0;
        }

        private void SearchSimilarArtistsButton_Click(object sender, RoutedEventArgs e)
        {
            SearchSimilarArtists();
        }

        private void SearchSimilarSongsButton_Click(object sender, RoutedEventArgs e)
        {
            SearchSimilarSongs();
        }

        private void PlayerSimilarArtistsButton_Click(object sender, RoutedEventArgs e)
        {
            SearchSimilarArtists();
        }

        private void PlayerSimilarSongsButton_Click(object sender, RoutedEventArgs e)
        {
            SearchSimilarSongs();
        }

        private void SearchArtistNameButton_Click(object sender, RoutedEventArgs e)
        {
            // The new-search button is hidden here before SearchArtistName, which hides it again
            // itself.
            if (SearchText.Text.Trim().Length > 0)
            {
                NewSearchButton.Opacity = 0;
                SearchArtistName();
            }
        }

        private void UpdateNoStationsMessage()
        {
            // An empty list shows both no-stations texts and hides both similar-search buttons.
            if (StationListBox.Items.Count > 0)
            {
                NoStationsText.Visibility = System.Windows.Visibility.Collapsed;
                NoStationsSearchText.Visibility = System.Windows.Visibility.Collapsed;
            }
            else
            {
                NoStationsText.Visibility = System.Windows.Visibility.Visible;
                NoStationsSearchText.Visibility = System.Windows.Visibility.Visible;
                SearchSimilarArtistsButton.Visibility = System.Windows.Visibility.Collapsed;
                SearchSimilarSongsButton.Visibility = System.Windows.Visibility.Collapsed;
            }
        }

        private DispatcherTimer HidePlayerTimer;

        private void HidePlayer()
        {
            // The header is kept in Tag so ShowPlayer can restore it. The guard keeps a second
            // call from overwriting the stored header with null, and a null header marks the
            // player as hidden elsewhere in the page.
            if (PlayerPivotItem.Header != null)
                PlayerPivotItem.Tag = PlayerPivotItem.Header;
            PlayerPivotItem.Header = null;
        }

        private void ShowPlayer()
        {
            // Restores the header from Tag and selects the player.
            PlayerPivotItem.Header = PlayerPivotItem.Tag;
            PivotRoot.SelectedItem = PlayerPivotItem;
        }

        private void DeleteButton_Click(object sender, RoutedEventArgs e)
        {
            // Unlike the context-menu delete, this neither resets the counters nor shows busy nor
            // removes the local entry. The list is reloaded once RemoveResultEvent brings the
            // count to zero.
            RadioMenuItem station = (sender as System.Windows.Controls.Button).DataContext as RadioMenuItem;

            BaseRadioApplication.RemoveFromFavorites(station);
            BaseRadioApplication.RemoveFromRecentlyPlayed(station);
            RemovePersonal(station.id);
        }

        /// <summary>
        /// The results header is built from three text parts; a non-empty second line is placed on
        /// a new line.
        /// </summary>
        private void SetResultsHeader(string text, string artistBold = "", string secondLine = "")
        {
            ResultsHeader.Text = text;
            ResultsHeaderArtist.Text = artistBold;
            if (!String.IsNullOrEmpty(secondLine))
            {
                ResultsHeaderNextLine.Text = "\n" + secondLine;
            }
            else
            {
                ResultsHeaderNextLine.Text = "";
            }
        }

        public SolidColorBrush HeaderBrush
        { 
            get
            {
                // The header brush is picked from the application resources according to the
                // theme. The setter discards any value.
                return Application.Current.Resources[(BaseRadioApplication.DarkThemeUI)
                    ? "HeaderBrushDarkTheme"
                    : "HeaderBrushLightTheme"] as SolidColorBrush;
            }
            set {} 
        }

        private bool PlayingPersonalStation()
        {
            // Compares StationName with the personal radio header resource, which OnNavigatedTo
            // assigns. The result therefore depends on that label, not on what the player is
            // playing.
            return StationName.Text == Application.Current.Resources["PersonalRadioHeader"] as string;
        }    
    }
}
