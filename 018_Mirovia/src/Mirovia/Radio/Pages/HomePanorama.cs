/*
 * Drives the app's home page. It is a three-section panorama: a navigation list, a tile area for
 * the current station and recent stations, and a settings list that opens alerts or animated
 * option popups. Progress that must survive tombstoning is written into
 * PhoneApplicationService.Current.State under the keys below, including which alert or popup is
 * open, the scroll offset, a pending exit and deep-link station details, so OnNavigatedTo can
 * rebuild the screen. On first launch, OnNavigatedTo only stores deep-link data and starts the
 * slide-in. HorizontalSlideIn_Completed then activates the launch controller, and
 * InitialLaunchStateChangedEventHandler either opens the player or calls Refresh. The option
 * popups share one show storyboard and one hide storyboard, each retargeted by a naming
 * convention, and _hidingPopup links HidePopup to SwivelHide_Completed.
 */
#pragma warning disable 1591

namespace Mirovia.Radio.Pages {
    
    
    public class HomePanorama : Microsoft.Phone.Controls.PhoneApplicationPage {
        
        /// <summary>
        /// State key for the panorama scroll offset. OnNavigatingFrom writes it and OnNavigatedTo
        /// reads it back, falling back to 0 when the key is missing.
        /// </summary>
        private const string HOMEPANORAMA_SCROLLVALUE = "HomePanoramaScrollValue";
        /// <summary>
        /// Flag keys for the alerts and popups that this page can reopen after tombstoning.
        /// ResetTombstonePopups clears most of them once an alert or popup is closed.
        /// </summary>
        private const string HOMEPANORAMA_HELP_POPUP = "HomePanoramaHelpPopup";
        private const string HOMEPANORAMA_ABOUT_POPUP = "HomePanoramaAboutPopup";
        private const string HOMEPANORAMA_RESETWARNING_POPUP = "HomePanoramaResetWarningPopup";
        private const string HOMEPANORAMA_RESET_POPUP = "HomePanoramaResetPopup";
        private const string HOMEPANORAMA_NOTSETUP_POPUP = "HomePanoramaNotSetupPopup";
        /// <summary>
        /// Unlike the other flags, this key holds the nullable IsChecked value of the "play" radio
        /// button. RestoreTombstoneExitPopup tests only that the key exists, not its value.
        /// </summary>
        private const string HOMEPANORAMA_LOCKSCREENOPTION_POPUP = "HomePanoramaResetLockscreenPopup";
        private const string HOMEPANORAMA_CHOOSESTREAMOPTION_POPUP = "HomePanoramaChooseStreamPopup";
        /// <summary>
        /// Present only while ExitPending is true, because the property setter adds or removes it.
        /// </summary>
        private const string HOMEPANORAMA_EXIT_PENDING = "HomePanoramaExitPending";
        /// <summary>
        /// These four deep-link keys are written in OnNavigatedTo during launch.
        /// InitialLaunchStateChangedEventHandler consumes them and removes them.
        /// </summary>
        private const string HOMEPANORAMA_MEDIAHUB_TITLE = "HomePanoramaMediaHubTitle";
        private const string HOMEPANORAMA_MEDIAHUB_URL = "HomePanoramaMediaHubURL";
        private const string HOMEPANORAMA_MEDIAHUB_FORMAT = "HomePanoramaMediaHubFormat";
        private const string HOMEPANORAMA_MEDIAHUB_METADATAURL = "HomePanoramaMediaHubMetadataURL";
        /// <summary>
        /// Relative image paths that HomePanorama_Loaded chooses between by theme.
        /// </summary>
        private const string HOMEPANORAMA_BACKGROUND_DARK = "/Images/panorama_dark.png";
        private const string HOMEPANORAMA_BACKGROUND_LIGHT = "/Images/panorama_light.png";
        
        /// <summary>
        /// Backing field for ExitPending. Write through the property so the state dictionary stays
        /// in step with it.
        /// </summary>
        private bool _ExitPending;
        
        /// <summary>
        /// Static, so the two stop-icon bitmaps are shared by every page instance. Refresh creates
        /// both together the first time it runs.
        /// </summary>
        private static System.Windows.Media.Imaging.BitmapImage blackStopBitmap;
        
        private static System.Windows.Media.Imaging.BitmapImage whiteStopBitmap;
        
        /// <summary>
        /// The four lists are parallel: position i in each holds the controls of recent slot i+1.
        /// They are filled in the constructor and read by UpdateRecentButtons.
        /// </summary>
        private System.Collections.Generic.List<System.Windows.Controls.Button> recentButtonList;
        
        private System.Collections.Generic.List<System.Windows.Controls.TextBlock> recentTitleList;
        
        private System.Collections.Generic.List<System.Windows.Controls.Image> recentImageList;
        
        private System.Collections.Generic.List<System.Windows.Controls.Grid> recentBackgroundList;
        
        /// <summary>
        /// Popup whose hide animation is running. SwivelHide_Completed closes it and sets this back
        /// to null, so at most one popup animates out at a time.
        /// </summary>
        private System.Windows.Controls.Primitives.Popup _hidingPopup;
        
        /// <summary>
        /// SwivelShow Storyboard
        /// </summary>
        internal System.Windows.Media.Animation.Storyboard SwivelShow;
        
        /// <summary>
        /// SwivelShowContent Storyboard
        /// </summary>
        internal System.Windows.Media.Animation.DoubleAnimationUsingKeyFrames SwivelShowContent;
        
        /// <summary>
        /// SwivelShowBackground Storyboard
        /// </summary>
        internal System.Windows.Media.Animation.DoubleAnimationUsingKeyFrames SwivelShowBackground;
        
        /// <summary>
        /// SwivelHide Storyboard
        /// </summary>
        internal System.Windows.Media.Animation.Storyboard SwivelHide;
        
        /// <summary>
        /// SwivelHideContent Storyboard
        /// </summary>
        internal System.Windows.Media.Animation.DoubleAnimationUsingKeyFrames SwivelHideContent;
        
        /// <summary>
        /// SwivelHideBackground Storyboard
        /// </summary>
        internal System.Windows.Media.Animation.DoubleAnimationUsingKeyFrames SwivelHideBackground;
        
        /// <summary>
        /// HorizontalSlideIn Storyboard
        /// </summary>
        internal System.Windows.Media.Animation.Storyboard HorizontalSlideIn;
        
        /// <summary>
        /// svAnimation Storyboard
        /// </summary>
        internal System.Windows.Media.Animation.DoubleAnimation svAnimation;
        
        /// <summary>
        /// LayoutRoot Grid
        /// </summary>
        internal System.Windows.Controls.Grid LayoutRoot;

        /// <summary>
        /// Panorama control whose ScrollValue is saved on navigation away.
        /// </summary>
        internal Microsoft.MobilePartner.Controls.Panorama.PanoramaPanel MainPanorama;

        internal System.Windows.VisualStateGroup VisualStateGroup;
        
        /// <summary>
        /// HomePanoramaTitle TextBlock
        /// </summary>
        internal System.Windows.Controls.TextBlock HomePanoramaTitle;
        
        /// <summary>
        /// PanoramaBackgroundImage Image
        /// </summary>
        internal System.Windows.Controls.Image PanoramaBackgroundImage;
        
        /// <summary>
        /// HomeSection PanoramaSection
        /// </summary>
        internal Microsoft.MobilePartner.Controls.SectionControl.PanoramaSection HomeSection;
        
        /// <summary>
        /// HomeListBox ListBox
        /// </summary>
        internal System.Windows.Controls.ListBox HomeListBox;
        
        /// <summary>
        /// Favorites ListBoxItem
        /// </summary>
        internal System.Windows.Controls.ListBoxItem Favorites;
        
        /// <summary>
        /// GenreRadio ListBoxItem
        /// </summary>
        internal System.Windows.Controls.ListBoxItem GenreRadio;
        
        /// <summary>
        /// NewsTalkSports ListBoxItem
        /// </summary>
        internal System.Windows.Controls.ListBoxItem NewsTalkSports;
        
        /// <summary>
        /// LocalRadio ListBoxItem
        /// </summary>
        internal System.Windows.Controls.ListBoxItem LocalRadio;
        
        /// <summary>
        /// PersonalRadio ListBoxItem
        /// </summary>
        internal System.Windows.Controls.ListBoxItem PersonalRadio;
        
        /// <summary>
        /// RecentlyPlayed ListBoxItem
        /// </summary>
        internal System.Windows.Controls.ListBoxItem RecentlyPlayed;
        
