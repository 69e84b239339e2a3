/*
 * Draws play/pause and timeline controls over a video whose playback is driven by an AlbumAPI
 * object, in both landscape and portrait layouts. Media events from the API are queued onto the UI
 * dispatcher, where they take or release display requests and hook a per-frame Rendering handler.
 * That handler refreshes the time text, the icon and the sliders while the control is visible, and
 * unhooks itself once playback is no longer running. Slider pointer handlers pause playback during
 * a drag, seek to the thumb position and resume playback on release. Init must be called after
 * construction to subscribe to events and preload icons, and DeInit removes those subscriptions.
 */
#region


using AlbumStoreComp;
using System;
using System.Linq;
using Windows.Graphics.Display;
using Windows.System.Display;
using Windows.UI.Core;
using Windows.UI.Xaml;
using Windows.UI.Xaml.Controls;
using Windows.UI.Xaml.Data;
using Windows.UI.Xaml.Input;
using Windows.UI.Xaml.Media;
using Windows.UI.Xaml.Media.Animation;
using Windows.UI.Xaml.Media.Imaging;
using Windows.Phone.Media.Devices;

#endregion
namespace AlbumStoreUserControl {
    public partial class VideoUIUserControl : UserControl, IValueConverter {
        /// <summary>
        /// As a dependency property, Volume can be the target of a storyboard, and each change of
        /// value is pushed to the API through OnVolumeChanged; the default of 0 does not invoke the
        /// callback.
        /// </summary>
        public static readonly DependencyProperty VolumeProperty = DependencyProperty.Register("Volume", typeof(double), typeof(VideoUIUserControl), new PropertyMetadata(((double)(0)), new PropertyChangedCallback(OnVolumeChanged)));

        public double Volume {
            get { return (double)GetValue(VolumeProperty); }
            set { SetValue(VolumeProperty, value); }
        }

        /// <summary>
        /// Forwards every new Volume value to the API's VideoVolume, so the API volume follows the
        /// property while FadeUpVolumeStoryboard runs.
        /// </summary>
        private static void OnVolumeChanged(DependencyObject d, DependencyPropertyChangedEventArgs e) {
            var vuiPlayer = d as VideoUIUserControl;
            double newVolume = (double)e.NewValue;
            vuiPlayer.m_albumAPI.VideoVolume = newVolume;
        }


        /// <summary>
        /// Pending fade-up request: true from construction and after FadeUpVolume, and consumed on
        /// the first rendered frame in which the video is playing.
        /// </summary>
        bool m_fadeUpVolume;

        /// <summary>
        /// Prevents SlideOut and FadeOut from starting while an out animation is running;
        /// OutAnimation_Completed clears it.
        /// </summary>
        bool mOutAnimationRunning;
        /// <summary>
        /// Set when a slider press paused running playback, so that the release knows to resume it.
        /// </summary>
        bool m_scrubbingWhilePlaying;
        /// <summary>
        /// While false and the video has ended, UpdateVideoUI shows the full duration as the
        /// current time. While true, it shows the API's reported time. It starts true, is set on a
        /// press after the end, and is cleared on release.
        /// </summary>
        bool m_scrubbedWhileEnded;
        private AlbumAPI m_albumAPI;
        private DisplayRequest m_displayRequest;
        /// <summary>
        /// Number of RequestActive calls not yet matched by RequestRelease; each Play event adds
        /// one and ReleaseAllDisplayRequests drains it to zero.
        /// </summary>
        private volatile int m_displayRequestCount;

        /// <summary>
        /// These icons are static and shared by all instances, yet every constructor replaces them
        /// with new images.
        /// </summary>
        static BitmapImage _pauseIcon;
        static BitmapImage _pauseIconPressed;
        static BitmapImage _playIcon;
        static BitmapImage _playIconPressed;

        /// <summary>
        /// The slider currently being dragged, or null. While it is set, UpdateVideoUI stops
        /// writing slider values so the playback time does not override the user's drag.
        /// </summary>
        Slider m_pressedSlider;
        /// <summary>
        /// Only moves from the pointer that started the drag cause a seek.
        /// </summary>
        uint m_pressedSliderPointerId;

