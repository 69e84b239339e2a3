/*
 * Drives the main radio pivot page: each pivot item shows the menu of one controller from the
 * shared pivot controller, loads it on demand, and rebinds the matching list box when loading
 * completes or when the recent and favorite lists change. Tapping a row does one of three things:
 * it opens an info alert, it moves the row title toward the header while a sub-list preloads, or
 * it checks entitlement and starts a station request before the player page opens. The selected
 * pivot index is saved to application state on leaving and restored on load. The title position
 * and size kept from the tap let the page slide the title back into the list when the user
 * returns. A static entry point rebuilds the local-radio controller when a location is known and
 * reruns selection if that pivot is showing.
 */
using System;
using System.Net;
using System.Diagnostics;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Media.Animation;
using System.Windows.Navigation;
using Microsoft.Phone.Controls;
using Microsoft.Phone.Shell;
using System.Collections.Generic;
using System.ComponentModel;
using Mirovia.Controller.Menu;
using Mirovia.Radio.Pages;
using Mirovia.Radio.UserControls;
using Mirovia.Controller.Alerts;
using Platform;
using Microsoft.Unsupported;
using System.Reflection;

namespace Mirovia.Radio.Pages
{
    public partial class RadioPivotPage : PhoneApplicationPage
    {
        #region Protected Properties

        /// <summary>
        /// Shared set of menu controllers, indexed by casting a PivotIndex value to int.
        /// </summary>
        private BaseRadioControllers.Controller.PivotController mPivotController;
        private ListBox mActiveListBox;
        /// <summary>
        /// Pivot shown last; MainPivot.SelectedIndex is cast straight to this enum, so the cast
        /// assumes the pivot items follow the enum order.
        /// </summary>
        private PivotIndex mActivePivotIndex;
        private RadioMenuController mActiveMenuController;
        /// <summary>
        /// Row being opened; kept after the tap so the animation completion handlers and
        /// NavigateNextPage know whether it is a folder and where it points.
        /// </summary>
        private RadioMenuItem mTransitionMenuItem;
        /// <summary>
        /// Container of the tapped row, hidden with opacity 0 while its title text block moves.
        /// </summary>
        private ListBoxItem mSelectedListBoxItem;
        private RadioMenuController mPreloadRadioMenuController;
        /// <summary>
        /// Last constructed page, set in the constructor and used by the static UpdateLocalNode to
        /// change the local list layout.
        /// </summary>
        private static RadioPivotPage mInstance;

        #endregion

        #region Private members
        /// <summary>
        /// Key under which the pivot index is kept in application state between OnNavigatingFrom
        /// and the next Loaded.
        /// </summary>
        private const string SELECTEDINDEX_STATENAME = "RadioPivotPageSelectedIndex";
        /// <summary>
        /// True when a menu load was started, so the list slides in once UpdateActiveMenu binds it;
        /// menus already loaded appear without the slide.
        /// </summary>
        private bool mAnimateMenu = false;
        private PivotProperties mProperties;
        /// <summary>
        /// Start point of the moving title in canvas coordinates, reused as the end point of the
        /// slide-down animation when the user comes back.
        /// </summary>
        private Point mMotionTitleListPosition;
        /// <summary>
        /// Header font size the title grows toward: 68 for a folder, 28 for a station, later
        /// divided by the base size 34.
        /// </summary>
        private int mMotionTitleHeaderSize;
        /// <summary>
        /// Checkbox state of the personal radio alert, read when its OK button is pressed.
        /// </summary>
        private bool mDontShowAgainPersonalRadio = false;

        #endregion

        #region Constructor

        public RadioPivotPage()
        {
            InitializeComponent();

            mInstance = this;
            // The three app bar buttons are taken by position 0, 1 and 2 as home, stop and last
            // played.
            AppBarHome = (ApplicationBarIconButton)ApplicationBar.Buttons[0];
            AppBarStop = (ApplicationBarIconButton)ApplicationBar.Buttons[1];
            AppBarLastPlayed = (ApplicationBarIconButton)ApplicationBar.Buttons[2];
            SupportedOrientations = SupportedPageOrientation.Portrait;

            mPivotController = BaseRadioApplication.Pivot_Controller;
            // Only the recent and favorites controllers are watched for Updated; the other pivots
            // refresh through Completed in MainPivot_SelectionChanged.
            mPivotController[(int)PivotIndex.RECENTLYPLAYED_INDEX].Updated += new EventHandler(Update_RecentlyPlayed);
            mPivotController[(int)PivotIndex.FAVORITES_INDEX].Updated += new EventHandler(Update_Favorites);

            mProperties = new PivotProperties();
            // The page starts bound to mProperties for the background source and opacity;
            // registerPlayerController later replaces this DataContext.
            this.DataContext = mProperties;

            mMotionTitleListPosition = new Point(0, 0);

            // Without a location the change-location button is hidden and the list gets no bottom
            // margin; UpdateLocalNode restores opacity 1 and a 75 bottom margin when a location is
            // known.
            if (BaseRadioApplication.Location == null)
            {
                ChangeLocation.Opacity = 0; // hidden 
                LocalRadioListBox.Margin = new Thickness(15, 10, 0, 0);
            }
        }
        /// <summary>
        /// The sender is the controller that raised Updated, cast back so its list can be rebound
        /// and the empty-list message refreshed.
        /// </summary>
        private void Update_RecentlyPlayed(Object sender, EventArgs args)
        {
            Update_Menu((RadioMenuController)sender, RecentlyPlayedListBox);
            SetNoRecentlyPlayedVisibility();
        }
        private void Update_Favorites(Object sender, EventArgs args)
        {
            Update_Menu((RadioMenuController)sender, FavoritesListBox);
            SetNoFavoritesVisibility();
        }