        /// <summary>
        /// RecentSection PanoramaSection
        /// </summary>
        internal Microsoft.MobilePartner.Controls.SectionControl.PanoramaSection RecentSection;
        
        /// <summary>
        /// RecentSectionTitle TextBlock
        /// </summary>
        internal System.Windows.Controls.TextBlock RecentSectionTitle;
        
        /// <summary>
        /// PanoramaWelcomeImage StackPanel
        /// </summary>
        internal System.Windows.Controls.StackPanel PanoramaWelcomeImage;
        
        /// <summary>
        /// RecentAlbumsPanel StackPanel
        /// </summary>
        internal System.Windows.Controls.StackPanel RecentAlbumsPanel;
        
        /// <summary>
        /// AlbumButton Button
        /// </summary>
        internal System.Windows.Controls.Button AlbumButton;
        
        /// <summary>
        /// AlbumBackgroundGrid Grid
        /// </summary>
        internal System.Windows.Controls.Grid AlbumBackgroundGrid;
        
        /// <summary>
        /// RecentAlbumArt Image
        /// </summary>
        internal System.Windows.Controls.Image RecentAlbumArt;
        
        /// <summary>
        /// Gradient rectangle that ShowStopButton and HideStopButton show and hide together with
        /// StopButton.
        /// </summary>
        internal System.Windows.Shapes.Rectangle StopGradient;

        /// <summary>
        /// Refresh sets this gradient stop to the theme background colour with zero alpha.
        /// </summary>
        internal System.Windows.Media.GradientStop StopImageGradientStop;
        
        /// <summary>
        /// StopButton Button
        /// </summary>
        internal System.Windows.Controls.Button StopButton;
        
        /// <summary>
        /// StopImage Image
        /// </summary>
        internal System.Windows.Controls.Image StopImage;
        
        /// <summary>
        /// RecentStationName TextBlock
        /// </summary>
        internal System.Windows.Controls.TextBlock RecentStationName;
        
        /// <summary>
        /// RecentButton1 Button
        /// </summary>
        internal System.Windows.Controls.Button RecentButton1;
        
        /// <summary>
        /// Recent1BackgroundGrid Grid
        /// </summary>
        internal System.Windows.Controls.Grid Recent1BackgroundGrid;
        
        /// <summary>
        /// RecentArt1 Image
        /// </summary>
        internal System.Windows.Controls.Image RecentArt1;
        
        /// <summary>
        /// RecentTitle1 TextBlock
        /// </summary>
        internal System.Windows.Controls.TextBlock RecentTitle1;
        
        /// <summary>
        /// RecentButton2 Button
        /// </summary>
        internal System.Windows.Controls.Button RecentButton2;
        
        /// <summary>
        /// Recent2BackgroundGrid Grid
        /// </summary>
        internal System.Windows.Controls.Grid Recent2BackgroundGrid;
        
        /// <summary>
        /// RecentArt2 Image
        /// </summary>
        internal System.Windows.Controls.Image RecentArt2;
        
        /// <summary>
        /// RecentTitle2 TextBlock
        /// </summary>
        internal System.Windows.Controls.TextBlock RecentTitle2;
        
        /// <summary>
        /// RecentButton3 Button
        /// </summary>
        internal System.Windows.Controls.Button RecentButton3;
        
        /// <summary>
        /// Recent3BackgroundGrid Grid
        /// </summary>
        internal System.Windows.Controls.Grid Recent3BackgroundGrid;
        
        /// <summary>
        /// RecentArt3 Image
        /// </summary>
        internal System.Windows.Controls.Image RecentArt3;
        
        /// <summary>
        /// RecentTitle3 TextBlock
        /// </summary>
        internal System.Windows.Controls.TextBlock RecentTitle3;
        
        /// <summary>
        /// RecentButton4 Button
        /// </summary>
        internal System.Windows.Controls.Button RecentButton4;
        
        /// <summary>
        /// Recent4BackgroundGrid Grid
        /// </summary>
        internal System.Windows.Controls.Grid Recent4BackgroundGrid;
        
        /// <summary>
        /// RecentArt4 Image
        /// </summary>
        internal System.Windows.Controls.Image RecentArt4;
        
        /// <summary>
        /// RecentTitle4 TextBlock
        /// </summary>
        internal System.Windows.Controls.TextBlock RecentTitle4;
        
        /// <summary>
        /// RecentButton5 Button
        /// </summary>
        internal System.Windows.Controls.Button RecentButton5;
        
        /// <summary>
        /// Recent5BackgroundGrid Grid
        /// </summary>
        internal System.Windows.Controls.Grid Recent5BackgroundGrid;
        
        /// <summary>
        /// RecentArt5 Image
        /// </summary>
        internal System.Windows.Controls.Image RecentArt5;
        
        /// <summary>
        /// RecentTitle5 TextBlock
        /// </summary>
        internal System.Windows.Controls.TextBlock RecentTitle5;
        
        /// <summary>
        /// RecentButton6 Button
        /// </summary>
        internal System.Windows.Controls.Button RecentButton6;
        
        /// <summary>
        /// Recent6BackgroundGrid Grid
        /// </summary>
        internal System.Windows.Controls.Grid Recent6BackgroundGrid;
        
        /// <summary>
        /// RecentArt6 Image
        /// </summary>
        internal System.Windows.Controls.Image RecentArt6;
        
        /// <summary>
        /// RecentTitle6 TextBlock
        /// </summary>
        internal System.Windows.Controls.TextBlock RecentTitle6;
        
        /// <summary>
        /// SettingsSection PanoramaSection
        /// </summary>
        internal Microsoft.MobilePartner.Controls.SectionControl.PanoramaSection SettingsSection;
        
        /// <summary>
        /// SettingsListBox ListBox
        /// </summary>
        internal System.Windows.Controls.ListBox SettingsListBox;
        
        /// <summary>
        /// AboutSettingsItem ListBoxItem
        /// </summary>
        internal System.Windows.Controls.ListBoxItem AboutSettingsItem;
        
        /// <summary>
        /// HelpSettingsItem ListBoxItem
        /// </summary>
        internal System.Windows.Controls.ListBoxItem HelpSettingsItem;
        
        /// <summary>
        /// SubscriptionSettingsItem ListBoxItem
        /// </summary>
        internal System.Windows.Controls.ListBoxItem SubscriptionSettingsItem;
        
        /// <summary>
        /// AutoLyrics ListBoxItem
        /// </summary>
        internal System.Windows.Controls.ListBoxItem AutoLyrics;
        
        /// <summary>
        /// ResetUnderLockScreenItem ListBoxItem
        /// </summary>
        internal System.Windows.Controls.ListBoxItem ResetUnderLockScreenItem;
        
        /// <summary>
        /// ChooseStreamItem ListBoxItem
        /// </summary>
        internal System.Windows.Controls.ListBoxItem ChooseStreamItem;
        
        /// <summary>
        /// ResetSettingsItem ListBoxItem
        /// </summary>
        internal System.Windows.Controls.ListBoxItem ResetSettingsItem;
        
        /// <summary>
        /// LoggerSettingsItem ListBoxItem
        /// </summary>
        internal System.Windows.Controls.ListBoxItem LoggerSettingsItem;
        
        /// <summary>
        /// PopupLockscreenOption Popup
        /// </summary>
        internal System.Windows.Controls.Primitives.Popup PopupLockscreenOption;
        
        /// <summary>
        /// GridLockscreenOptionBody Grid
        /// </summary>
        internal System.Windows.Controls.Grid GridLockscreenOptionBody;
        
        /// <summary>
        /// PopupLockscreenOptionBackground Grid
        /// </summary>
        internal System.Windows.Controls.Grid PopupLockscreenOptionBackground;
        
        /// <summary>
        /// PopupLockscreenOptionContent StackPanel
        /// </summary>
        internal System.Windows.Controls.StackPanel PopupLockscreenOptionContent;
        
        /// <summary>
        /// LockscreenOption TextBlock
        /// </summary>
        internal System.Windows.Controls.TextBlock LockscreenOption;
        
        /// <summary>
        /// LockscreenPlay RadioButton
        /// </summary>
        internal System.Windows.Controls.RadioButton LockscreenPlay;
        
        /// <summary>
        /// LockscreenDontPlay RadioButton
        /// </summary>
        internal System.Windows.Controls.RadioButton LockscreenDontPlay;
        
        /// <summary>
        /// LockscreenOptionOKButton Button
        /// </summary>
        internal System.Windows.Controls.Button LockscreenOptionOKButton;
        
        /// <summary>
        /// PopupAutoLyricsOption Popup
        /// </summary>
        internal System.Windows.Controls.Primitives.Popup PopupAutoLyricsOption;
        