        /// <summary>
        /// Only wires up handlers and caches resources; the API's events are not subscribed until
        /// Init runs.
        /// </summary>
        public VideoUIUserControl(AlbumAPI albumAPI) {

            m_fadeUpVolume = true;
            m_scrubbedWhileEnded = true;
            InitializeComponent();

            // cache the various player state icons for instant change-over
            _pauseIcon = new BitmapImage(new Uri(BtnPlayPausePortrait.BaseUri, "/AlbumUserControl.Assets/Assets/Icons/icon_pause_nor.png"));
            _pauseIconPressed = new BitmapImage(new Uri(BtnPlayPausePortrait.BaseUri, "/AlbumUserControl.Assets/Assets/Icons/icon_pause_prs.png"));
            _playIcon = new BitmapImage(new Uri(BtnPlayPausePortrait.BaseUri, "/AlbumUserControl.Assets/Assets/Icons/icon_play_nor.png"));
            _playIconPressed = new BitmapImage(new Uri(BtnPlayPausePortrait.BaseUri, "/AlbumUserControl.Assets/Assets/Icons/icon_play_prs.png"));

            m_albumAPI = albumAPI;

            VerticalAlignment = VerticalAlignment.Top;
            HorizontalAlignment = HorizontalAlignment.Left;
            FadeOutStoryboard.Completed += OutAnimation_Completed;
            SlideOutStoryboard.Completed += OutAnimation_Completed;


            // The thumb tooltip shows the slider value passed through Convert, so it reads as time
            // text rather than raw seconds.
            timelineSliderLandscape.ThumbToolTipValueConverter = this;
            timelineSliderPortrait.ThumbToolTipValueConverter = this;

            // The handlers are added with handledEventsToo so they still run when the slider has
            // already marked a pointer event as handled.
            var pp = new PointerEventHandler(slider_PointerPressed);
            timelineSliderLandscape.AddHandler(PointerPressedEvent, pp, handledEventsToo: true);
            timelineSliderPortrait.AddHandler(PointerPressedEvent, pp, handledEventsToo: true);

            var pm = new PointerEventHandler(slider_PointerMoved);
            timelineSliderLandscape.AddHandler(PointerMovedEvent, pm, handledEventsToo: true);
            timelineSliderPortrait.AddHandler(PointerMovedEvent, pm, handledEventsToo: true);

            var pr = new PointerEventHandler(slider_PointerReleased);
            timelineSliderLandscape.AddHandler(PointerReleasedEvent, pr, handledEventsToo: true);
            timelineSliderPortrait.AddHandler(PointerReleasedEvent, pr, handledEventsToo: true);

            mOutAnimationRunning = false;

            // One DisplayRequest is shared, and m_displayRequestCount tracks how many activations
            // it holds.
            m_displayRequest = new DisplayRequest();
            m_displayRequestCount = 0;
        }

        /// <summary>
        /// Pairs with DeInit. Until Init runs, media events never reach this control and the
        /// play/pause images have no Source.
        /// </summary>
        public void Init() {
            // Listen for player events
            m_albumAPI.OnVideoMediaEvent += m_videoApi_OnMediaEvent;

            // Any failure while obtaining the routing manager or subscribing is swallowed, so
            // playback then continues without the pause on endpoint change.
            try {
                AudioRoutingManager audioRoutingManager = AudioRoutingManager.GetDefault();
                var connectedEndpoints = audioRoutingManager.AvailableAudioEndpoints;
                audioRoutingManager.AudioEndpointChanged += AudioEndpointChanged_Handler;
            } catch (Exception e) { }

            PreloadIcons();
        }

        /// <summary>
        /// Pauses playback when audio moves to the speakerphone or to the default endpoint; every
        /// other endpoint is ignored.
        /// </summary>
        private void AudioEndpointChanged_Handler(AudioRoutingManager sender, object args) {
            AudioRoutingEndpoint currentEndpoint = sender.GetAudioEndpoint();

            // if headphones/headset is removed/disconnected, stop the playback
            if (currentEndpoint == AudioRoutingEndpoint.Speakerphone || currentEndpoint == AudioRoutingEndpoint.Default) {
                m_albumAPI.PauseVideo();
            }
        }


        /// <summary>
        /// Undoes Init, and also stops per-frame updates and returns every held display request.
        /// </summary>
        public void DeInit() {
            m_albumAPI.OnVideoMediaEvent -= m_videoApi_OnMediaEvent;
            CompositionTarget.Rendering -= CompositionTarget_Rendering;
            ReleaseAllDisplayRequests();
            var audioRoutingManager = AudioRoutingManager.GetDefault();
            audioRoutingManager.AudioEndpointChanged -= AudioEndpointChanged_Handler;
        }