        /// <summary>
        /// Rebinds on the UI thread through the dispatcher, whichever thread raised Updated.
        /// Setting ItemsSource to null first makes the list box re-read the items even when
        /// MenuItemList is the same instance, and clearing SelectedIndex keeps a stale row from
        /// staying highlighted.
        /// </summary>
        private void Update_Menu(RadioMenuController controller, ListBox listBox)
        {
            Deployment.Current.Dispatcher.BeginInvoke(() =>
            {
                listBox.SelectedIndex = -1;
                listBox.ItemsSource = null;
                listBox.ItemsSource = controller.MenuItemList;
            });
        }

        #endregion

        /// <summary>
        /// Navigation back to the page does not raise SelectionChanged, so a shown local pivot is
        /// set up again here. When NavigateHome returns true the method returns before registering
        /// for player updates and before the base call.
        /// </summary>
        protected override void OnNavigatedTo(NavigationEventArgs e)
        {
            if (MainPivot.SelectedIndex == (int)PivotIndex.LOCALRADIO_INDEX)
            {
                MainPivot_SelectionChanged(null, null);
            }

            if (BaseRadioApplication.NavigateHome())
                return;

            registerPlayerController();

            base.OnNavigatedTo(e);
        }

        /// <summary>
        /// Chains the return animation: after the title slides back into the list, the page and
        /// background fade in.
        /// </summary>
        private void SlideDownTitle_Completed(object sender, EventArgs e)
        {
            SlideInPage.Begin();
            FadeInBackground.Begin();
        }

        /// <summary>
        /// Stops the storyboard so it restarts from the beginning, and points both animations at
        /// the active list box by name before Begin starts them.
        /// </summary>
        private void BeginHorizontalSlideIn()
        {
            HorizontalSlideIn.Stop();
            GridOpacityAnimation.SetValue(Storyboard.TargetNameProperty, mActiveListBox.Name);
            GridTransformXAnimation.SetValue(Storyboard.TargetNameProperty, mActiveListBox.Name);
            HorizontalSlideIn.Begin();
        }

        #region Main Pivot Events

        /// <summary>
        /// Handles real pivot swipes and also direct calls with null arguments from OnNavigatedTo
        /// and UpdateLocalNode. It picks the controller for the new index and shows its menu at
        /// once if loaded, or starts a load and waits for Completed.
        /// </summary>
        private void MainPivot_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            BaseRadioApplication.BusyTransparentBackground = true;
            mActivePivotIndex = (PivotIndex)MainPivot.SelectedIndex;

            // The two title layouts differ, but margin plus animation target ends at left 0, top
            // -20 in both: here 0 + 0 and -20 + 0, below -26 + 26 = 0 and -10 + -10 = -20.
            if (mActivePivotIndex == PivotIndex.NEWSTALKSPORTS_INDEX)
            {
                SelectedStationNameCanvas.Margin = new Thickness(0, -20, 0, 0);
                SlideUpNextTitleLeft.To = 0;
                SlideUpNextTitleTop.To = 0;
            }
            else
            {
                SelectedStationNameCanvas.Margin = new Thickness(-26, -10, 0, 0);
                SlideUpNextTitleLeft.To = 26;
                SlideUpNextTitleTop.To = -10;
            }

            // don't register for updates until initial location request is complete to avoid unneeded reconnect xml load.
            if (mActivePivotIndex == PivotIndex.LOCALRADIO_INDEX && BaseRadioApplication.GetLaunchDataController().LaunchState != BaseRadioControllers.Controller.BaseRadioLaunchDataController.LaunchStates.COMPLETE)
            {
                // The busy indicator stays up and mActiveMenuController is left unchanged; a later
                // call, such as the one from UpdateLocalNode, repeats the setup.
                BaseRadioApplication.DisplayBusy();
                return;
            }

            mActiveMenuController = mPivotController[(int)mActivePivotIndex];
            SelectedStationName.Visibility = Visibility.Collapsed;

            SetupSelectedPivot();

            FadeInBackground.Begin();

            // Any earlier handler on this controller is removed first, so a controller visited
            // several times calls UpdateActiveMenu only once when it completes.
            mActiveMenuController.Completed -= new EventHandler(UpdateActiveMenu);
            mActiveMenuController.Completed += new EventHandler(UpdateActiveMenu);

            // Complete binds at once without animation; None starts the first load; Error is reset
            // to None so Activate tries again. Both loading paths set mAnimateMenu so the list
            // slides in when it is bound.
            if (mActiveMenuController.RadioMenuState == RadioMenuController.MenuState.Complete)
            {
                UpdateActiveMenu(mActiveMenuController, null);
                return;
            }
            else if (mActiveMenuController.RadioMenuState == RadioMenuController.MenuState.None)
            {
                mAnimateMenu = true;
                mActiveMenuController.Activate();
            }
            else if (mActiveMenuController.RadioMenuState == RadioMenuController.MenuState.Error)
            {
                mAnimateMenu = true;
                mActiveMenuController.RadioMenuState = MenuController.MenuState.None;
                mActiveMenuController.Activate();
            }

            // Covers an Activate that has already reached Complete by the time it returns; a load
            // still running is bound later by the Completed handler.
            if (mActiveMenuController.RadioMenuState == RadioMenuController.MenuState.Complete)
                UpdateActiveMenu(mActiveMenuController, null);
        }