        /// <summary>
        /// AutoLyricsOptionBody Grid
        /// </summary>
        internal System.Windows.Controls.Grid AutoLyricsOptionBody;
        
        /// <summary>
        /// PopupAutoLyricsOptionBackground Grid
        /// </summary>
        internal System.Windows.Controls.Grid PopupAutoLyricsOptionBackground;
        
        /// <summary>
        /// PopupAutoLyricsOptionContent StackPanel
        /// </summary>
        internal System.Windows.Controls.StackPanel PopupAutoLyricsOptionContent;
        
        /// <summary>
        /// AutoLyricsOption TextBlock
        /// </summary>
        internal System.Windows.Controls.TextBlock AutoLyricsOption;
        
        /// <summary>
        /// AutoLyricsCheckbox CheckBox
        /// </summary>
        internal System.Windows.Controls.CheckBox AutoLyricsCheckbox;
        
        /// <summary>
        /// AutoLyricsOptionOKButton Button
        /// </summary>
        internal System.Windows.Controls.Button AutoLyricsOptionOKButton;
        
        /// <summary>
        /// PopupChooseStream Popup
        /// </summary>
        internal System.Windows.Controls.Primitives.Popup PopupChooseStream;
        
        /// <summary>
        /// PopipChooseStreamBody Grid
        /// </summary>
        internal System.Windows.Controls.Grid PopipChooseStreamBody;
        
        /// <summary>
        /// PopupChooseStreamBackground Grid
        /// </summary>
        internal System.Windows.Controls.Grid PopupChooseStreamBackground;
        
        /// <summary>
        /// PopupChooseStreamContent StackPanel
        /// </summary>
        internal System.Windows.Controls.StackPanel PopupChooseStreamContent;
        
        /// <summary>
        /// ChooseStreamLow RadioButton
        /// </summary>
        internal System.Windows.Controls.RadioButton ChooseStreamLow;
        
        /// <summary>
        /// ChooseStreamHigh RadioButton
        /// </summary>
        internal System.Windows.Controls.RadioButton ChooseStreamHigh;
        
        /// <summary>
        /// ChooseStreamOKButton Button
        /// </summary>
        internal System.Windows.Controls.Button ChooseStreamOKButton;
        
        /// <summary>
        /// Makes InitializeComponent load the markup and look up the named elements only once per
        /// instance.
        /// </summary>
        private bool _contentLoaded;
        
        /// <summary>
        /// Reading returns the field. Setting true stores a flag in the transient app state, and
        /// setting false removes it, so after tombstoning the flag's presence alone shows an exit
        /// was pending.
        /// </summary>
        private bool ExitPending {
            get {
                return _ExitPending;
            }
            set {
                _ExitPending = value;
                if (_ExitPending) {
                    Microsoft.Phone.Shell.PhoneApplicationService.Current.State[HOMEPANORAMA_EXIT_PENDING] = true;
                } else {
                    Microsoft.Phone.Shell.PhoneApplicationService.Current.State.Remove(HOMEPANORAMA_EXIT_PENDING);
                }
            }
        }
        
        /// <summary>
        /// InitializeComponent must run first, because it assigns the named fields that the slot
        /// lists capture. HideStopButton only queues its work on the dispatcher, so the stop button
        /// is hidden after the constructor returns.
        /// </summary>
        public HomePanorama() {
            InitializeComponent();
            HideStopButton();
            recentButtonList = new System.Collections.Generic.List<System.Windows.Controls.Button> { RecentButton1, RecentButton2, RecentButton3, RecentButton4, RecentButton5, RecentButton6 };
            recentTitleList = new System.Collections.Generic.List<System.Windows.Controls.TextBlock> { RecentTitle1, RecentTitle2, RecentTitle3, RecentTitle4, RecentTitle5, RecentTitle6 };
            recentImageList = new System.Collections.Generic.List<System.Windows.Controls.Image> { RecentArt1, RecentArt2, RecentArt3, RecentArt4, RecentArt5, RecentArt6 };
            recentBackgroundList = new System.Collections.Generic.List<System.Windows.Controls.Grid> { Recent1BackgroundGrid, Recent2BackgroundGrid, Recent3BackgroundGrid, Recent4BackgroundGrid, Recent5BackgroundGrid, Recent6BackgroundGrid };
        }
        
        /// <summary>
        /// Reacts to any property change on the player controller, whatever the property name, by
        /// re-reading IsActive. The show and hide helpers marshal to the UI thread, so this can be
        /// raised from another thread.
        /// </summary>
        private void PC_PropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e) {
            if (BaseRadioApplication.PC.IsActive) {
                ShowStopButton();
            } else {
                HideStopButton();
            }
        }
        
        /// <summary>
        /// Because of the Conditional attribute, calls to this method are compiled only when DEBUG
        /// is defined. It shows the logger settings item and turns on the frame-rate counter.
        /// </summary>
        [System.Diagnostics.Conditional("DEBUG")]
        private void ShowDebugElements() {
            LoggerSettingsItem.Visibility = System.Windows.Visibility.Visible;
            System.Windows.Application.Current.Host.Settings.EnableFrameRateCounter = true;
        }
        
        /// <summary>
        /// Restores or initialises the page on every arrival. Order matters: a pending exit stops
        /// all other work, a first launch defers Refresh until launch data is ready, and otherwise
        /// the page refreshes and slides in at the saved scroll position.
        /// </summary>
        protected override void OnNavigatedTo(System.Windows.Navigation.NavigationEventArgs e) {
            base.OnNavigatedTo(e);
            // True means a pending exit was restored. The page then returns without refreshing or
            // animating.
            if (RestoreTombstoneExitPopup()) {
                return;
            }
            System.Collections.Generic.IDictionary<string, object> state = Microsoft.Phone.Shell.PhoneApplicationService.Current.State;
            // On first launch the page is not refreshed here. HorizontalSlideIn_Completed starts
            // the launch controller, and its COMPLETE callback does the refresh.
            if (BaseRadioApplication.IsLaunching) {
                System.Collections.Generic.IDictionary<string, string> query = this.NavigationContext.QueryString;
                // A MediaHubURL query value is kept only when it matches an item in the recently
                // played list. Otherwise nothing is stored and the launch continues normally.
                if (query.ContainsKey("MediaHubURL")) {
                    string mediaHubUrl = query["MediaHubURL"];
                    RadioMenuItem item = BaseRadioApplication.GetFromRecentlyPlayed(mediaHubUrl);
                    if (item != null) {
                        state[HOMEPANORAMA_MEDIAHUB_URL] = mediaHubUrl;
                        state[HOMEPANORAMA_MEDIAHUB_TITLE] = item.title;
                        state[HOMEPANORAMA_MEDIAHUB_FORMAT] = item.formattype;
                        state[HOMEPANORAMA_MEDIAHUB_METADATAURL] = item.metadataurl;
                    }
                }
                // The slide-in still runs, and its Completed handler is what activates the launch
                // controller.
                HorizontalSlideIn.Begin();
                return;
            }
            Refresh();
            double scrollValue;
            // GoHome is consumed once: it forces the first section (offset 0) and is cleared so
            // later returns use the saved offset.
            if (BaseRadioApplication.GoHome) {
                BaseRadioApplication.GoHome = false;
                scrollValue = 0d;
            } else {
                scrollValue = BaseRadioApplication.TryGetValue<double>(state, HOMEPANORAMA_SCROLLVALUE, 0d);
            }
            // Slides in from 600 units before the target. For example, a saved offset of 1200
            // animates from 600 to 1200, and offset 0 animates from -600 to 0.
            svAnimation.From = scrollValue - 600d;
            svAnimation.To = scrollValue;
            HorizontalSlideIn.Begin();
        }
        