        // A media event has occurred on one of the
        // media buffers of interest
        private void m_videoApi_OnMediaEvent(object sender, MediaEventType eventCode) {

            // All work is queued onto the UI dispatcher and is not awaited, so the count, the
            // display request and the Rendering subscription are changed only on the UI thread. A
            // Play event adds one activation; each listed event drops all activations; any other
            // event leaves the count as it is.
            Dispatcher.RunAsync(CoreDispatcherPriority.Normal, () => {
                             
                if (eventCode == MediaEventType.MediaBufferEventTypePlay) {
                    m_displayRequestCount++;
                    m_displayRequest.RequestActive();
                } else if (eventCode == MediaEventType.MediaBufferEventTypePause ||
                        eventCode == MediaEventType.MediaBufferEventTypeStop ||
                        eventCode == MediaEventType.MediaBufferEventTypeBuffer ||
                        eventCode == MediaEventType.MediaBufferEventTypeSlow ||
                        eventCode == MediaEventType.MediaBufferEventTypeNetwork ||
                        eventCode == MediaEventType.MediaBufferEventTypeReady ||
                        eventCode == MediaEventType.MediaBufferEventTypeError) {
                    ReleaseAllDisplayRequests();
                }
                // Removing before adding keeps exactly one subscription however many events
                // arrive, because removing a handler that is not attached does nothing. Every
                // event hooks the handler, so the UI is refreshed at least once per event.
                CompositionTarget.Rendering -= CompositionTarget_Rendering;
                CompositionTarget.Rendering += CompositionTarget_Rendering;
            });
        }

        /// <summary>
        /// Calls RequestRelease once per outstanding activation; after three Play events the count
        /// is 3, so three releases bring it to 0. An ArithmeticException ends the loop and leaves
        /// the count where it stopped.
        /// </summary>
        private void ReleaseAllDisplayRequests() {
            
            try {
                while (m_displayRequestCount > 0) {
                    m_displayRequest.RequestRelease();
                    m_displayRequestCount--;
                }
            } catch (ArithmeticException) { }
        }


        /// <summary>
        /// Records the slider and the pointer, pauses running playback through VideoIsPlaying and
        /// remembers that it did so. Flick interaction is disabled for every press, even when the
        /// sender is not a Slider.
        /// </summary>
        private void slider_PointerPressed(object sender, PointerRoutedEventArgs e) {
            m_pressedSlider = sender as Slider;
            m_pressedSliderPointerId = e.Pointer.PointerId;
            if (m_pressedSlider != null) {
                if (m_albumAPI.VideoIsEnded) {
                    m_scrubbedWhileEnded = true;
                }
                if (IsPlaying) {
                    m_scrubbingWhilePlaying = true;
                    m_albumAPI.VideoIsPlaying = false;
                }
            }
            m_albumAPI.setFlickInteraction(false);
        }

        /// <summary>
        /// Seeks live to the thumb position only for the pointer that pressed. The scrubbing
        /// control event is raised on every move, whether or not a drag is in progress.
        /// </summary>
        private void slider_PointerMoved(object sender, PointerRoutedEventArgs e) {
            if ((m_pressedSlider != null) && (e.Pointer.PointerId == m_pressedSliderPointerId)) {
                m_albumAPI.VideoCurrentTime = m_pressedSlider.Value;
            }
            m_albumAPI.OnControlEvent(ControlEventType.TV_USER_SCRUBBING);
        }

        /// <summary>
        /// Makes a final seek, resumes playback if the press had paused it, and re-enables flick
        /// interaction. The pointer id is not checked here.
        /// </summary>
        private void slider_PointerReleased(object sender, PointerRoutedEventArgs e) {
            if (m_pressedSlider != null) {
                m_albumAPI.VideoCurrentTime = m_pressedSlider.Value;
                if (m_scrubbingWhilePlaying) {
                    m_scrubbingWhilePlaying = false;
                    m_albumAPI.VideoIsPlaying = true;
                }
                // Once this is cleared, a video that has ended shows its full duration again
                // instead of the scrub position.
                if (m_scrubbedWhileEnded) {
                    m_scrubbedWhileEnded = false;
                }
            }
            
            m_albumAPI.setFlickInteraction(true);

            m_pressedSlider = null;
        }
        