        /// <summary>
        /// Maps the pivot index to its list box and background image; an index outside the six
        /// cases leaves both unchanged.
        /// </summary>
        private void SetupSelectedPivot()
        {
            switch (mActivePivotIndex)
            {
                case (PivotIndex.LOCALRADIO_INDEX):
                    mActiveListBox = LocalRadioListBox;
                    mProperties.BackgroundSource = "/images/pivot.local.background.png";
                    break;
                case (PivotIndex.GENRERADIO_INDEX):
                    mActiveListBox = GenreRadioListBox;
                    mProperties.BackgroundSource = "/images/pivot.genre.background.png";
                    break;
                case (PivotIndex.PERSONALRADIO_INDEX):
                    mActiveListBox = PersonalRadioListBox;
                    mProperties.BackgroundSource = "/images/pivot.personal.background.png";
                    break;
                case (PivotIndex.NEWSTALKSPORTS_INDEX):
                    mActiveListBox = NewsTalkSportsListBox;
                    mProperties.BackgroundSource = "/images/pivot.news.background.png";
                    break;
                case (PivotIndex.RECENTLYPLAYED_INDEX):
                    mActiveListBox = RecentlyPlayedListBox;
                    mProperties.BackgroundSource = "/images/pivot.recent.background.png";
                    break;
                case (PivotIndex.FAVORITES_INDEX):
                    mActiveListBox = FavoritesListBox;
                    mProperties.BackgroundSource = "/images/pivot.favorites.background.png";
                    break;
            }
        }

        /// <summary>
        /// The label follows whether the player is active; last played is enabled only for a
        /// non-empty current station URL, and stop only while playing.
        /// </summary>
        private void UpdateAppButtons()
        {
            AppBarLastPlayed.Text = PC.IsActive ? "now playing" : "last played";
            AppBarLastPlayed.IsEnabled = (PC.CurrentStationURL != null && PC.CurrentStationURL.Length > 0);
            AppBarStop.IsEnabled = PC.IsPlaying;
        }

        /// <summary>
        /// Serves as the Completed handler and as a direct refresh. Events from a controller that
        /// is no longer active are ignored, so a load finishing after the user swiped away does not
        /// overwrite the shown list.
        /// </summary>
        private void UpdateActiveMenu(Object sender, EventArgs args)
        {
            RadioMenuController menuController = sender as RadioMenuController;
            if (menuController != mActiveMenuController)
                return;
            mActiveListBox.ItemsSource = null;
            mActiveListBox.SelectedIndex = -1;
            mActiveListBox.ItemsSource = menuController.MenuItemList;
            BaseRadioApplication.HideBusy();

            if (mAnimateMenu)
            {
                // Reset before the slide starts, so a later refresh of the same menu does not
                // slide again.
                mAnimateMenu = false;
                BeginHorizontalSlideIn();
            }
            if (MainPivot.SelectedIndex == (int)PivotIndex.FAVORITES_INDEX)
            {
                SetNoFavoritesVisibility();
            }
            else if (MainPivot.SelectedIndex == (int)PivotIndex.RECENTLYPLAYED_INDEX)
            {
                SetNoRecentlyPlayedVisibility();
            }
        }

        /// <summary>
        /// Reuses the title's ScaleTransform when there is one, otherwise installs a new one, and
        /// applies one factor to both axes.
        /// </summary>
        private void SetTitleScale(double scaleValue)
        {
            ScaleTransform scaleTransform = SelectedStationName.RenderTransform as ScaleTransform;
            if (scaleTransform == null)
            {
                scaleTransform = new ScaleTransform();
                SelectedStationName.RenderTransform = scaleTransform;
            }
            scaleTransform.ScaleX = scaleValue;
            scaleTransform.ScaleY = scaleValue;
        }
        #endregion Pivot Events

        #region Active ListBox Events


        /// <summary>
        /// Every path ends by clearing the selection, which raises this handler again; the second
        /// pass finds no selected item or index -1 and only clears again. The checking case is the
        /// exception: it returns with the row still selected, so mLaunchDataController_Complete can
        /// read which row was tapped.
        /// </summary>
        private void ActiveListBox_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            mActiveListBox = (ListBox)sender;
            if (mActivePivotIndex == PivotIndex.FAVORITES_INDEX)
            {
                RadioMenuItem item = (RadioMenuItem)mActiveListBox.SelectedItem;
                // Favorites carrying a particular source marker in their metadata URL are not
                // opened; an alert is shown and the selection cleared instead. ToLower makes the
                // match case-insensitive.
                if (item != null && item.metadataurl != null && item.metadataurl.ToLower().Contains("src=clearchannel"))
                {
                    BaseRadioApplication.Display_ClearChannelRemoved(true);
                    mActiveListBox.SelectedItem = null;
                    return;
                }
            }
            else if (mActivePivotIndex == PivotIndex.PERSONALRADIO_INDEX)
            {
                // Personal radio rows never take the animated path. The row with one fixed title
                // opens the about alert until the user opts out; every other row navigates
                // straight to its relative URI.
                RadioMenuItem item = (RadioMenuItem)mActiveListBox.SelectedItem;
                if (item != null)
                {
                    if (item.title.Equals("miroVia") && !PropertiesManager.ContainsProperty("DONTSHOWPERSONALRADIO"))
                    {
                        Display_PersonalRadioAbout();
                     
                    }
                    else
                    {
                        BaseRadioApplication.DisplayPage(new Uri(item.uri, UriKind.Relative));
                    }
                }
                mActiveListBox.SelectedItem = null;
                return;
            }