        /// <summary>
        /// Rebinds the page to the player controller and rebuilds the current-station area, the
        /// section title, the stop button and the six recent slots. It then hides the busy
        /// indicator.
        /// </summary>
        private void Refresh() {
            this.DataContext = BaseRadioApplication.PC;
            BaseRadioApplication.PC.PropertyChanged += new System.ComponentModel.PropertyChangedEventHandler(PC_PropertyChanged);
            // Only the black bitmap is tested, which is enough because both bitmaps are always
            // created in the same block.
            if (blackStopBitmap == null) {
                whiteStopBitmap = new System.Windows.Media.Imaging.BitmapImage();
                whiteStopBitmap.UriSource = new System.Uri("../Images/appbar.stop.png", System.UriKind.Relative);
                blackStopBitmap = new System.Windows.Media.Imaging.BitmapImage();
                blackStopBitmap.UriSource = new System.Uri("../Images/appbar.stop.black.png", System.UriKind.Relative);
            }
            // Color is a struct, so setting A changes only this local copy, which is then assigned
            // to the gradient stop.
            System.Windows.Media.Color transparentBackground = (System.Windows.Media.Color)Platform.PropertiesManager.GetProperty("PhoneBackgroundColor");
            transparentBackground.A = 0;
            StopImageGradientStop.Color = transparentBackground;
            // The white icon is used on the dark theme and the black one on the light theme.
            StopImage.Source = BaseRadioApplication.DarkThemeUI ? whiteStopBitmap : blackStopBitmap;
            BaseRadioApplication.SetPlaneProjectionRotationX(RecentSectionTitle, 0d);
            BaseRadioControllers.Controller.BasePlayerController player = BaseRadioApplication.PC;
            // An empty station URL means nothing has been played. The page then shows the welcome
            // panel, hides the album area and recent panel, and sets placeholder station text on
            // the controller.
            if (string.IsNullOrEmpty(player.CurrentStationURL)) {
                PanoramaWelcomeImage.Visibility = System.Windows.Visibility.Visible;
                AlbumBackgroundGrid.Opacity = 0d;
                RecentAlbumsPanel.Visibility = System.Windows.Visibility.Collapsed;
                player.CurrentStation = "Welcome to Skywave Tunes";
                RecentSectionTitle.Text = "welcome";
            } else {
                PanoramaWelcomeImage.Visibility = System.Windows.Visibility.Collapsed;
                // Re-enables the album button, because AlbumArt_Click may have disabled and dimmed
                // it.
                AlbumBackgroundGrid.Opacity = 1d;
                AlbumButton.IsEnabled = true;
                AlbumButton.Opacity = 1d;
                RecentAlbumsPanel.Visibility = System.Windows.Visibility.Visible;
                // The section title and the stop button follow whether the player is currently
                // active.
                if (player.IsActive) {
                    RecentSectionTitle.Text = "now playing";
                    ShowStopButton();
                } else {
                    RecentSectionTitle.Text = "recently played";
                    HideStopButton();
                }
            }
            // Forces the title and recent section back to full opacity.
            HomePanoramaTitle.Opacity = 1d;
            RecentSection.Opacity = 1d;
            UpdateRecentButtons();
            BaseRadioApplication.HideBusy();
        }
        
        /// <summary>
        /// Copies the selected index and then clears the selection, so the same item can be tapped
        /// again. Clearing raises this event again with -1, which the guard below ignores.
        /// </summary>
        private void Settings_SelectionChanged(object sender, System.Windows.Controls.SelectionChangedEventArgs e) {
            int selectedIndex = SettingsListBox.SelectedIndex;
            SettingsListBox.SelectedIndex = -1;
            if (selectedIndex < 0) {
                return;
            }
            System.Windows.Controls.ListBoxItem item = SettingsListBox.Items[selectedIndex] as System.Windows.Controls.ListBoxItem;
            if (item == null) {
                return;
            }
            // Dispatches on the item's x:Name. A name not listed here does nothing.
            switch (item.Name) {
                case "AboutSettingsItem":
                    Display_About();
                    break;
                case "HelpSettingsItem":
                    Display_Help();
                    break;
                case "SubscriptionSettingsItem":
                    Display_Subscription();
                    break;
                case "AutoLyrics":
                    Display_AutoLyricsOption();
                    break;
                case "ResetUnderLockScreenItem":
                    Display_LockscreenOption();
                    break;
                case "ChooseStreamItem":
                    Display_ChooseStreamOption();
                    break;
                case "ResetSettingsItem":
                    Display_Reset_Warning();
                    break;
                case "LoggerSettingsItem":
                    Display_Logger();
                    break;
            }
        }
        
        private void Display_Logger() {
            BaseRadioApplication.DisplayPage(new System.Uri("/BaseRadioControllers;component/Pages/LogPage.xaml", System.UriKind.Relative));
        }
        
        private void Display_About() {
            string version = Platform.Platform.Version;
            Logger.Log.Logger.Log("the Version is " + version);
            string[] versionParts = version.Split(new string[] { "." }, System.StringSplitOptions.None);
            string serverUrl = Platform.PropertiesManager.GetProperty("radio_server_url") as string;
            string debugSuffix = "";
            // serverUrl must be non-null here. When it contains the marker text, a newline and
            // suffix are passed as placeholder {4}. Otherwise {4} becomes an empty string.
            if (serverUrl.Contains("skywavebeta")) {
                debugSuffix = "\nDEBUG.BUILD";
            }
            // Joins five resource strings into one format template, separated by blank lines.
            string template = Platform.PropertiesManager.GetProperty("AboutText") as string
                + "\n\n" + Platform.PropertiesManager.GetProperty("VersionTemplate")
                + "\n\n" + Platform.PropertiesManager.GetProperty("EULALink")
                + "\n \n" + Platform.PropertiesManager.GetProperty("PrivacyLink")
                + "\n\n" + Platform.PropertiesManager.GetProperty("CopyrightText");
            BaseRadioApplication.DisplayAlert(new Mirovia.Controller.Alerts.Alert {
                LeftButtonText = "OK",
                LeftButtonHandler = new System.Windows.RoutedEventHandler(Close_Alert),
                RightButtonText = null,
                RightButtonHandler = null,
                Message = string.Format(template, versionParts[0], versionParts[1], versionParts[2], versionParts[3], debugSuffix),
                Title = "About Skywave Tunes"
            });
            // Marks the About alert as open so it can be shown again after tombstoning.
            // Close_Alert clears the flag.
            Microsoft.Phone.Shell.PhoneApplicationService.Current.State[HOMEPANORAMA_ABOUT_POPUP] = true;
        }
        
        private void Display_Help() {
            BaseRadioApplication.DisplayAlert(new Mirovia.Controller.Alerts.Alert {
                LeftButtonText = "OK",
                LeftButtonHandler = new System.Windows.RoutedEventHandler(Close_Alert),
                RightButtonText = null,
                RightButtonHandler = null,
                Message = Platform.PropertiesManager.GetProperty("HelpText") as string,
                Title = "Skywave Tunes"
            });
            Microsoft.Phone.Shell.PhoneApplicationService.Current.State[HOMEPANORAMA_HELP_POPUP] = true;
        }
        
        /// <summary>
        /// The popup opens only if it is closed. The checkbox is then set from the stored setting
        /// each time it opens.
        /// </summary>
        private void Display_AutoLyricsOption() {
            if (!PopupAutoLyricsOption.IsOpen) {
                BeginSwivelShow(PopupAutoLyricsOption);
                AutoLyricsCheckbox.IsChecked = BaseRadioApplication.AutoLyricsDisplay;
            }
        }
        
        /// <summary>
        /// OK moves on to the actual reset in Display_Reset, and Cancel just closes the alert. The
        /// flag records that the warning is showing.
        /// </summary>
        private void Display_Reset_Warning() {
            BaseRadioApplication.DisplayAlert(new Mirovia.Controller.Alerts.Alert {
                LeftButtonText = "OK",
                LeftButtonHandler = new System.Windows.RoutedEventHandler(Display_Reset),
                RightButtonText = "Cancel",
                RightButtonHandler = new System.Windows.RoutedEventHandler(Close_Alert),
                Message = Platform.PropertiesManager.GetProperty("ResetWarningText") as string,
                Title = "Reset Settings"
            });
            Microsoft.Phone.Shell.PhoneApplicationService.Current.State[HOMEPANORAMA_RESETWARNING_POPUP] = true;
        }
        
        /// <summary>
        /// Shared OK/Cancel handler: closes the current alert and clears the popup flags, so
        /// nothing is reopened after tombstoning.
        /// </summary>
        private void Close_Alert(object sender, System.Windows.RoutedEventArgs args) {
            BaseRadioApplication.HideAlert();
            ResetTombstonePopups();
        }
        