        /// <summary>
        /// Runs once per frame while hooked.
        /// </summary>
        private void CompositionTarget_Rendering(object sender, object e) {

            // The fade-up waits for playback to actually run. The flag is cleared first, so the
            // storyboard starts once rather than every frame.
            if (m_fadeUpVolume) {
                if (m_albumAPI.VideoIsPlaying) {
                    m_fadeUpVolume = false;
                    Volume = 0.0;
                    FadeUpVolumeStoryboard.Begin();
                }
            }

            if (Visible) {
                UpdateVideoUI();
            }

            // UpdateVideoUI has already drawn the stopped state. Unhooking then ends per-frame
            // work until the next media event or play button press hooks the handler again.
            if (!m_albumAPI.VideoIsPlaying) {
                CompositionTarget.Rendering -= CompositionTarget_Rendering;
                ReleaseAllDisplayRequests();
            }
        }

        /// <summary>
        /// Converts a time value in seconds into a formatted time string
        /// </summary>
        public object Convert(object value, Type targetType, object parameter, string language) {
            // Round-trips the value through its string form, so any numeric type works. For
            // example, a slider value of 75.4 becomes "01:15".
            return getFormattedTimeString(double.Parse(value.ToString()));
        }

        /// <summary>
        /// The tooltip is display-only, so nothing is converted back.
        /// </summary>
        public object ConvertBack(object value, Type targetType, object parameter, string language) {
            return null;
        }

        /// <summary>
        /// Truncates to whole seconds and splits them into hours, minutes and seconds. For example,
        /// 3725.9 becomes 3725, giving 1 h, 62 % 60 = 2 min and 5 s, so "01:02:05". A value of 75
        /// has no hours and gives "01:15".
        /// </summary>
        private string getFormattedTimeString(double doubleTime) {
            int iTime = (int)doubleTime;
            DateTime time = new DateTime(1970, 1, 1, iTime / 3600, iTime / 60 % 60, iTime % 60);

            string formattedTimeString;

        
            if (time.Hour > 0) {
                formattedTimeString = time.ToString("hh:mm:ss");

            } else {
                formattedTimeString = time.ToString("mm:ss");
            }
        
            return formattedTimeString;
        }

        /// <summary>
        /// Shown when there is no playable media or the API reports a NaN duration or time.
        /// </summary>
        private void ResetUIValuesToDefault() {
            timelineSliderLandscape.Maximum = timelineSliderPortrait.Maximum = 1.0;
            timelineSliderLandscape.Value = timelineSliderPortrait.Value = 0.0;
            CurrentTimePortrait.Text = "00:00 / 00:00";
            CurrentTimeLandscape.Text = "00:00 / 00:00";
        }

        /// <summary>
        /// Runs every frame while visible, and when the control becomes visible. It reads the API
        /// state and writes only the values that changed, so that each frame does little work.
        /// </summary>
        private void UpdateVideoUI() {

            double duration = m_albumAPI.VideoDuration;

            if (!m_albumAPI.CurrentIsPlayableMedia) {
                ResetUIValuesToDefault();
                return;
            }

            double currentTime = m_albumAPI.VideoCurrentTime;

            // While either button is held, the pressed variant of the current icon is shown.
            bool isPressed = (BtnPlayPauseLandscape.IsPressed || BtnPlayPausePortrait.IsPressed);
            bool isPlaying = m_albumAPI.VideoIsPlaying;

            if (double.IsNaN(duration) || double.IsNaN(currentTime)) {
                ResetUIValuesToDefault();
                return;
            }

            // After the end, the display is pinned to the full length unless a scrub happened. For
            // example, a duration of 120 shows "02:00 / 02:00" even if the reported time is
            // slightly lower.
            if (m_albumAPI.VideoIsEnded && !m_scrubbedWhileEnded) {
                currentTime = duration;
            }

            string fullTime = getFormattedTimeString(duration);
            string currentFormattedTime = getFormattedTimeString(currentTime);
            string currentFormattedFullTime = currentFormattedTime + " / " + fullTime;
            // Only the portrait text is compared, because both texts are always written together.
            if (CurrentTimePortrait.Text != currentFormattedFullTime) {
                CurrentTimePortrait.Text = currentFormattedFullTime;
                CurrentTimeLandscape.Text = currentFormattedFullTime;
            }

            ImageSource newIconSource = null;

            // When no button is held, the pause icon is shown while playing and the play icon
            // otherwise. When a button is held and a pressed variant is already showing,
            // newIconSource stays null and the image is left alone.
            if (!isPressed) {
                newIconSource = isPlaying ? _pauseIcon : _playIcon;
            } else if (ImagePlayPausePortrait.Source == _playIcon) {
                newIconSource = _playIconPressed;
            } else if (ImagePlayPausePortrait.Source == _pauseIcon) {
                newIconSource = _pauseIconPressed;
            }

            if ((newIconSource != null) && (newIconSource != ImagePlayPausePortrait.Source)) {
                // assigning the cached state icons results in a very quick change
                ImagePlayPausePortrait.Source = newIconSource;
                ImagePlayPauseLandscape.Source = newIconSource;
            }


            // Maximum is set before Value so that a new time beyond the old maximum is not clamped
            // by the slider.
            if (timelineSliderPortrait.Maximum != duration) {
                timelineSliderPortrait.Maximum = duration;
                timelineSliderLandscape.Maximum = duration;
            }
            // While a drag is in progress, the slider keeps the user's position.
            if ((m_pressedSlider == null) && (timelineSliderPortrait.Value != currentTime)) {
                timelineSliderPortrait.Value = currentTime;
                timelineSliderLandscape.Value = currentTime;
            }
            
        }