            // The index is checked against the controller's own list before use; -1 from a cleared
            // selection fails the first test.
            if (mActiveListBox.SelectedIndex >= 0 && mActiveMenuController != null && mActiveMenuController.MenuItemList != null && mActiveListBox.SelectedIndex < mActiveMenuController.MenuItemList.Count)
            {

                mTransitionMenuItem = mActiveMenuController.MenuItemList[mActiveListBox.SelectedIndex];

                // Rows with an empty uri get only the selection reset at the end.
                if (mTransitionMenuItem.uri.Length > 0)
                {
                
                    mSelectedListBoxItem = BaseRadioApplication.GetSelectedItem(mActiveListBox);
                    TiltEffect.StopTiltReturnStoryboardAndCleanup();

                    // The title text block is laid over the tapped row and then raised 12 pixels;
                    // for example, a row at (24, 300) gives a start point of (24, 288).
                    BaseRadioApplication.GetTextBlockPosition(mSelectedListBoxItem, ref mMotionTitleListPosition);
                    mMotionTitleListPosition.X = mMotionTitleListPosition.X + 0;
                    mMotionTitleListPosition.Y = mMotionTitleListPosition.Y + -12;

                    // move the title textblock to the selected listbox item and begin animation
                    SelectedStationName.SetValue(Canvas.LeftProperty, mMotionTitleListPosition.X);
                    SelectedStationName.SetValue(Canvas.TopProperty, mMotionTitleListPosition.Y);

                    SelectedStationName.Text = mTransitionMenuItem.title;
                    // 34 is the base size that RadioPivotPage_Loaded divides the header size by.
                    SelectedStationName.FontSize = 34;

                    SelectedStationName.Visibility = Visibility.Visible;
                    SelectedStationName.Opacity = 1;

                    // Folders preload their sub-list and grow toward a 68 header; stations grow
                    // toward 28 and go through the entitlement check first.
                    if (mTransitionMenuItem.folder)
                    {
                        mMotionTitleHeaderSize = 68;
                        PreloadFolderMenu();
                    }
                    else
                    {
                        mMotionTitleHeaderSize = 28;

                        BaseRadioControllers.Controller.BaseRadioLaunchDataController d = BaseRadioApplication.GetLaunchDataController();

                        // CAN hides the row and slides; CHECKING waits for launch data; CANT hides
                        // the title and shows the subscription alert; NAG shows the alert with the
                        // trial state and clears busy when it closes, without sliding.
                        switch (BaseRadioApplication.CanDoStatic(mTransitionMenuItem.action))
                        {
                            case BaseRadioApplication.CanDoResponse.CAN:
                                BaseRadioApplication.BusyTransparentBackground = true;
                                mSelectedListBoxItem.Opacity = 0;
                                SelectedStationName.Visibility = Visibility.Visible;
                                SlideRight.Begin();
                                break;
                            case BaseRadioApplication.CanDoResponse.CHECKING:
                                // The handler removes itself when it runs, and any earlier one is
                                // removed here so it is registered only once.
                                d.Complete -= new BaseRadioControllers.Controller.DelegateComplete(mLaunchDataController_Complete);
                                d.Complete += new BaseRadioControllers.Controller.DelegateComplete(mLaunchDataController_Complete);
                                return;
                            case BaseRadioApplication.CanDoResponse.CANT:
                                SelectedStationName.Visibility = Visibility.Collapsed;
                                BaseRadioApplication.DisplayAlert(BaseRadioApplication.getInstance().GetNewSubscriptionAlert(false));
                                
                                break;
                            case BaseRadioApplication.CanDoResponse.NAG:
                                PopUp subscriptionPopup = BaseRadioApplication.DisplayAlert(BaseRadioApplication.getInstance().GetNewSubscriptionAlert(d.IsTrial()));
                                subscriptionPopup.Closed += new EventHandler<EventArgs>(x_SubscriptionAlertClosed);
                                break;
                        }
                    }
                }
            }