        /// <summary>
        /// Rebuilds the exit-related state after tombstoning and returns the ExitPending result
        /// that OnNavigatedTo checks. The exit flag is restored on its own. Then at most one screen
        /// is reshown, in this priority: EULA launch state, reset alert, not-set-up alert,
        /// lock-screen popup.
        /// </summary>
        private bool RestoreTombstoneExitPopup() {
            System.Collections.Generic.IDictionary<string, object> state = Microsoft.Phone.Shell.PhoneApplicationService.Current.State;
            if (BaseRadioApplication.TryGetValue<bool>(state, HOMEPANORAMA_EXIT_PENDING, false)) {
                ExitPending = true;
            }
            if (BaseRadioApplication.GetLaunchDataController().LaunchState == BaseRadioControllers.Controller.BaseRadioLaunchDataController.LaunchStates.EULA) {
                BaseRadioApplication.GetLaunchDataController().Activate();
            } else if (BaseRadioApplication.TryGetValue<bool>(state, HOMEPANORAMA_RESET_POPUP, false)) {
                // Calling Display_Reset here also runs BaseRadioApplication.Reset again, and it
                // sets ExitPending to true.
                Display_Reset(null, null);
            } else if (BaseRadioApplication.TryGetValue<bool>(state, HOMEPANORAMA_NOTSETUP_POPUP, false)) {
                BaseRadioApplication.GetLaunchDataController().DisplayNotSetupAlert();
            } else if (state.ContainsKey(HOMEPANORAMA_LOCKSCREENOPTION_POPUP)) {
                Display_LockscreenOption();
            }
            return ExitPending;
        }
        
        /// <summary>
        /// Reopens at most one informational alert, checking reset warning, then help, then about.
        /// </summary>
        private void RestoreTombstonePopup() {
            System.Collections.Generic.IDictionary<string, object> state = Microsoft.Phone.Shell.PhoneApplicationService.Current.State;
            if (BaseRadioApplication.TryGetValue<bool>(state, HOMEPANORAMA_RESETWARNING_POPUP, false)) {
                Display_Reset_Warning();
            } else if (BaseRadioApplication.TryGetValue<bool>(state, HOMEPANORAMA_HELP_POPUP, false)) {
                Display_Help();
            } else if (BaseRadioApplication.TryGetValue<bool>(state, HOMEPANORAMA_ABOUT_POPUP, false)) {
                Display_About();
            }
        }
        
        /// <summary>
        /// Removes the five alert and popup flags. The not-set-up flag, the exit flag, the scroll
        /// offset and the deep-link keys are left in place.
        /// </summary>
        private void ResetTombstonePopups() {
            System.Collections.Generic.IDictionary<string, object> state = Microsoft.Phone.Shell.PhoneApplicationService.Current.State;
            state.Remove(HOMEPANORAMA_HELP_POPUP);
            state.Remove(HOMEPANORAMA_ABOUT_POPUP);
            state.Remove(HOMEPANORAMA_RESETWARNING_POPUP);
            state.Remove(HOMEPANORAMA_RESET_POPUP);
            state.Remove(HOMEPANORAMA_LOCKSCREENOPTION_POPUP);
        }
        
        /// <summary>
        /// Sets ExitPending before anything else so that a back press can leave the app. It
        /// replaces any open alert with a buttonless message, resets the application, and flags the
        /// reset alert so RestoreTombstoneExitPopup can show it again.
        /// </summary>
        private void Display_Reset(object sender, System.Windows.RoutedEventArgs args) {
            ExitPending = true;
            BaseRadioApplication.HideAlert();
            BaseRadioApplication.DisplayAlert(new Mirovia.Controller.Alerts.Alert {
                LeftButtonHandler = null,
                RightButtonHandler = null,
                Message = Platform.PropertiesManager.GetProperty("ResetText") as string,
                Title = "Skywave Tunes Reset"
            });
            BaseRadioApplication.Reset();
            Microsoft.Phone.Shell.PhoneApplicationService.Current.State[HOMEPANORAMA_RESET_POPUP] = true;
        }
        
        /// <summary>
        /// Builds a web URL from the configured subscription root id and opens it as a menu in the
        /// station list page.
        /// </summary>
        private void Display_Subscription() {
            string url = Mirovia.Controller.Menu.RadioMenuController.generateWebURL(Platform.PropertiesManager.GetProperty("mirovia_root_id_subscription") as string);
            StationListPage.OpenStationListPage(BaseRadioApplication.MiroviaAction.OPENMENU, "Subscription Info", url);
        }
        
        /// <summary>
        /// Attached as the launch-state listener in HorizontalSlideIn_Completed. It does nothing
        /// until the state is COMPLETE.
        /// </summary>
        private void InitialLaunchStateChangedEventHandler() {
            if (BaseRadioApplication.GetLaunchDataController().LaunchState != BaseRadioControllers.Controller.BaseRadioLaunchDataController.LaunchStates.COMPLETE) {
                return;
            }
            BaseRadioApplication.HideBusy();
            System.Collections.Generic.IDictionary<string, object> state = Microsoft.Phone.Shell.PhoneApplicationService.Current.State;
            string title = BaseRadioApplication.TryGetValue<string>(state, HOMEPANORAMA_MEDIAHUB_TITLE, null);
            string url = BaseRadioApplication.TryGetValue<string>(state, HOMEPANORAMA_MEDIAHUB_URL, null);
            string format = BaseRadioApplication.TryGetValue<string>(state, HOMEPANORAMA_MEDIAHUB_FORMAT, null);
            string metadataUrl = BaseRadioApplication.TryGetValue<string>(state, HOMEPANORAMA_MEDIAHUB_METADATAURL, null);
            // A deep link needs both a URL and a title. Format and metadata URL may be null. The
            // keys are removed after the player opens, so a later completion or return does not
            // open it again, and Refresh is skipped in that case.
            if (!string.IsNullOrEmpty(url) && !string.IsNullOrEmpty(title)) {
                PlayerPage.OpenPlayerPage(BaseRadioApplication.MiroviaAction.PLAYGENRE, url, title, format, metadataUrl, null, null);
                state.Remove(HOMEPANORAMA_MEDIAHUB_TITLE);
                state.Remove(HOMEPANORAMA_MEDIAHUB_URL);
                state.Remove(HOMEPANORAMA_MEDIAHUB_FORMAT);
                state.Remove(HOMEPANORAMA_MEDIAHUB_METADATAURL);
                return;
            }
            Refresh();
        }
        
        /// <summary>
        /// Both stop-button helpers queue their change on the UI dispatcher instead of applying it
        /// at once. The gradient and the button are always switched together.
        /// </summary>
        public void ShowStopButton() {
            System.Windows.Deployment.Current.Dispatcher.BeginInvoke(() => {
                StopGradient.Visibility = System.Windows.Visibility.Visible;
                StopButton.Visibility = System.Windows.Visibility.Visible;
            });
        }
        
        public void HideStopButton() {
            System.Windows.Deployment.Current.Dispatcher.BeginInvoke(() => {
                StopGradient.Visibility = System.Windows.Visibility.Collapsed;
                StopButton.Visibility = System.Windows.Visibility.Collapsed;
            });
        }
        
        /// <summary>
        /// Tapping the current-station art does nothing when no station URL is set.
        /// </summary>
        private void AlbumArt_Click(object sender, System.Windows.RoutedEventArgs e) {
            BaseRadioControllers.Controller.BasePlayerController player = BaseRadioApplication.PC;
            if (string.IsNullOrEmpty(player.CurrentStationURL)) {
                return;
            }
            // When the current metadata URL contains the marked source parameter, which is checked
            // without regard to case, the user is notified. The album button is then disabled,
            // dimmed to 0.3 and its caption cleared, instead of opening the player.
            if (player.CurrentStationMetaDataURL != null && player.CurrentStationMetaDataURL.ToLower().Contains("src=clearchannel")) {
                BaseRadioApplication.Display_ClearChannelRemoved(false);
                AlbumButton.IsEnabled = false;
                RecentStationName.Text = "";
                AlbumButton.Opacity = 0.3;
                return;
            }
            // Opens the player page with no station details.
            PlayerPage.OpenPlayerPage(BaseRadioApplication.MiroviaAction.PLAYGENRE, null, null, null, null, null, null);
        }
        
