/*
 * Runs the radio player screen for the shared player controller held in BaseRadioApplication.PC.
 * On each navigation to the page it attaches to that controller: it binds it as DataContext,
 * subscribes to its property changes and hands it to PlayerControl. On navigation away it detaches
 * again. Controller changes drive the station-name animation and the app bar refresh, which
 * switches between Play and Stop and between Add Favorite and UnFavorite. Back presses close
 * lyrics or overlays first, then start a fade-out whose completion leaves the page.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Animation;
using System.Windows.Navigation;
using BaseRadioControllers.Controller;
using Log = Logger.Log;
using Media.Playlist;
using Microsoft.Devices;
using Microsoft.Phone.Controls;
using Microsoft.Phone.Shell;

namespace Mirovia.Radio.Pages
{
    public partial class PlayerPage : PhoneApplicationPage
    {

        #region Fields (2) 

        /// <summary>
        /// Controller the page is attached to; set in registerPlayerController and reset to null in
        /// unregisterPlayerController, which is why UpdateAppBar and OnPlayerStateChange check it
        /// for null.
        /// </summary>
        private BasePlayerController mPC;
        /// <summary>
        /// True after the user pressed Stop; it keeps OnPlayerStateChange from navigating back when
        /// a clip playlist ends, and is cleared on Play and on every navigation to the page.
        /// </summary>
        private bool mStopPressed;

        #endregion Fields 

        #region Constructor (1) 
        public PlayerPage()
        {
            InitializeComponent();
            
            // The player control's similar-artist and similar-song buttons are routed here because
            // their handlers use this page's NavigationService and State.
            PlayerControl.SimilarArtistsHandler = new RoutedEventHandler(PlayerSimilarArtistsButton_Click);
            PlayerControl.SimilarSongsHandler = new RoutedEventHandler(PlayerSimilarSongsButton_Click);
            // Buttons are taken by index from the XAML application bar in the order home,
            // favorite, play, so reordering the bar in XAML swaps them or breaks these casts.
            AppBarHome = (ApplicationBarIconButton)ApplicationBar.Buttons[0];
            AppBarFavorite = (ApplicationBarIconButton)ApplicationBar.Buttons[1];
            AppBarPlay = (ApplicationBarIconButton)ApplicationBar.Buttons[2];
            BaseRadioApplication.SetApplicationBarBackground((ApplicationBar)this.ApplicationBar);
        }
        #endregion Constructor 

        #region Methods (17) 
        /// <summary>
        /// Forwards every argument unchanged to the application instance's OpenPlayerPage and
        /// returns its result; all parameters are optional, defaulting to PLAYGENRE and nulls.
        /// </summary>
        public static bool OpenPlayerPage(BaseRadioApplication.MiroviaAction action = BaseRadioApplication.MiroviaAction.PLAYGENRE,
                                          string urlParam = null,
                                          string stationParam = null,
                                          string formattypeParam = null,
                                          string metadataurlParam = null,
                                          string contenttypeParam = null,
                                          List<BaseRadioApplication.RadioStream> radioStreams = null)
        {
            return BaseRadioApplication.getInstance().OpenPlayerPage(action,
                                                                     urlParam,
                                                                     stationParam,
                                                                     formattypeParam,
                                                                     metadataurlParam,
                                                                     contenttypeParam,
                                                                     radioStreams);
        }

        // Action to take when Similar Artist Search is pressed 
        private void PlayerSimilarArtistsButton_Click(object sender, RoutedEventArgs e)
        {
            // The SearchSimilar entry in State tells OnNavigatedTo, on return, to refresh the
            // metadata rather than reset it, even if a newurl query is present.
            NavigationService.Navigate(new Uri("/BaseRadioControllers;component/Pages/MiroviaPersonalRadioPlayer.xaml?SimilarArtist=true", UriKind.Relative));
            State["SearchSimilar"] = true;
        }

        // Action to take when Similar Song Search is pressed 
        private void PlayerSimilarSongsButton_Click(object sender, RoutedEventArgs e)
        {
            NavigationService.Navigate(new Uri("/BaseRadioControllers;component/Pages/MiroviaPersonalRadioPlayer.xaml?SimilarSong=true", UriKind.Relative));
            State["SearchSimilar"] = true;
        }

        /// <summary>
        /// Called from OnNavigatedTo after the early-return checks and undone by
        /// unregisterPlayerController, so the page only listens to the controller while shown.
        /// </summary>
        private void registerPlayerController()
        {
            mPC = BaseRadioApplication.PC;
            this.DataContext = mPC;
            mPC.PropertyChanged += pc_PropertyChanged;

            PlayerControl.PC = mPC;
            PlayerControl.registerPlayerController();
        }

        private void unregisterPlayerController()
        {
            PlayerControl.unregisterPlayerController();
            this.DataContext = null;
            BaseRadioApplication.PC.PropertyChanged -= pc_PropertyChanged;
            mPC = null;
        }

        /// <summary>
        /// Detaching first stops pc_PropertyChanged from updating this page's app bar and
        /// animations while another page is visible.
        /// </summary>
        protected override void OnNavigatedFrom(NavigationEventArgs e)
        {
            unregisterPlayerController();
            base.OnNavigatedFrom(e);
        }

        protected override void OnNavigatedTo(NavigationEventArgs e)
        {
            // When the application redirects home, nothing else runs and no controller is
            // registered.
            if (BaseRadioApplication.NavigateHome())
                return;

            // Personal stations are not shown on this page: if a next station is queued its format
            // decides, otherwise the current one's. For example, a null NextStationFormatType and
            // a CurrentStationFormatType of "http/personal" navigate back, while any other
            // non-null next format stays.
            if (BaseRadioApplication.PC.IsActive)
            {
                if (BaseRadioApplication.PC.NextStationFormatType != null
                    ? BaseRadioApplication.PC.NextStationFormatType == "http/personal"
                    : BaseRadioApplication.PC.CurrentStationFormatType == "http/personal")
                {
                    BaseRadioApplication.NavigateBack();
                    return;
                }
            }

            BaseRadioApplication.HideBusy();
            registerPlayerController();
            // A newurl query means a new station was requested, so the previous state is saved,
            // the state is forced to BUFFERING and the metadata cleared; returning from a similar
            // search only refreshes the existing metadata.
            if (
                (NavigationContext.QueryString.ContainsKey("newurl")) &&
                !(State.ContainsKey("SearchSimilar"))
                )
            {
                mPC.PreviousPlayerState = mPC.PlayerState;
                mPC.PlayerState = BasePlayerController.PlayerStates.BUFFERING;
                PlayerControl.ResetMetaDisplay();
            }
            else
            {
                PlayerControl.RefreshMetaDisplay();
            }

            // Runs after the state may have been forced to BUFFERING so the control and app bar
            // match it; the stop and similar-search flags are then cleared for the next visit.
            PlayerControl.handlePlayerState();
            UpdateAppBar();
            mStopPressed = false;
            State.Remove("SearchSimilar");
        }

        /// <summary>
        /// Derives the play and favorite buttons from the controller; it does nothing when no
        /// controller is registered.
        /// </summary>
        private void UpdateAppBar()
        {
            if (mPC != null)
            {
                if (mPC.IsActive)
                {
                    AppBarPlay.IconUri = new Uri("Images/appbar.stop.png", UriKind.Relative);
                    AppBarPlay.Text = "Stop";
                    // While active, Stop is disabled during buffering.
                    AppBarPlay.IsEnabled = (mPC.PlayerState != BasePlayerController.PlayerStates.BUFFERING);
                }
                else
                {
                    AppBarPlay.IconUri = new Uri("Images/appbar.play.png", UriKind.Relative);
                    AppBarPlay.Text = "Play";
                    // Play is enabled only when the current playlist is alive and its state is
                    // neither FAILED nor GET_SONG_LINKS.
                    AppBarPlay.IsEnabled = (mPC.bCurrentPlaylistIsAlive()
                                            && mPC.PlaylistState != Playlist.PlaylistState.FAILED
                                            && mPC.PlaylistState != Playlist.PlaylistState.GET_SONG_LINKS);
                }


                PlayerControl.UpdateProgressDisplay();
                // Favoriting is only offered while the stream is playing.
                AppBarFavorite.IsEnabled = mPC.IsPlaying;

                // The favorite state is looked up by station name and URL together;
                // AppBarFavorite_Click reads the button Text back, so these strings must match the
                // ones it compares.
                if (BaseRadioApplication.Favorites_Controller.Contains(mPC.CurrentStation, mPC.CurrentStationURL))
                {
                    AppBarFavorite.IconUri = new Uri("Images/appbar.unfavorite.png", UriKind.Relative);
                    AppBarFavorite.Text = "UnFavorite";
                }
                else
                {
                    AppBarFavorite.IconUri = new Uri("Images/appbar.addfavorite.png", UriKind.Relative);
                    AppBarFavorite.Text = "Add Favorite";
                }
            }
        }

        /// <summary>
        /// Only two property names are handled: a station change plays the slide-in animation and a
        /// state change refreshes the app bar; null arguments and other names are ignored.
        /// </summary>
        private void pc_PropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            if (e != null)
            {
                switch (e.PropertyName)
                {
                    case "CurrentStation":
                        SlideInStationName.Begin();
                        break;
                    case "PlayerState":
                        OnPlayerStateChange();
                        break;
                    default:
                        break;
                }
            }
        }

        /// <summary>
        /// Calls to this method are removed by the compiler unless DEBUG is defined. It flips the
        /// debug stream quality between AUTO and WIFI, vibrates for 100 ms when switching to AUTO
        /// and logs the new value.
        /// </summary>
        [Conditional("DEBUG")]
        void inDebugMode_HomeKeyTogglesStreamQuality()
        {
            BaseRadioApplication.debugStreamQuality =
                BaseRadioApplication.debugStreamQuality == BaseRadioApplication.StreamQualityType.AUTO
                ? BaseRadioApplication.StreamQualityType.WIFI
                : BaseRadioApplication.StreamQualityType.AUTO;
            //vibrate controller should work even when sound is off
            if (BaseRadioApplication.debugStreamQuality == BaseRadioApplication.StreamQualityType.AUTO)
            {
                // Trigger the vibration device on.
                VibrateController controller = VibrateController.Default;
                controller.Start(TimeSpan.FromMilliseconds(100));
            }
            Log.Logger.Log(String.Format("HomeKeyBecomesWifiToggle()\tEffectiveStreamQuality=>{0}", BaseRadioApplication.debugStreamQuality));
        }

        /// <summary>
        /// Clears the busy and alert overlays and resets the dormancy timer before returning home.
        /// </summary>
        private void AppBarHome_Click(object sender, EventArgs e)
        {
            BaseRadioApplication.HideBusy();
            BaseRadioApplication.HideAlert();
            BaseRadioApplication.ResetDormancyTimer();
            BaseRadioApplication.BackToHome();
        }

        /// <summary>
        /// Navigates back when a clip-format playlist reaches its end by itself; if the user
        /// pressed Stop first, mStopPressed is true and the page stays.
        /// </summary>
        private void OnPlayerStateChange()
        {
            UpdateAppBar();
            // teardown to underlying stream when it has ended
            if (mPC != null
                && mPC.PlayerState == BasePlayerController.PlayerStates.ENDOFPLAYLIST
                && mPC.CurrentStationFormatType != null
                && mPC.CurrentStationFormatType.Contains("clip")
                && mStopPressed == false
                )
            {
                BaseRadioApplication.NavigateBack();
            }
        }

        private void AppBarPlay_Click(object sender, EventArgs e)
        {
            // Disabled at once against repeated taps; UpdateAppBar at the end sets it again from
            // the controller state.
            AppBarPlay.IsEnabled = false;
            // The action is chosen from the button text that UpdateAppBar set: "Stop" stops
            // playback, anything else restarts the current station with all its stored parameters.
            if (AppBarPlay.Text == "Stop")
            {
                mStopPressed = true;
                mPC.Stop();
                BaseRadioApplication.HideBusy();
                PlayerControl.HideBusy();
            }
            else
            {
                mStopPressed = false;
                mPC.startPlaylist(mPC.CurrentAction,
                            mPC.CurrentStationURL,
                            mPC.CurrentStation,
                            mPC.CurrentStationFormatType,
                            mPC.CurrentStationMetaDataURL,
                            mPC.CurrentStationContentType,
                            mPC.CurrentRadioStreams,
                            false);// param added after web service update so this is a default false value (that preserve the previous overwriting logic)
                PlayerControl.RefreshMetaDisplay();
                PlayerControl.DisplayBusy();
            }
            UpdateAppBar();
            BaseRadioApplication.HideAlert();
            BaseRadioApplication.ResetDormancyTimer();
        }

        /// <summary>
        /// Back is handled in priority order: close the lyrics; else close an open popup or busy
        /// overlay; else start the fade-out and cancel. A back press while the fade-out is already
        /// running proceeds normally.
        /// </summary>
        private void PlayerPage_BackKeyPress(object sender, CancelEventArgs e)
        {
            if (PlayerControl.CloseLyrics())
                e.Cancel = true;
            else if (BaseRadioApplication.IsPopupOpen() || BaseRadioApplication.IsBusyOpen())
            {
                BaseRadioApplication.HideAlert();
                BaseRadioApplication.HideBusy();
                e.Cancel = true;
            }
            else if (FadeOutContent.GetCurrentState() == ClockState.Stopped)
            {
                BaseRadioApplication.HideBusy();
                BaseRadioApplication.HideAlert();
                BaseRadioApplication.ResetDormancyTimer();
                FadeOutContent.Begin();
                e.Cancel = true;
            }
            else
                e.Cancel = false;
        }

        /// <summary>
        /// The fade-out started by the back key ends here, leaving the page home-ward if the
        /// application asks for it, otherwise back.
        /// </summary>
        private void FadeOutContent_Completed(object sender, EventArgs e)
        {
            if (BaseRadioApplication.NavigateHome())
                return;
            BaseRadioApplication.NavigateBack();
        }

        private void PlayerPage_OrientationChanged(object sender, OrientationChangedEventArgs e)
        {
            if (e.Orientation == PageOrientation.Landscape ||
                e.Orientation == PageOrientation.LandscapeLeft ||
                e.Orientation == PageOrientation.LandscapeRight)
            {
                // Change to the landscape version of your app.
                VisualStateManager.GoToState(this, "LandscapeState", true);
            }
            else
            {
                // Change to the portrait version of your app.
                VisualStateManager.GoToState(this, "PortraitState", true);
            }
        }

        /// <summary>
        /// Adds or removes by the current button text, then flips icon and text directly without
        /// querying the favorites again.
        /// </summary>
        private void AppBarFavorite_Click(object sender, EventArgs e)
        {
            if (AppBarFavorite.Text == "Add Favorite")
            {
                BaseRadioApplication.AddToFavorites(mPC.CurrentAction,
                                                    mPC.CurrentStation,
                                                    mPC.CurrentStationURL,
                                                    mPC.CurrentStationFormatType,
                                                    mPC.CurrentStationMetaDataURL,
                                                    mPC.CurrentStationContentType,
                                                    mPC.CurrentRadioStreams);
                AppBarFavorite.IconUri = new Uri("Images/appbar.unfavorite.png", UriKind.Relative);
                AppBarFavorite.Text = "UnFavorite";
            }
            else
            {
                BaseRadioApplication.RemoveFromFavorites(mPC.CurrentStation, mPC.CurrentStationURL);
                AppBarFavorite.IconUri = new Uri("Images/appbar.addfavorite.png", UriKind.Relative);
                AppBarFavorite.Text = "Add Favorite";
            }
        }

        #endregion Methods
    }
}