            // unhighlight listitem
            mActiveListBox.SelectedIndex = -1;
        }

        /// <summary>
        /// Clears the busy indicator once the subscription alert closes.
        /// </summary>
        void x_SubscriptionAlertClosed(object sender, EventArgs e)
        {
            BaseRadioApplication.HideBusy();
        }

        /// <summary>
        /// Starts loading the sub-list while the page slides out. SlideUpNextTitle waits until the
        /// load is Complete or in Error, so the next page opens with its data ready.
        /// </summary>
        private void PreloadFolderMenu()
        {
            BaseRadioApplication.BusyTransparentBackground = true;

            // A new controller is made for each tap, and its handler is attached before Activate,
            // so a state change raised during Activate is not missed.
            mPreloadRadioMenuController = new RadioMenuController(mTransitionMenuItem.title, mTransitionMenuItem.uri,false);
            mPreloadRadioMenuController.MenuStateChanged += new EventHandler(mPreloadRadioMenuController_MenuStateChanged);
            mPreloadRadioMenuController.Activate();

            mSelectedListBoxItem.Opacity = 0;
            SelectedStationName.Visibility = Visibility.Visible;
            SlideRight.Begin();
        }

         void mPreloadRadioMenuController_MenuStateChanged(object sender, EventArgs e)
        {
            // Error counts as finished too, so a failed load still moves on to the next page and
            // the animation does not stall.
            if (mPreloadRadioMenuController.RadioMenuState == RadioMenuController.MenuState.Complete ||
                mPreloadRadioMenuController.RadioMenuState == RadioMenuController.MenuState.Error)
            {
                SlideUpNextTitle.Begin();
                FadeOutBackground.Begin();
            }
        }

        /// <summary>
        /// Runs once launch data is ready after a tap that got CHECKING. It detaches itself first,
        /// then re-reads the still-selected row and repeats the entitlement check; nothing happens
        /// if the selection or list changed so the index no longer fits.
        /// </summary>
        void mLaunchDataController_Complete()
        {
            BaseRadioApplication.GetLaunchDataController().Complete -= new BaseRadioControllers.Controller.DelegateComplete(mLaunchDataController_Complete);
            if (mActiveListBox != null && mActiveListBox.SelectedIndex >= 0 && mActiveMenuController != null && mActiveMenuController.MenuItemList != null && mActiveMenuController.MenuItemList.Count > mActiveListBox.SelectedIndex)
            {
                RadioMenuItem radioMenuItem = mActiveMenuController.MenuItemList[mActiveListBox.SelectedIndex];
                switch (BaseRadioApplication.CanDoStatic(radioMenuItem.action))
                {

                    case BaseRadioApplication.CanDoResponse.CAN:
                        if (!radioMenuItem.folder)  // all we care about here is whether to put up a nag screen on select, so if it's not a station don't nag now
                        SlideRight.Begin();
                        break;
                    case BaseRadioApplication.CanDoResponse.CANT:
                        BaseRadioApplication.DisplayAlert(BaseRadioApplication.getInstance().GetNewSubscriptionAlert(false));
                        break;
                    case BaseRadioApplication.CanDoResponse.NAG:
                        PopUp subscriptionAlert = BaseRadioApplication.DisplayAlert(BaseRadioApplication.getInstance().GetNewSubscriptionAlert(BaseRadioApplication.GetLaunchDataController().IsTrial()));
                        subscriptionAlert.Closed += new EventHandler<EventArgs>(x_SubscriptionAlertClosed);
                        break;
                    default:
                        throw new System.Exception("#TODO CANDO Proper handling of other responses");
                }
            }
        }
        #endregion Main Functions


        #region Select Animation Events

        /// <summary>
        /// Clearing the title for favorites and recent means RadioPivotPage_Loaded on return takes
        /// the plain slide-in branch instead of sliding the title back down.
        /// </summary>
        private void SelectItemAnimation_Completed(object sender, EventArgs e)
        {
            if (mActivePivotIndex == PivotIndex.FAVORITES_INDEX || mActivePivotIndex == PivotIndex.RECENTLYPLAYED_INDEX)
            {
                SelectedStationName.Text = "";
            }
            NavigateNextPage();
        }

        #endregion Select Animation Events

        #region TransitionPageUp Events

        /// <summary>
        /// Stations go on with the player-title animation here; folders wait for their preload
        /// state change, which starts SlideUpNextTitle instead.
        /// </summary>
        private void SlideRight_Completed(object sender, EventArgs e)
        {
            if (!mTransitionMenuItem.folder)
            {
                SlideUpNextPlayerTitle.Begin();
                FadeOutBackground.Begin();
            }
        }

        #endregion

        #region Navigation

        /// <summary>
        /// Three outcomes: a folder opens the station list page; a station already loaded in the
        /// player reopens the player page without a new request; any other station clears the
        /// player page and starts an asynchronous request whose response CheckContentType handles
        /// with the gathered playerInfo.
        /// </summary>
        private void NavigateNextPage()
        {
            BaseRadioApplication.BusyTransparentBackground = false;
            if (mTransitionMenuItem.folder)
            {
                StationListPage.OpenStationListPage(mTransitionMenuItem.action, mTransitionMenuItem.title, mTransitionMenuItem.uri);
            }
            else if (mTransitionMenuItem.uri == BaseRadioApplication.PC.CurrentStationURL)
            {
                // Don't reload page if launching same station
                PlayerPage.OpenPlayerPage(BaseRadioApplication.MiroviaAction.PLAYGENRE, null, null, null, null, null, null);
            }
            else
            {
                BaseRadioApplication.PlayerInfo playerInfo = null;
               

                try
                {
                    PC.ClearPlayerPage();

                    // new Uri throws UriFormatException when the string is not a valid absolute
                    // URI, which leads to the catch below.
                    HttpWebRequest stationHttpWebRequest = (HttpWebRequest)WebRequest.CreateHttp(new Uri(mTransitionMenuItem.uri));
                    playerInfo = new BaseRadioApplication.PlayerInfo(stationHttpWebRequest, mTransitionMenuItem.action, mTransitionMenuItem.uri, mTransitionMenuItem.title, mTransitionMenuItem.formattype, mTransitionMenuItem.metadataurl, mTransitionMenuItem.radioStreams);
                    stationHttpWebRequest.BeginGetResponse(new AsyncCallback(BaseRadioApplication.CheckContentType), playerInfo);
                    BaseRadioApplication.DisplayBusy();
                }
                catch (UriFormatException)
                {
                    // Frame 0 is this method, so the error report names this page type and this
                    // method.
                    StackFrame sf = new StackTrace().GetFrame(0);
                    Deployment.Current.Dispatcher.BeginInvoke(delegate()
                    {
                        BaseRadioApplication.DisplayError(PropertiesManager.GetProperty("UnableToConnect") as string, true, sf.GetMethod().DeclaringType.Name, sf.GetMethod().Name, null);
                        // A player state saved before the attempt is put back, then the saved
                        // state is reset to NONE and the metadata restored, so the player shows
                        // what it had before.
                        if (BaseRadioApplication.getPlayerController().PreviousPlayerState != BaseRadioControllers.Controller.BasePlayerController.PlayerStates.NONE)
                        {
                            BaseRadioApplication.getPlayerController().PlayerState = BaseRadioApplication.getPlayerController().PreviousPlayerState;
                        }
                        BaseRadioApplication.getPlayerController().PreviousPlayerState = BaseRadioControllers.Controller.BasePlayerController.PlayerStates.NONE;
                        BaseRadioApplication.getPlayerController().RestoreMetaData();
                    });
                }
            }
        }
        #endregion

        #region AppBar Events
        private void AppBarHome_Click(object sender, EventArgs e)
        {
            // Clears busy and alerts and resets the dormancy timer before going home, as the other
            // app bar handlers do.
            BaseRadioApplication.HideBusy();
            BaseRadioApplication.HideAlert();
            BaseRadioApplication.ResetDormancyTimer();
            BaseRadioApplication.BackToHome();
        }
        private void AppBarStop_Click(object sender, EventArgs e)
        {
            // The button is disabled at once, then UpdateAppButtons recomputes all three buttons
            // from the player state.
            PC.Stop();
            AppBarStop.IsEnabled = false;

            BaseRadioApplication.HideBusy();
            BaseRadioApplication.HideAlert();
            BaseRadioApplication.ResetDormancyTimer();
            UpdateAppButtons();
        }
        private void AppBarLastPlayed_Click(object sender, EventArgs e)
        {
            // Clearing the title keeps RadioPivotPage_Loaded from playing the slide-down on
            // return. The alert is hidden only when OpenPlayerPage reports true.
            SelectedStationName.Text = "";
            if (PlayerPage.OpenPlayerPage(BaseRadioApplication.MiroviaAction.PLAYGENRE, null, null, null, null, null, null))
                BaseRadioApplication.HideAlert();

            BaseRadioApplication.HideBusy();
            BaseRadioApplication.ResetDormancyTimer();
        }
        private void FavoritesContextMenuDelete_Click(object sender, RoutedEventArgs e)
        {
            // Removes the row that owns the context menu from the active controller's list,
            // rebinds through null so the list box re-reads it, and saves the favorites. The
            // empty-list message is refreshed even when no row was found.
            RadioMenuItem menuItem = ((MenuItem)sender).DataContext as RadioMenuItem;
            if (menuItem != null)
            {
                mActiveMenuController.MenuItemList.Remove(menuItem);
                mActiveListBox.ItemsSource = null;
                mActiveListBox.ItemsSource = mActiveMenuController.MenuItemList;
                BaseRadioApplication.Favorites_Controller.Save(null);
            }
            SetNoFavoritesVisibility();
        }
        private void FavoritesContextMenuDeleteAll_Click(object sender, RoutedEventArgs e)
        {
            // Nothing changes when the user cancels, but the empty-list message is still
            // refreshed.
            if (MessageBox.Show("Remove all stations from the favorites list?", "Reset Favorites List", MessageBoxButton.OKCancel) == MessageBoxResult.OK)
            {
                mActiveMenuController.MenuItemList.Clear();
                mActiveListBox.ItemsSource = null;
                mActiveListBox.ItemsSource = mActiveMenuController.MenuItemList;
                BaseRadioApplication.Favorites_Controller.Save(null);
            }

            SetNoFavoritesVisibility();
        }
        #endregion

        protected override void OnNavigatingFrom(NavigatingCancelEventArgs e)
        {
            // Add throws for an existing key, so an older entry is removed first. Player updates
            // stop while the page is away.
            IDictionary<string, object> state = PhoneApplicationService.Current.State;
            if (state.ContainsKey(SELECTEDINDEX_STATENAME))
            {
                state.Remove(SELECTEDINDEX_STATENAME);
            }
            state.Add(SELECTEDINDEX_STATENAME, MainPivot.SelectedIndex);
            unregisterPlayerController();
            base.OnNavigatingFrom(e);
        }

        private void FavoritesListBox_Loaded(object sender, RoutedEventArgs e)
        {
            SetNoFavoritesVisibility();
        }
        private void RecentlyPlayedListBox_Loaded(object sender, RoutedEventArgs e)
        {
            SetNoRecentlyPlayedVisibility();
        }

        private void SetNoFavoritesVisibility()
        {
            // Queued on the dispatcher, so the count is read after any rebind queued earlier by
            // Update_Menu.
            Deployment.Current.Dispatcher.BeginInvoke(delegate()
            {
                NoFavoritesMessage.Visibility = (FavoritesListBox.Items.Count > 0) ? Visibility.Collapsed : Visibility.Visible;
            });
        }

        private void SetNoRecentlyPlayedVisibility()
        {
            Deployment.Current.Dispatcher.BeginInvoke(delegate()
            {
                NoRecentlyPlayedMessage.Visibility = (RecentlyPlayedListBox.Items.Count > 0) ? Visibility.Collapsed : Visibility.Visible;
            });
        }

        #region Properties
        /// <summary>
        /// Player controller captured when the page is built; UpdateAppButtons, the stop button and
        /// the notification helpers all use this reference.
        /// </summary>
        private BaseRadioControllers.Controller.BasePlayerController PC = BaseRadioApplication.PC;
        #endregion

        #region Slide In animation events
        /// <summary>
        /// Resets row opacity so the row hidden during the last tap shows again, then clears the
        /// moving title and the selection.
        /// </summary>
        private void SlideInPage_Completed(object sender, EventArgs e)
        {
            BaseRadioApplication.ResetListBoxItemOpacity(mActiveListBox);
            SelectedStationName.Visibility = Visibility.Collapsed;
            SelectedStationName.Text = "";
            mActiveListBox.SelectedIndex = -1;
        }
        #endregion

        #region PageLoad
        /// <summary>
        /// Restores the saved pivot first, then takes one of three paths: a select query string
        /// picks a pivot by name, a leftover title slides back from the header to its list
        /// position, otherwise the page simply slides in.
        /// </summary>
        private void RadioPivotPage_Loaded(object sender, RoutedEventArgs e)
        {
            IDictionary<string, object> state = PhoneApplicationService.Current.State;
            if (state.ContainsKey(SELECTEDINDEX_STATENAME))
            {
                MainPivot.SelectedIndex = (int)state[SELECTEDINDEX_STATENAME];
                state.Remove(SELECTEDINDEX_STATENAME);
            }

            BaseRadioApplication.SetApplicationBarBackground((ApplicationBar)ApplicationBar);

            string choosePivot = "";

            if (NavigationContext.QueryString.TryGetValue("select", out choosePivot))
            {
                SelectedStationName.Text = "";
                mAnimateMenu = true;
                // Unknown names fall through to favorites; for example, select=Other opens the
                // favorites pivot.
                switch (choosePivot)
                {
                    case "LocalRadio":
                        mActivePivotIndex = PivotIndex.LOCALRADIO_INDEX;
                        break;
                    case "GenreRadio":
                        mActivePivotIndex = PivotIndex.GENRERADIO_INDEX;
                        break;
                    case "PersonalRadio":
                        mActivePivotIndex = PivotIndex.PERSONALRADIO_INDEX;
                        break;
                    case "NewsTalkSports":
                        mActivePivotIndex = PivotIndex.NEWSTALKSPORTS_INDEX;
                        break;
                    case "RecentlyPlayed":
                        mActivePivotIndex = PivotIndex.RECENTLYPLAYED_INDEX;
                        break;
                    default:
                        mActivePivotIndex = PivotIndex.FAVORITES_INDEX;
                        break;
                }

                SetupSelectedPivot();
                MainPivot.SelectedIndex = (int)mActivePivotIndex;
                // The key is removed so a later Loaded of the same page does not force the pivot
                // again; the index is then read back from the pivot control.
                NavigationContext.QueryString.Remove("select");
                mActivePivotIndex = (PivotIndex)MainPivot.SelectedIndex;
                mActiveMenuController = mPivotController[(int)mActivePivotIndex];
            }
            else if (SelectedStationName.Text.Length > 0)
            {
                mAnimateMenu = false;
                SelectedStationName.Visibility = Visibility.Visible;
                // The start scale is header size over the base 34: a folder gives 68 / 34 = 2, a
                // station 28 / 34 ≈ 0.82, so the title starts at header size and shrinks back into
                // its row.
                SlideDownTitleScaleXStart.Value = (double)mMotionTitleHeaderSize / 34;
                SlideDownTitleScaleYStart.Value = (double)mMotionTitleHeaderSize / 34;
                SlideDownTitleCanvasLeft.To = mMotionTitleListPosition.X;
                SlideDownTitleCanvasTop.To = mMotionTitleListPosition.Y;
                SlideDownTitle.Begin();
            }
            else
            {
                BaseRadioApplication.ResetListBoxItemOpacity(mActiveListBox);
                SlideInPage.Begin();
                FadeInBackground.Begin();
            }
            UpdateAppButtons();

            // Favorites and recent lists are rebound on every load, so changes made while the page
            // was away show up.
            if (MainPivot.SelectedIndex == (int)PivotIndex.FAVORITES_INDEX || MainPivot.SelectedIndex == (int)PivotIndex.RECENTLYPLAYED_INDEX)
            {
                UpdateActiveMenu(mActiveMenuController, null);
            }

        }
        #endregion

        #region Notifications/PlayerController Helpers
        /// <summary>
        /// Binds the page to the player controller and listens for its changes;
        /// unregisterPlayerController undoes both when the page is left.
        /// </summary>
        public void registerPlayerController()
        {
            this.DataContext = PC;
            PC.PropertyChanged += new PropertyChangedEventHandler(pc_PropertyChanged);
        }

        public void unregisterPlayerController()
        {
            this.DataContext = null;
            if (PC != null)
            {
                // Removing a new delegate works because delegates for the same method and target
                // compare equal.
                PC.PropertyChanged -= new PropertyChangedEventHandler(pc_PropertyChanged);
            }
        }

        #endregion

        private void pc_PropertyChanged(object sender, PropertyChangedEventArgs args)
        {
            // Only PlayerState changes matter, and they refresh the app bar buttons; other names
            // and null arguments are ignored.
            if (args == null || args.PropertyName == null)
                return;
            switch (args.PropertyName)
            {
                case "PlayerState":
                    UpdateAppButtons();
                    break;
            }
        }

        private void Display_PersonalRadioAbout()
        {
            EventAlert newAlert = new EventAlert();
            newAlert.LeftButtonText = "OK";
            newAlert.LeftButtonHandler = OpenPersonalRadioPivot;
            newAlert.RightButtonText = null;
            newAlert.RightButtonHandler = null;
            newAlert.CheckBoxText = "Don't show again";
            newAlert.CheckBoxChecked += CheckDontShowAgainPersonalRadio;
            newAlert.CheckBoxUnchecked += UncheckDontShowAgainPersonalRadio;

            newAlert.Message = PropertiesManager.GetProperty("AboutPersonalRadio") as string;
            newAlert.Title = "About miroVia Personal Radio";

            // The flag is reset each time the alert opens, so a checkbox state from an earlier
            // alert is not carried over.
            mDontShowAgainPersonalRadio = false;
            BaseRadioApplication.DisplayAlert(newAlert);
        }

        private void CheckDontShowAgainPersonalRadio(object sender, EventArgs e)
        {
            mDontShowAgainPersonalRadio = true;
        }

        private void UncheckDontShowAgainPersonalRadio(object sender, EventArgs e)
        {
            mDontShowAgainPersonalRadio = false;
        }

        /// <summary>
        /// Opens the personal radio player with its menu open, then stores or removes the opt-out
        /// property. Once it is stored, ActiveListBox_SelectionChanged opens the row's own URI
        /// instead of this alert.
        /// </summary>
        private void OpenPersonalRadioPivot(object sender, RoutedEventArgs args)
        {
            BaseRadioApplication.DisplayPage(new Uri("/BaseRadioControllers;component/Pages/MiroviaPersonalRadioPlayer.xaml?OpenMenu=true", UriKind.Relative));
            BaseRadioApplication.HideAlert();
            if (mDontShowAgainPersonalRadio)
            {
                PropertiesManager.SetProperty("DONTSHOWPERSONALRADIO", 1);
            }
            else
            {
                PropertiesManager.RemoveProperty("DONTSHOWPERSONALRADIO");
            }
        }

        /// <summary>
        /// Opens the local root menu as a station list, titled with the lowercased change-location
        /// text.
        /// </summary>
        private void ChangeLocation_Click(Object sender, RoutedEventArgs args)
        {
            string url = RadioMenuController.generateWebURL(PropertiesManager.GetProperty("mirovia_root_id_local") as string);
            string stationNameParam = (PropertiesManager.GetProperty("ChangeLocationText") as string).ToLower();
            StationListPage.OpenStationListPage(BaseRadioApplication.MiroviaAction.OPENMENU, stationNameParam, url);
        }

        /// <summary>
        /// Rebuilds the local menu URL, adding coordinates when a location is known, and replaces
        /// the local-radio controller in the shared pivot controller. If this page is showing with
        /// the local pivot selected, selection is rerun so the new controller gets loaded.
        /// </summary>
        public static void UpdateLocalNode()
        {
            string url = RadioMenuController.generateWebURL(PropertiesManager.GetProperty("mirovia_root_id_local") as string);

            if (BaseRadioApplication.Location != null)
            {
                if (mInstance != null)
                {
                    mInstance.ChangeLocation.Opacity = 1;
                    mInstance.LocalRadioListBox.Margin = new Thickness(15, 10, 0, 75);
                }
                double lat = BaseRadioApplication.Location[0];
                double lon = BaseRadioApplication.Location[1];
                // Invariant culture keeps a dot as the decimal separator; for example, 40.5 and
                // -73.9 append &lat=40.5&long=-73.9.
                url += string.Format(System.Globalization.CultureInfo.InvariantCulture, "&lat={0}&long={1}", lat, lon);
            }
            BaseRadioApplication.Pivot_Controller[(int)PivotIndex.LOCALRADIO_INDEX] = new RadioMenuController(PropertiesManager.GetProperty("local_title") as string, url, false);


            Object curObj = BaseRadioApplication.getInstance().RootFrame.Content;
            if (curObj.GetType() == typeof(RadioPivotPage))
            {
                RadioPivotPage radioPivot = (RadioPivotPage)curObj;
                if (radioPivot.MainPivot.SelectedIndex == (int)RadioPivotPage.PivotIndex.LOCALRADIO_INDEX)
                {
                    BaseRadioApplication.DisplayBusy();
                    radioPivot.MainPivot_SelectionChanged(null, null);
                }
            }
        }

        #region PivotProperties
        /// <summary>
        /// Data context for the page background: the image path chosen per pivot and a theme-based
        /// opacity.
        /// </summary>
        public class PivotProperties : INotifyPropertyChanged
        {
            public double BackgroundOpacity
            {
                get
                {
                    // Opacity comes only from the theme, 0.4 dark or 0.2 light; the setter ignores
                    // its value and raises no change.
                    return BaseRadioApplication.DarkThemeUI ? .4 : .2;
                }
                set
                {
                }
            }

            private string _BackgroundSource;
            public string BackgroundSource
            {
                get
                {
                    return _BackgroundSource;
                }
                set
                {
                    _BackgroundSource = value;
                    RaisePropertyChanged("BackgroundSource");
                }
            }

            public event PropertyChangedEventHandler PropertyChanged;
            private void RaisePropertyChanged(string propertyName)
            {
                // Copies the event to a local first, so a handler removed between the check and
                // the call cannot leave a null delegate to invoke.
                PropertyChangedEventHandler handler = PropertyChanged;
                if (handler != null)
                    handler(this, new PropertyChangedEventArgs(propertyName));
            }
        }
        #endregion

        /// <summary>
        /// Values 0 to 5 serve as both pivot item positions and pivot controller indices;
        /// PIVOTINDEX_COUNT is 6, the number of pivots.
        /// </summary>
        public enum PivotIndex
        {
            FAVORITES_INDEX,
            GENRERADIO_INDEX,
            NEWSTALKSPORTS_INDEX,
            LOCALRADIO_INDEX,
            PERSONALRADIO_INDEX,
            RECENTLYPLAYED_INDEX,
            PIVOTINDEX_COUNT
        }
    }
}