        /// <summary>
        /// Handles back in priority order: any open option popup closes with its animation, then an
        /// open busy indicator, then an open alert. After that, a missing device ID shows the
        /// not-set-up alert. Each of these cancels the navigation except the cases that let back
        /// through.
        /// </summary>
        private void OnBackKeyPress(object sender, System.ComponentModel.CancelEventArgs e) {
            if (PopupAutoLyricsOption.IsOpen) {
                HidePopup(PopupAutoLyricsOption);
                e.Cancel = true;
                return;
            }
            if (PopupLockscreenOption.IsOpen) {
                HidePopup(PopupLockscreenOption);
                e.Cancel = true;
                return;
            }
            if (PopupChooseStream.IsOpen) {
                HidePopup(PopupChooseStream);
                e.Cancel = true;
                return;
            }
            if (BaseRadioApplication.IsBusyOpen()) {
                BaseRadioApplication.HideBusy();
                e.Cancel = true;
                return;
            }
            // An open alert normally just closes. During the data-warning launch state, after a
            // declined data warning, with a forced server-upgrade alert, or while an exit is
            // pending, back is let through and navigation proceeds.
            if (BaseRadioApplication.IsPopupOpen()) {
                BaseRadioControllers.Controller.BaseRadioLaunchDataController launchController = BaseRadioApplication.GetLaunchDataController();
                if (launchController.LaunchState == BaseRadioControllers.Controller.BaseRadioLaunchDataController.LaunchStates.DATAWARNING
                    || launchController.DeclinedDataWarning()
                    || launchController.mIsServerUpgradeAlertForced
                    || ExitPending) {
                    e.Cancel = false;
                    return;
                }
                BaseRadioApplication.HideAlert();
                e.Cancel = true;
                return;
            }
            // A null ID leaves the user on this page behind the not-set-up alert. ExitPending is
            // set, and a flag is stored so RestoreTombstoneExitPopup can reshow the alert.
            if (Platform.Platform.MiroViaID == null) {
                BaseRadioApplication.GetLaunchDataController().DisplayNotSetupAlert();
                ExitPending = true;
                e.Cancel = true;
                Microsoft.Phone.Shell.PhoneApplicationService.Current.State[HOMEPANORAMA_NOTSETUP_POPUP] = true;
                return;
            }
            e.Cancel = false;
        }
        
        /// <summary>
        /// Stops playback and switches the section straight to its idle look, without waiting for
        /// the controller's property change.
        /// </summary>
        private void StopButton_Click(object sender, System.Windows.RoutedEventArgs e) {
            BaseRadioApplication.PC.Stop();
            HideStopButton();
            RecentSectionTitle.Text = "recently played";
        }
        
        /// <summary>
        /// Shows the busy indicator when the network type is unknown. Every departure saves the
        /// panorama offset that OnNavigatedTo restores.
        /// </summary>
        protected override void OnNavigatingFrom(System.Windows.Navigation.NavigatingCancelEventArgs e) {
            if (Platform.Platform.CurrentNetworkType == Microsoft.Phone.Net.NetworkInformation.NetworkInterfaceType.Unknown) {
                BaseRadioApplication.DisplayBusy();
            }
            base.OnNavigatingFrom(e);
            Microsoft.Phone.Shell.PhoneApplicationService.Current.State[HOMEPANORAMA_SCROLLVALUE] = MainPanorama.ScrollValue;
        }
        
        /// <summary>
        /// Uses the same select-then-clear pattern as Settings_SelectionChanged.
        /// </summary>
        private void HomeListBox_SelectionChanged(object sender, System.Windows.Controls.SelectionChangedEventArgs e) {
            int selectedIndex = HomeListBox.SelectedIndex;
            HomeListBox.SelectedIndex = -1;
            if (selectedIndex < 0) {
                return;
            }
            System.Windows.Controls.ListBoxItem item = HomeListBox.Items[selectedIndex] as System.Windows.Controls.ListBoxItem;
            if (item == null) {
                return;
            }
            string name = item.Name;
            // The FMRadio item is ignored. Any other named item is passed as the select query, for
            // example GenreRadio gives ...RadioPivotPage.xaml?select=GenreRadio.
            if (name == "FMRadio") {
                return;
            }
            if (!string.IsNullOrEmpty(name)) {
                this.NavigationService.Navigate(new System.Uri("/BaseRadioControllers;component/Pages/RadioPivotPage.xaml?select=" + name, System.UriKind.Relative));
            }
        }
        
        /// <summary>
        /// The clicked button's Tag carries the RadioMenuItem that UpdateRecentButtons placed
        /// there. A source that is not a button, or a missing Tag, is ignored.
        /// </summary>
        private void RecentArt_Click(object sender, System.Windows.RoutedEventArgs e) {
            System.Windows.Controls.Button button = e.OriginalSource as System.Windows.Controls.Button;
            if (button == null) {
                return;
            }
            RadioMenuItem item = button.Tag as RadioMenuItem;
            if (item == null) {
                return;
            }
            // Items whose metadata URL has the marked source parameter are removed from the
            // recently played list instead of played. The slots are then rebuilt, so the remaining
            // items shift into earlier slots.
            if (item.metadataurl != null && item.metadataurl.ToLower().Contains("src=clearchannel")) {
                BaseRadioApplication.Display_ClearChannelRemoved(false);
                BaseRadioApplication.RemoveFromRecentlyPlayed(item);
                UpdateRecentButtons();
                return;
            }
            PlayerPage.OpenPlayerPage(item.action, item.uri, item.title, item.formattype, item.metadataurl, item.contenttype, item.radioStreams);
        }
        
        /// <summary>
        /// Fills the six slots from the recently played list. Slot k (1 to 6) shows list entry k,
        /// so entry 0 is never placed in a slot. For example, with 4 entries, slots 1 to 3 show
        /// entries 1 to 3 and slots 4 to 6 are disabled and dimmed.
        /// </summary>
        private void UpdateRecentButtons() {
            System.Collections.Generic.List<RadioMenuItem> recentItems = BaseRadioApplication.RecentlyPlayed_Controller.MenuItemList;
            for (int index = 1; index <= 6; index++) {
                System.Windows.Controls.Button button = recentButtonList[index - 1];
                System.Windows.Controls.TextBlock title = recentTitleList[index - 1];
                System.Windows.Controls.Grid background = recentBackgroundList[index - 1];
                System.Windows.Controls.Image image = recentImageList[index - 1];
                if (index < recentItems.Count) {
                    button.IsEnabled = true;
                    RadioMenuItem item = recentItems[index];
                    button.Tag = item;
                    // Rewrites the size parameters of the cover URL in the stored item itself. For
                    // example, "img?w=300&h=300" becomes "img?w=120&h=120". Regex.Replace throws
                    // if cover is null.
                    item.cover = System.Text.RegularExpressions.Regex.Replace(item.cover, "w=\\d+&h=\\d+", "w=120&h=120");
                    image.Source = new System.Windows.Media.Imaging.BitmapImage(new System.Uri(item.cover, System.UriKind.RelativeOrAbsolute));
                    button.Opacity = 1d;
                    title.Text = item.title;
                    background.Opacity = 1d;
                } else {
                    // An empty slot is disabled, dimmed to 0.3 and has its title cleared. Its Tag,
                    // image and background opacity keep their earlier values.
                    if (button.IsEnabled) {
                        button.IsEnabled = false;
                    }
                    button.Opacity = 0.3;
                    title.Text = "";
                }
            }
        }
        
        /// <summary>
        /// Runs after every slide-in but acts only during the first launch while launch data is
        /// incomplete. IsLaunching is cleared, so this happens once. The handler is attached before
        /// Activate, so a state change raised during activation is still received.
        /// </summary>
        private void HorizontalSlideIn_Completed(object sender, System.EventArgs e) {
            BaseRadioControllers.Controller.BaseRadioLaunchDataController launchController = BaseRadioApplication.GetLaunchDataController();
            if (BaseRadioApplication.IsLaunching && launchController.LaunchState != BaseRadioControllers.Controller.BaseRadioLaunchDataController.LaunchStates.COMPLETE) {
                BaseRadioApplication.IsLaunching = false;
                launchController.LaunchStateChanged += new BaseRadioControllers.Controller.DelegateLaunchStateChanged(InitialLaunchStateChangedEventHandler);
                launchController.Activate();
            }
        }
        
        /// <summary>
        /// The radio buttons are set from the stored setting only when the popup opens. The state
        /// key is written on every call, including when the popup is already open, which keeps
        /// RestoreTombstoneExitPopup able to find it.
        /// </summary>
        private void Display_LockscreenOption() {
            if (!PopupLockscreenOption.IsOpen) {
                BeginSwivelShow(PopupLockscreenOption);
                if (BaseRadioApplication.PlayUnderLockScreen) {
                    LockscreenPlay.IsChecked = true;
                } else {
                    LockscreenDontPlay.IsChecked = true;
                }
            }
            Microsoft.Phone.Shell.PhoneApplicationService.Current.State[HOMEPANORAMA_LOCKSCREENOPTION_POPUP] = LockscreenPlay.IsChecked;
        }
        