        /// <summary>
        /// Pushes the layout 2000 px off-screen, makes the control visible and shows each of the
        /// four icons with a layout pass, so every image is used once before it is really needed.
        /// It then collapses the control and restores the margin. Visibility is set directly, which
        /// bypasses the Visible setter and its UpdateVideoUI call.
        /// </summary>
        public void PreloadIcons() {
            LayoutRoot.Margin = new Thickness(2000, 2000, 2000, 2000);
            Visibility = Visibility.Visible;
            this.ImagePlayPausePortrait.Source = _pauseIcon;
            this.ImagePlayPauseLandscape.Source = _pauseIcon;
            this.UpdateLayout();
            this.ImagePlayPausePortrait.Source = _playIcon;
            this.ImagePlayPauseLandscape.Source = _playIcon;
            this.UpdateLayout();
            this.ImagePlayPausePortrait.Source = _pauseIconPressed;
            this.ImagePlayPauseLandscape.Source = _pauseIconPressed;
            this.UpdateLayout();
            this.ImagePlayPausePortrait.Source = _playIconPressed;
            this.ImagePlayPauseLandscape.Source = _playIconPressed;
            this.UpdateLayout();
            Visibility = Visibility.Collapsed;
            LayoutRoot.Margin = new Thickness(0, 0, 0, 0);
        }

        /// <summary>
        /// The action is chosen from the icon on screen, not from the API state: a play icon,
        /// pressed or not, means play. The next UpdateVideoUI brings the icon back in line with the
        /// API.
        /// </summary>
        private void BtnPlayPause_Click(object sender, RoutedEventArgs e) {
            if (ImagePlayPausePortrait.Source == _playIcon || ImagePlayPausePortrait.Source == _playIconPressed) {
                ImageSource newIcon = _pauseIcon;
                m_albumAPI.PlayVideo();
                this.ImagePlayPausePortrait.Source = newIcon;
                this.ImagePlayPauseLandscape.Source = newIcon;

            } else {
                m_albumAPI.PauseVideo();
                ImageSource newIcon = _playIcon;
                this.ImagePlayPausePortrait.Source = newIcon;
                this.ImagePlayPauseLandscape.Source = newIcon;
            }
        }

        #region Property Changing Methods

        public bool IsPlaying {
            get { return m_albumAPI.VideoIsPlaying; }
        }
        public System.Globalization.CultureInfo Locale { get; set; }

        /// <summary>
        /// Animates the payer so it fades in from black
        /// </summary>
        public void FadeIn() {
            
            // Does nothing if the control is already visible. Otherwise it restores full opacity
            // and a zero horizontal offset before showing; Visible = true also refreshes the UI at
            // once.
            if (!Visible) {
                Opacity = 1.0;
                viewTranslateTransform.X = 0;
                Visible = true;
                FadeInStoryboard.Begin();
            }
        }

        /// <summary>
        /// Does nothing when the control is hidden or an out animation is running; the completion
        /// handler hides the control afterwards.
        /// </summary>
        public void SlideOut() {
            if (Visible && !mOutAnimationRunning) {
                mOutAnimationRunning = true;
                SlideOutStoryboard.Begin();
            }
        }

