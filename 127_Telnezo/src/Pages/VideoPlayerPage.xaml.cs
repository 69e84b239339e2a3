/*
 * Video player page that saves the player's media state when leaving and restores it when reached
 * by back navigation. After a back navigation, the saved position becomes the startup position
 * when media opens. The first time playback reaches Playing, the player is paused if the saved
 * state was not playing. mediaState is then cleared, so later state changes are not affected.
 */
using System.Windows.Navigation;
using Telnezo.ViewModels;
using GoogleAnalytics;
using Microsoft.PlayerFramework;
using System.Windows;
using System.Windows.Media;

namespace Telnezo.Pages
{
    public partial class VideoPlayerPage : PageBasedView
    {
        /// <summary>
        /// Set in OnNavigatedTo; player_MediaOpened only restores state when this is Back.
        /// </summary>
        NavigationMode currentNavigationMode = NavigationMode.New;
        /// <summary>
        /// Non-null only between restoring a saved state and the first Playing state that follows.
        /// </summary>
        private MediaState mediaState;

        public VideoPlayerPage()
        {
            InitializeComponent();

            player.MediaOpened += player_MediaOpened;
            player.CurrentStateChanged += player_CurrentStateChanged;
        }

        private void player_CurrentStateChanged(object sender, RoutedEventArgs e)
        {
            if (mediaState != null)
            {
                if (player.CurrentState == MediaElementState.Playing)
                {
                    if (!mediaState.IsPlaying)
                        player.Pause();

                    mediaState = null;
                }
            }
        }

        void player_MediaOpened(object sender, RoutedEventArgs e)
        {
            if (currentNavigationMode == NavigationMode.Back)
            {
                var viewModel = DataContext as VideoPlayerViewModel;
                if (viewModel != null)
                {
                    mediaState = viewModel.LoadVideoState();
                    if (mediaState != null)
                        player.StartupPosition = mediaState.Position;
                }
            }
        }

        protected override void OnNavigatedTo(NavigationEventArgs e)
        {
            currentNavigationMode = e.NavigationMode;
            AnalyticsEngine.Current.GetTracker(App.AppTrackingId).SendView("Video player page");
            base.OnNavigatedTo(e);
        }

        protected override void OnNavigatedFrom(NavigationEventArgs e)
        {
            var viewModel = DataContext as VideoPlayerViewModel;
            if (viewModel != null)
            {
                // State is saved on every navigation away, whatever the navigation mode.
                viewModel.SaveVideoState(player.GetMediaState());
            }

            base.OnNavigatedFrom(e);
        }
    }
}