        /// <summary>
        /// Sets HIGH or LOW from the stored quality. Any other quality value leaves both radio
        /// buttons unchanged.
        /// </summary>
        private void Display_ChooseStreamOption() {
            if (PopupChooseStream.IsOpen) {
                return;
            }
            BeginSwivelShow(PopupChooseStream);
            if (BaseRadioApplication.StreamQuality == BaseRadioApplication.StreamQualityType.HIGH) {
                ChooseStreamHigh.IsChecked = true;
            } else if (BaseRadioApplication.StreamQuality == BaseRadioApplication.StreamQualityType.LOW) {
                ChooseStreamLow.IsChecked = true;
            }
        }
        
        /// <summary>
        /// Completion of the shared hide storyboard. Only now is the popup started by HidePopup
        /// actually closed.
        /// </summary>
        private void SwivelHide_Completed(object sender, System.EventArgs e) {
            if (_hidingPopup != null) {
                _hidingPopup.IsOpen = false;
                _hidingPopup = null;
            }
        }
        
        /// <summary>
        /// The setting is saved when OK is pressed. A null IsChecked counts as false.
        /// </summary>
        private void LockscreenOptionOKButton_Click(object sender, System.Windows.RoutedEventArgs e) {
            HidePopup(PopupLockscreenOption);
            BaseRadioApplication.PlayUnderLockScreen = LockscreenPlay.IsChecked == true;
        }
        
        /// <summary>
        /// Both Checked handlers keep the lock-screen state key matched to the current choice while
        /// the popup is open.
        /// </summary>
        private void LockscreenPlay_Checked(object sender, System.Windows.RoutedEventArgs e) {
            Microsoft.Phone.Shell.PhoneApplicationService.Current.State[HOMEPANORAMA_LOCKSCREENOPTION_POPUP] = true;
        }
        
        private void LockscreenDontPlay_Checked(object sender, System.Windows.RoutedEventArgs e) {
            Microsoft.Phone.Shell.PhoneApplicationService.Current.State[HOMEPANORAMA_LOCKSCREENOPTION_POPUP] = false;
        }
        
        /// <summary>
        /// Picks the dark or light panorama background from the theme whenever the page loads.
        /// </summary>
        private void HomePanorama_Loaded(object sender, System.Windows.RoutedEventArgs e) {
            string background = BaseRadioApplication.DarkThemeUI ? HOMEPANORAMA_BACKGROUND_DARK : HOMEPANORAMA_BACKGROUND_LIGHT;
            PanoramaBackgroundImage.Source = new System.Windows.Media.Imaging.BitmapImage(new System.Uri(background, System.UriKind.Relative));
        }
        
        /// <summary>
        /// IsChecked.Value requires a non-null value, so the checkbox must stay two-state. The
        /// setting changes at once, and OK only closes the popup.
        /// </summary>
        private void AutoLyricsCheckbox_Click(object sender, System.Windows.RoutedEventArgs e) {
            BaseRadioApplication.AutoLyricsDisplay = AutoLyricsCheckbox.IsChecked.Value;
        }
        
        private void AutoLyricsOptionOKButton_Click(object sender, System.Windows.RoutedEventArgs e) {
            HidePopup(PopupAutoLyricsOption);
        }
        
        private void ChooseStreamOKButton_Click(object sender, System.Windows.RoutedEventArgs e) {
            HidePopup(PopupChooseStream);
        }
        
        /// <summary>
        /// The quality setting changes as soon as a radio button is clicked. The OK button only
        /// hides the popup.
        /// </summary>
        private void ChooseStreamHigh_Click(object sender, System.Windows.RoutedEventArgs e) {
            BaseRadioApplication.StreamQuality = BaseRadioApplication.StreamQualityType.HIGH;
        }
        
        private void ChooseStreamLow_Click(object sender, System.Windows.RoutedEventArgs e) {
            BaseRadioApplication.StreamQuality = BaseRadioApplication.StreamQualityType.LOW;
        }
        
        /// <summary>
        /// Retargets the shared show storyboard through a naming convention: the popup's name plus
        /// "Background" and plus "Content". For example, PopupChooseStream animates
        /// PopupChooseStreamBackground and PopupChooseStreamContent. Any popup passed here needs
        /// children with those names.
        /// </summary>
        private void BeginSwivelShow(System.Windows.Controls.Primitives.Popup popup) {
            if (popup.IsOpen) {
                return;
            }
            // The storyboard is stopped before its targets change, so it starts again from the
            // beginning. The popup is opened before Begin so the targeted elements are displayed
            // while animating.
            SwivelShow.Stop();
            SwivelShowBackground.SetValue(System.Windows.Media.Animation.Storyboard.TargetNameProperty, popup.Name + "Background");
            SwivelShowContent.SetValue(System.Windows.Media.Animation.Storyboard.TargetNameProperty, popup.Name + "Content");
            popup.IsOpen = true;
            SwivelShow.Begin();
        }
        
        /// <summary>
        /// When no hide is running, the popup stays open while the shared hide storyboard plays,
        /// and SwivelHide_Completed closes it. If another popup is already animating out, this one
        /// closes at once without animation. The popup flags are cleared on every call, even when
        /// the popup was already closed.
        /// </summary>
        private void HidePopup(System.Windows.Controls.Primitives.Popup popup) {
            if (popup.IsOpen) {
                if (_hidingPopup == null) {
                    SwivelHide.Stop();
                    SwivelHideBackground.SetValue(System.Windows.Media.Animation.Storyboard.TargetNameProperty, popup.Name + "Background");
                    SwivelHideContent.SetValue(System.Windows.Media.Animation.Storyboard.TargetNameProperty, popup.Name + "Content");
                    _hidingPopup = popup;
                    SwivelHide.Begin();
                } else {
                    popup.IsOpen = false;
                }
            }
            ResetTombstonePopups();
        }
        