        public void FadeOut() {
            if (Visible && !mOutAnimationRunning) {
                mOutAnimationRunning = true;
                FadeOutStoryboard.Begin();
            }
        }

        /// <summary>
        /// Only arms the fade. It starts on the next rendered frame in which the video plays, which
        /// needs the Rendering handler to be hooked.
        /// </summary>
        public void FadeUpVolume() {
            m_fadeUpVolume = true;
        }

        #endregion

        /// <summary>
        /// Shared by both out storyboards: it hides the control and allows the next out animation.
        /// </summary>
        private void OutAnimation_Completed(object sender, object e) {
            Visible = false;
            mOutAnimationRunning = false;
        }

        #region Helper Methods
        /// <summary>
        /// Used to change player orientation and also align the GridLines accordingly
        /// </summary>
        public void SetOrientation(DisplayOrientations orientation, Windows.Foundation.Rect windowBounds) {

            // Every orientation sizes the control to the window bounds. Landscape and flipped
            // landscape swap the slider margins between 20/80 and 80/20 and shift the flipped time
            // text 60 px. Portrait leaves those margins as they were, and any other value changes
            // nothing except the slide target.
            switch (orientation) {
                case DisplayOrientations.Landscape:
                    Height = windowBounds.Height;
                    Width = windowBounds.Width;
                    LandscapeLayout.Visibility = Visibility.Visible;
                    PortraitLayout.Visibility = Visibility.Collapsed;
                    sliderLeftMargin.Width = new GridLength(20);
                    sliderRightMargin.Width = new GridLength(80);
                    CurrentTimeLandscape.Margin = new Thickness(0);
                    break;

                case DisplayOrientations.LandscapeFlipped:
                    Height = windowBounds.Height;
                    Width = windowBounds.Width;

                    LandscapeLayout.Visibility = Visibility.Visible;
                    PortraitLayout.Visibility = Visibility.Collapsed;
                    sliderLeftMargin.Width = new GridLength(80);
                    sliderRightMargin.Width = new GridLength(20);
                    CurrentTimeLandscape.Margin = new Thickness(60, 0, 0, 0);
                    break;

                case DisplayOrientations.Portrait:
                case DisplayOrientations.PortraitFlipped:
                    Height = windowBounds.Height;
                    Width = windowBounds.Width;
                    LandscapeLayout.Visibility = Visibility.Collapsed;
                    PortraitLayout.Visibility = Visibility.Visible;

                    break;
            }
            // MediaElement location is different in Landscape or Portrait mode
            SlideOutAnimation.To = -Width;
        }

        /// <summary>
        /// A hidden control never reports a hit. Otherwise the point counts as a hit if any element
        /// of this control lies under it in host coordinates.
        /// </summary>
        public Boolean IsControlHit(Windows.Foundation.Point point) {
            if (!Visible) return false;
            var uiElements = VisualTreeHelper.FindElementsInHostCoordinates(point, this);
            return (uiElements.Count() > 0);
        }

        /// <summary>
        /// Used to verify if underlying MediaElement is ready for the playback process
        /// </summary>
        private bool isReady() {
            return m_albumAPI.CurrentHasVideoPlayer;
        }

        /// <summary>
        /// Indicates whether the content is visible or invisble
        /// </summary>
        private bool Visible {
            // The setter acts only on a real change. Showing the control refreshes the UI
            // immediately, so values from earlier playback are not shown for a frame.
            get {
                return Visibility == Visibility.Visible;
            }
            set {
                var visible = Visibility == Visibility.Visible;

                if (visible != value) {
                    if (value) {
                        Visibility = Visibility.Visible;
                        UpdateVideoUI();
                    } else {
                        Visibility = Visibility.Collapsed;
                    }
                }
            }
        }
        #endregion

        /// <summary>
        /// The Rendering handler is re-hooked only when the video is not playing.
        /// </summary>
        private void BtnPlayPause_PointerPressed(object sender, PointerRoutedEventArgs e) {
            if (!m_albumAPI.VideoIsPlaying) {
                // Workaround: If the player is about to play something, ReleaseAllDisplayRequests(...) is
                // also triggered. This causes the screen lock to be activated. To prevent that event observer
                // is unregistered and registered after the action finished.
                CompositionTarget.Rendering -= CompositionTarget_Rendering;
                CompositionTarget.Rendering += CompositionTarget_Rendering;
            }
        }
    }
}
