/*
 * Runs a full-screen video page with two overlays: playback controls that hide themselves, and a
 * browse panel that shrinks the video. The flags controlsUp and browseMode record which overlay is
 * showing. showControls, hideControls, showBrowser and hideBrowser set those flags, show or hide
 * the app bar and start storyboards. One DispatcherTimer, made on first use by startTimer, hides
 * the controls five seconds after they appear, and a touch gesture pauses and restarts it. Leaving
 * the page while the video plays sets it to Stopped and marks it to resume on return.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Navigation;
using Microsoft.Phone.Controls;
using System.Windows.Media.Imaging;
using dorledex;
using System.Windows.Media;

using com.prirovel.client.sys.evnt;
using System.Windows.Threading;

namespace NextGenTV
{
    public partial class PlayVideo : PhoneApplicationPage
    {
        /// <summary>
        /// Null until the first startTimer call, which is why every handler checks it before use.
        /// </summary>
        DispatcherTimer timer;
        /// <summary>
        /// Starts true because the controls are up when the page opens; only showControls and
        /// hideControls change it, together with the RaiseControls and LowerControls animations.
        /// </summary>
        bool controlsUp = true;
        bool browseMode;
        /// <summary>
        /// Set by OnNavigatedFrom only when the video was playing, and cleared by the next
        /// OnNavigatedTo after it restarts playback.
        /// </summary>
        bool resumeRequired;
        /// <summary>
        /// A favourites sub-state inside browse mode, entered by the favourites button and cleared
        /// by Back or by hideBrowser.
        /// </summary>
        bool favBrowseMode;
        public PlayVideo()
        {
            InitializeComponent();

            streaming_screen_appbar.ButtonClicked += new dorledex.CustomControls.ElranexCustomAppBar.OnButtonClick(streaming_screen_appbar_ButtonClicked);
            // Attached to LayoutRoot so a gesture anywhere on the page pauses the hide timer and
            // posts the app events below.
            LayoutRoot.ManipulationStarted += PhoneApplicationPage_ManipulationStarted;
            LayoutRoot.ManipulationCompleted += PhoneApplicationPage_ManipulationCompleted;
        }

        protected override void OnNavigatedTo(NavigationEventArgs e)
        {
            base.OnNavigatedTo(e);
            if (resumeRequired)
            {
                resumeRequired = false;
                main_video.CurrentState = System.Windows.Media.MediaElementState.Playing;
            }
            // If the controls were down when the page was left, they are raised again, which also
            // restarts the five-second hide timer.
            if (!controlsUp)
            {
                showControls();
            }
        }

        protected override void OnNavigatedFrom(NavigationEventArgs e)
        {
            base.OnNavigatedFrom(e);
            // Only a playing video is marked for resume; a paused or stopped one keeps that state
            // when the page comes back.
            if (main_video.CurrentState == System.Windows.Media.MediaElementState.Playing)
            {
                resumeRequired = true;
                main_video.CurrentState = System.Windows.Media.MediaElementState.Stopped;
            }
            // Stops the timer so a tick cannot hide controls while another page is showing.
            if (timer != null && timer.IsEnabled)
            {
                timer.Stop();
            }
        }

        /// <summary>
        /// In browse mode, Back restarts the timer and clears favBrowseMode if favourites were
        /// open, and otherwise closes the browser; e.Cancel is never set here.
        /// </summary>
        private void PhoneApplicationPage_BackKeyPress(object sender, System.ComponentModel.CancelEventArgs e)
        {
            if (browseMode)
            {
                if (favBrowseMode)
                {
                    if (timer != null) timer.Start();
                    favBrowseMode = false;
                }
                else
                {
                    hideBrowser();
                }
            }
        }

        /// <summary>
        /// A tap closes the browser if it is open, and otherwise toggles the controls, so with the
        /// browser open a tap never shows the controls.
        /// </summary>
        private void main_video_Tap(object sender, System.Windows.Input.GestureEventArgs e)
        {
            if (browseMode)
            {
                hideBrowser();
            }
            else
            {
                if (controlsUp)
                {
                    hideControls();


                }
                else
                {
                    showControls();

                }
            }
        }

        /// <summary>
        /// Matches the button text case-insensitively, so "Browse" and "browse" act alike; text
        /// matching none of the three names does nothing.
        /// </summary>
        void streaming_screen_appbar_ButtonClicked(object sender, string ButtonText)
        {
            if (String.Compare(ButtonText, "browse", StringComparison.OrdinalIgnoreCase) == 0)
            {
                if (browseMode)
                {
                    hideBrowser();
                }
                else
                {
                    // The controls come down first, so the browser never opens while controlsUp is
                    // true and the hide timer is running.
                    if (controlsUp)
                    {
                        hideControls();
                    }
                    showBrowser();
                }
            }
            else if (String.Compare(ButtonText, "info", StringComparison.OrdinalIgnoreCase) == 0)
            {
                if (controlsUp)
                {
                    hideControls();
                }
                // hideControls already stops the timer; this line also covers a timer left running
                // while the controls were already down, such as one started from favourites.
                if (timer != null && timer.IsEnabled) timer.Stop();
            }
            else if (String.Compare(ButtonText, "favorites", StringComparison.OrdinalIgnoreCase) == 0)
            {
                // Starts the timer without raising the controls; a later tick hides them only if
                // controlsUp is true.
                if (timer != null) timer.Start();
                favBrowseMode = true;
            }
        }

        private void main_video_MediaOpened(object sender, RoutedEventArgs e)
        {
            if(browseMode)
            {
                hideBrowser();
            }
            // Once media opens, any open browser is closed and the controls are raised, which
            // starts the five-second countdown.
            showControls();
        }

        private void PhoneApplicationPage_ManipulationStarted(object sender, System.Windows.Input.ManipulationStartedEventArgs e)
        {
            // Posts app event 3 when a gesture starts; the completed handler posts event 4.
            WinmoEvent evt = WinmoEvent.getWinmoEvnet();
            evt.postAppEvent(3, null, 0);

            // The timer is paused only while the controls are up, so a tick cannot lower them in
            // the middle of a gesture.
            if (controlsUp && timer != null)
            {
                timer.Stop();
            }

        }

        private void PhoneApplicationPage_ManipulationCompleted(object sender, System.Windows.Input.ManipulationCompletedEventArgs e)
        {
            WinmoEvent evt = WinmoEvent.getWinmoEvnet();
            evt.postAppEvent(4, null, 0);
            if (controlsUp && timer != null)
            {
                timer.Start();
            }

        }

        /// <summary>
        /// Picks a fallback thumbnail: the television image when the cell shows a time or has a
        /// channel title, otherwise the genre-folder image. The sender must be an Image whose
        /// DataContext is a mini_guide_cell, or the cast yields null and the property access
        /// throws.
        /// </summary>
        private void mini_guide_cell_thumb_ImageFailed(object sender, ExceptionRoutedEventArgs e)
        {
            if (((sender as Image).DataContext as mini_guide_cell).mini_guide_cell_time_visibility == Visibility.Visible ||
                ((sender as Image).DataContext as mini_guide_cell).mini_guide_cell_channel_title != null)
            {
                (sender as Image).Source = new BitmapImage(new Uri("/skins/television_99x99.png", UriKind.Relative));
            }
            else
            {
                (sender as Image).Source = new BitmapImage(new Uri("/skins/folder_genre_99x99.png", UriKind.Relative));
            }
        }

        #region browser
        /// <summary>
        /// Begin returns at once, so the three storyboards run at the same time.
        /// </summary>
        private void showBrowser()
        {
            browseMode = true;
            streaming_screen_appbar.Visible = true;
            ShrinkVideo.Begin();
            SlideSelectionLeft.Begin();
            RaiseDetails.Begin();

        }

        /// <summary>
        /// Also clears favBrowseMode, so reopening the browser never starts in the favourites
        /// sub-state.
        /// </summary>
        private void hideBrowser()
        {
            browseMode = false;
            favBrowseMode = false;
            streaming_screen_appbar.Visible = false;
            ExpandVideo.Begin();
            SlideSelectionRight.Begin();
            LowerDetails.Begin();

        }
        #endregion

        #region controls

        /// <summary>
        /// Showing the controls always restarts the hide countdown, so they stay up for five
        /// seconds from the latest call.
        /// </summary>
        private void showControls()
        {
            controlsUp = true;
            streaming_screen_appbar.Visible = true;
            RaiseControls.Begin();
            startTimer();
        }

        private void hideControls()
        {
            controlsUp = false;
            streaming_screen_appbar.Visible = false;
            LowerControls.Begin();
            stopTimer();
        }

        /// <summary>
        /// The Tick handler is attached only when the timer is first made, so repeat calls never
        /// add a second handler; later calls only reset the interval and start it.
        /// </summary>
        private void startTimer()
        {
            if (timer == null)
            {
                timer = new System.Windows.Threading.DispatcherTimer();
                timer.Tick += new EventHandler(timer_Tick);
                timer.Interval = new TimeSpan(0, 0, 5); // 5 seconds
                timer.Start();
            }
            else
            {
                timer.Interval = new TimeSpan(0, 0, 5); // 5 seconds
                timer.Start();
            }

        }

        /// <summary>
        /// hideControls calls stopTimer, so after a tick hides the controls the timer stays idle
        /// until something starts it again.
        /// </summary>
        void timer_Tick(object sender, EventArgs e)
        {
            if (controlsUp)
            {
                hideControls();
            }
        }

        /// <summary>
        /// Does nothing when the timer was never made or is already stopped.
        /// </summary>
        private void stopTimer()
        {
            if (timer != null && timer.IsEnabled)
            {
                timer.Stop();
            }
        }

        #endregion




    }
}