        /// <summary>
        /// InitializeComponent
        /// </summary>
        [System.Diagnostics.DebuggerNonUserCode()]
        public void InitializeComponent() {
            if (_contentLoaded) {
                return;
            }
            _contentLoaded = true;
            System.Windows.Application.LoadComponent(this, new System.Uri("/BaseRadioControllers;component/Pages/HomePanorama.xaml", System.UriKind.Relative));
            this.SwivelShow = ((System.Windows.Media.Animation.Storyboard)(this.FindName("SwivelShow")));
            this.SwivelShowContent = ((System.Windows.Media.Animation.DoubleAnimationUsingKeyFrames)(this.FindName("SwivelShowContent")));
            this.SwivelShowBackground = ((System.Windows.Media.Animation.DoubleAnimationUsingKeyFrames)(this.FindName("SwivelShowBackground")));
            this.SwivelHide = ((System.Windows.Media.Animation.Storyboard)(this.FindName("SwivelHide")));
            this.SwivelHideContent = ((System.Windows.Media.Animation.DoubleAnimationUsingKeyFrames)(this.FindName("SwivelHideContent")));
            this.SwivelHideBackground = ((System.Windows.Media.Animation.DoubleAnimationUsingKeyFrames)(this.FindName("SwivelHideBackground")));
            this.HorizontalSlideIn = ((System.Windows.Media.Animation.Storyboard)(this.FindName("HorizontalSlideIn")));
            this.svAnimation = ((System.Windows.Media.Animation.DoubleAnimation)(this.FindName("svAnimation")));
            this.LayoutRoot = ((System.Windows.Controls.Grid)(this.FindName("LayoutRoot")));
            this.MainPanorama = ((Microsoft.MobilePartner.Controls.Panorama.PanoramaPanel)(this.FindName("MainPanorama")));
            this.VisualStateGroup = ((System.Windows.VisualStateGroup)(this.FindName("VisualStateGroup")));
            this.HomePanoramaTitle = ((System.Windows.Controls.TextBlock)(this.FindName("HomePanoramaTitle")));
            this.PanoramaBackgroundImage = ((System.Windows.Controls.Image)(this.FindName("PanoramaBackgroundImage")));
            this.HomeSection = ((Microsoft.MobilePartner.Controls.SectionControl.PanoramaSection)(this.FindName("HomeSection")));
            this.HomeListBox = ((System.Windows.Controls.ListBox)(this.FindName("HomeListBox")));
            this.Favorites = ((System.Windows.Controls.ListBoxItem)(this.FindName("Favorites")));
            this.GenreRadio = ((System.Windows.Controls.ListBoxItem)(this.FindName("GenreRadio")));
            this.NewsTalkSports = ((System.Windows.Controls.ListBoxItem)(this.FindName("NewsTalkSports")));
            this.LocalRadio = ((System.Windows.Controls.ListBoxItem)(this.FindName("LocalRadio")));
            this.PersonalRadio = ((System.Windows.Controls.ListBoxItem)(this.FindName("PersonalRadio")));
            this.RecentlyPlayed = ((System.Windows.Controls.ListBoxItem)(this.FindName("RecentlyPlayed")));
            this.RecentSection = ((Microsoft.MobilePartner.Controls.SectionControl.PanoramaSection)(this.FindName("RecentSection")));
            this.RecentSectionTitle = ((System.Windows.Controls.TextBlock)(this.FindName("RecentSectionTitle")));
            this.PanoramaWelcomeImage = ((System.Windows.Controls.StackPanel)(this.FindName("PanoramaWelcomeImage")));
            this.RecentAlbumsPanel = ((System.Windows.Controls.StackPanel)(this.FindName("RecentAlbumsPanel")));
            this.AlbumButton = ((System.Windows.Controls.Button)(this.FindName("AlbumButton")));
            this.AlbumBackgroundGrid = ((System.Windows.Controls.Grid)(this.FindName("AlbumBackgroundGrid")));
            this.RecentAlbumArt = ((System.Windows.Controls.Image)(this.FindName("RecentAlbumArt")));
            this.StopGradient = ((System.Windows.Shapes.Rectangle)(this.FindName("StopGradient")));
            this.StopImageGradientStop = ((System.Windows.Media.GradientStop)(this.FindName("StopImageGradientStop")));
            this.StopButton = ((System.Windows.Controls.Button)(this.FindName("StopButton")));
            this.StopImage = ((System.Windows.Controls.Image)(this.FindName("StopImage")));
            this.RecentStationName = ((System.Windows.Controls.TextBlock)(this.FindName("RecentStationName")));
            this.RecentButton1 = ((System.Windows.Controls.Button)(this.FindName("RecentButton1")));
            this.Recent1BackgroundGrid = ((System.Windows.Controls.Grid)(this.FindName("Recent1BackgroundGrid")));
            this.RecentArt1 = ((System.Windows.Controls.Image)(this.FindName("RecentArt1")));
            this.RecentTitle1 = ((System.Windows.Controls.TextBlock)(this.FindName("RecentTitle1")));
            this.RecentButton2 = ((System.Windows.Controls.Button)(this.FindName("RecentButton2")));
            this.Recent2BackgroundGrid = ((System.Windows.Controls.Grid)(this.FindName("Recent2BackgroundGrid")));
            this.RecentArt2 = ((System.Windows.Controls.Image)(this.FindName("RecentArt2")));
            this.RecentTitle2 = ((System.Windows.Controls.TextBlock)(this.FindName("RecentTitle2")));
            this.RecentButton3 = ((System.Windows.Controls.Button)(this.FindName("RecentButton3")));
            this.Recent3BackgroundGrid = ((System.Windows.Controls.Grid)(this.FindName("Recent3BackgroundGrid")));
            this.RecentArt3 = ((System.Windows.Controls.Image)(this.FindName("RecentArt3")));
            this.RecentTitle3 = ((System.Windows.Controls.TextBlock)(this.FindName("RecentTitle3")));
            this.RecentButton4 = ((System.Windows.Controls.Button)(this.FindName("RecentButton4")));
            this.Recent4BackgroundGrid = ((System.Windows.Controls.Grid)(this.FindName("Recent4BackgroundGrid")));
            this.RecentArt4 = ((System.Windows.Controls.Image)(this.FindName("RecentArt4")));
            this.RecentTitle4 = ((System.Windows.Controls.TextBlock)(this.FindName("RecentTitle4")));
            this.RecentButton5 = ((System.Windows.Controls.Button)(this.FindName("RecentButton5")));
            this.Recent5BackgroundGrid = ((System.Windows.Controls.Grid)(this.FindName("Recent5BackgroundGrid")));
            this.RecentArt5 = ((System.Windows.Controls.Image)(this.FindName("RecentArt5")));
            this.RecentTitle5 = ((System.Windows.Controls.TextBlock)(this.FindName("RecentTitle5")));
            this.RecentButton6 = ((System.Windows.Controls.Button)(this.FindName("RecentButton6")));
            this.Recent6BackgroundGrid = ((System.Windows.Controls.Grid)(this.FindName("Recent6BackgroundGrid")));
            this.RecentArt6 = ((System.Windows.Controls.Image)(this.FindName("RecentArt6")));
            this.RecentTitle6 = ((System.Windows.Controls.TextBlock)(this.FindName("RecentTitle6")));
            this.SettingsSection = ((Microsoft.MobilePartner.Controls.SectionControl.PanoramaSection)(this.FindName("SettingsSection")));
            this.SettingsListBox = ((System.Windows.Controls.ListBox)(this.FindName("SettingsListBox")));
            this.AboutSettingsItem = ((System.Windows.Controls.ListBoxItem)(this.FindName("AboutSettingsItem")));
            this.HelpSettingsItem = ((System.Windows.Controls.ListBoxItem)(this.FindName("HelpSettingsItem")));
            this.SubscriptionSettingsItem = ((System.Windows.Controls.ListBoxItem)(this.FindName("SubscriptionSettingsItem")));
            this.AutoLyrics = ((System.Windows.Controls.ListBoxItem)(this.FindName("AutoLyrics")));
            this.ResetUnderLockScreenItem = ((System.Windows.Controls.ListBoxItem)(this.FindName("ResetUnderLockScreenItem")));
            this.ChooseStreamItem = ((System.Windows.Controls.ListBoxItem)(this.FindName("ChooseStreamItem")));
            this.ResetSettingsItem = ((System.Windows.Controls.ListBoxItem)(this.FindName("ResetSettingsItem")));
            this.LoggerSettingsItem = ((System.Windows.Controls.ListBoxItem)(this.FindName("LoggerSettingsItem")));
            this.PopupLockscreenOption = ((System.Windows.Controls.Primitives.Popup)(this.FindName("PopupLockscreenOption")));
            this.GridLockscreenOptionBody = ((System.Windows.Controls.Grid)(this.FindName("GridLockscreenOptionBody")));
            this.PopupLockscreenOptionBackground = ((System.Windows.Controls.Grid)(this.FindName("PopupLockscreenOptionBackground")));
            this.PopupLockscreenOptionContent = ((System.Windows.Controls.StackPanel)(this.FindName("PopupLockscreenOptionContent")));
            this.LockscreenOption = ((System.Windows.Controls.TextBlock)(this.FindName("LockscreenOption")));
            this.LockscreenPlay = ((System.Windows.Controls.RadioButton)(this.FindName("LockscreenPlay")));
            this.LockscreenDontPlay = ((System.Windows.Controls.RadioButton)(this.FindName("LockscreenDontPlay")));
            this.LockscreenOptionOKButton = ((System.Windows.Controls.Button)(this.FindName("LockscreenOptionOKButton")));
            this.PopupAutoLyricsOption = ((System.Windows.Controls.Primitives.Popup)(this.FindName("PopupAutoLyricsOption")));
            this.AutoLyricsOptionBody = ((System.Windows.Controls.Grid)(this.FindName("AutoLyricsOptionBody")));
            this.PopupAutoLyricsOptionBackground = ((System.Windows.Controls.Grid)(this.FindName("PopupAutoLyricsOptionBackground")));
            this.PopupAutoLyricsOptionContent = ((System.Windows.Controls.StackPanel)(this.FindName("PopupAutoLyricsOptionContent")));
            this.AutoLyricsOption = ((System.Windows.Controls.TextBlock)(this.FindName("AutoLyricsOption")));
            this.AutoLyricsCheckbox = ((System.Windows.Controls.CheckBox)(this.FindName("AutoLyricsCheckbox")));
            this.AutoLyricsOptionOKButton = ((System.Windows.Controls.Button)(this.FindName("AutoLyricsOptionOKButton")));
            this.PopupChooseStream = ((System.Windows.Controls.Primitives.Popup)(this.FindName("PopupChooseStream")));
            this.PopipChooseStreamBody = ((System.Windows.Controls.Grid)(this.FindName("PopipChooseStreamBody")));
            this.PopupChooseStreamBackground = ((System.Windows.Controls.Grid)(this.FindName("PopupChooseStreamBackground")));
            this.PopupChooseStreamContent = ((System.Windows.Controls.StackPanel)(this.FindName("PopupChooseStreamContent")));
            this.ChooseStreamLow = ((System.Windows.Controls.RadioButton)(this.FindName("ChooseStreamLow")));
            this.ChooseStreamHigh = ((System.Windows.Controls.RadioButton)(this.FindName("ChooseStreamHigh")));
            this.ChooseStreamOKButton = ((System.Windows.Controls.Button)(this.FindName("ChooseStreamOKButton")));
        }
    }
}

#pragma warning restore 1591
