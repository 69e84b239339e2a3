/*
 * Shows a list of radio menu entries loaded from a URL and turns a tap on an entry into either a
 * nested list page or a stream request for the player. OnNavigatedTo reads url, title and action
 * from the query string, and StationListPage_Loaded builds the menu controller from them or from
 * saved page State. The controller's Completed event fills the list through UpdateMenu, and its
 * state changes slide the content in. A tap places SelectedStationName over the tapped row and
 * starts SlideOutLeft; the completion handlers then chain the title animations, and
 * SelectItemAnimation_Completed opens the next page or sends the request. The handlers share
 * mTransitionMenuItem, mSelectedListBoxItem, mMotionTitleListPosition and
 * waitingSlideOutCompletion, and the app bar buttons follow the player controller through its
 * PropertyChanged event.
 */
using System;
using System.Linq;
using System.Net;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Navigation;
using Microsoft.Phone.Controls;
using Microsoft.Phone.Shell;
using System.Diagnostics;
using Microsoft.MobilePartner.Controls;
using System.Windows.Media;
using System.ComponentModel;
using Microsoft.Unsupported;
using System.Windows.Threading;
using Microsoft.Phone.Info;
using Microsoft.Phone.Net.NetworkInformation;
using System.Windows.Media.Animation;
using Mirovia.Controller.Menu;
using Microsoft.MobilePartner.Controls.Panorama;
using Mirovia.Radio.UserControls;
using Controls = System.Windows.Controls;

namespace Mirovia.Radio.Pages
{
    public partial class StationListPage : PhoneApplicationPage
    {
        /// <summary>
        /// Keys into the page State dictionary, so that a restored page rebuilds its menu
        /// controller with the same URL and title instead of needing the query string again.
        /// </summary>
        private const string MENUURL_KEY = "menuurl";
        private const string MENUTITLE_KEY = "menutitle";
        private const string MENUACTION_KEY = "menuaction";
        
        // RadioMenuItem for animation transition
        private RadioMenuItem mTransitionMenuItem; 
        

        // ListBoxItem for animation transition 
        private Controls.ListBoxItem mSelectedListBoxItem;

        // RadioMenuController to get the list of menu items
        private MenuController mRadioMenuController;
        /// <summary>
        /// Menu controller for the folder being opened, started while the row slides out; here its
        /// state only decides when SlideUpFolderTitle may run.
        /// </summary>
        private MenuController mPreloadRadioMenuController;
        /// <summary>
        /// Static entry point that passes the action, title and URL to the application instance,
        /// which performs the navigation.
        /// </summary>
        public static void OpenStationListPage(BaseRadioApplication.MiroviaAction action, string title, string url)
        {
            BaseRadioApplication.getInstance().OpenStationListPage(action, title, url);
        }

        private string nextURL = "";
        /// <summary>
        /// Used as the heading when the query string carries no title; OnNavigatedTo resets it to
        /// this same resource value on every visit.
        /// </summary>
        private string nextTitle = Application.Current.Resources["AlertTitle"] as String;
        /// <summary>
        /// Position of the tapped row's text after the orientation offset, kept so that coming back
        /// to this page can slide the title back to the same spot.
        /// </summary>
        private Point mMotionTitleListPosition = new Point(0, 0);
        /// <summary>
        /// Header size the title grew to: 68 for folders and 28 for stations. Divided by the 34 pt
        /// font size it gives the start scale on return, for example 68 / 34 = 2.0 for a folder and
        /// 28 / 34 ≈ 0.82 for a station.
        /// </summary>
        private int mMotionTitleHeaderSize = 0;
        /// <summary>
        /// When true, the next OnNavigatedTo hides the content grid and clears the flag, so the
        /// flag affects only one arrival.
        /// </summary>
        private bool mForwardNavigation = false;
        private BaseRadioApplication.MiroviaAction nextAction;
        /// <summary>
        /// True from SlideOutLeftBegin until SlideOutLeft_Completed; while set, SlideUpFolderTitle
        /// will not start the next animation.
        /// </summary>
        private bool waitingSlideOutCompletion = false;
        
        

        public StationListPage()
        {
            InitializeComponent();
            // The buttons are taken by position, so the XAML order must stay Home, Stop, Last
            // played or the casts bind the wrong buttons.
            AppBarHome = (ApplicationBarIconButton)ApplicationBar.Buttons[0];
            AppBarStop = (ApplicationBarIconButton)ApplicationBar.Buttons[1];
            AppBarLastPlayed = (ApplicationBarIconButton)ApplicationBar.Buttons[2];
            BaseRadioApplication.SetApplicationBarBackground((Microsoft.Phone.Shell.ApplicationBar)ApplicationBar);
            this.SupportedOrientations = SupportedPageOrientation.Portrait;
            // Any property change on the player controller refreshes all three app bar buttons.
            BaseRadioApplication.PC.PropertyChanged += PC_PropertyChanged;
        }

        private void PC_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            UpdateAppButtons();
        }
        
        private void AppBarHome_Click(object sender, System.EventArgs e)
        {
            BaseRadioApplication.HideBusy();
            BaseRadioApplication.HideAlert();
            BaseRadioApplication.ResetDormancyTimer();
            BaseRadioApplication.BackToHome();
        }

        private void AppBarStop_Click(object sender, System.EventArgs e)
        {
            BaseRadioApplication.PC.Stop();
            // Disabled at once, before UpdateAppButtons reads PC.IsPlaying again, so the button
            // cannot be pressed twice while the stop takes effect.
            AppBarStop.IsEnabled = false;
            BaseRadioApplication.HideBusy();
            BaseRadioApplication.HideAlert();
            BaseRadioApplication.ResetDormancyTimer();
            UpdateAppButtons();
        }

        private void AppBarLastPlayed_Click(object sender, System.EventArgs e)
        {
            // Clearing the overlay text makes the next OnNavigatedTo take the plain reset branch
            // rather than slide a stale title back over its row.
            SelectedStationName.Text = "";
            // PLAYGENRE with every other argument null reopens the current or last station; the
            // alert is hidden only when the player page reports that it opened.
            if (PlayerPage.OpenPlayerPage(BaseRadioApplication.MiroviaAction.PLAYGENRE, null, null, null,null,null,null))
            {
                BaseRadioApplication.HideAlert();
            }
            BaseRadioApplication.HideBusy();
            BaseRadioApplication.ResetDormancyTimer();
        }
        

        

        protected override void OnNavigatedFrom(System.Windows.Navigation.NavigationEventArgs e)
        {
            BaseRadioApplication.HideAlert();
            BaseRadioApplication.ResetDormancyTimer();
        }

        protected override void OnNavigatedTo(System.Windows.Navigation.NavigationEventArgs e)
        {
            // When the application has a pending navigation home, this page does nothing more on
            // arrival.
            if (BaseRadioApplication.NavigateHome())
                return;

            // Each visit starts from the defaults, so values from a previous query string do not
            // carry over.
            nextURL = "";
            nextTitle = Application.Current.Resources["AlertTitle"] as String;
            TitleGrid.Opacity = 1;
            
            BaseRadioApplication.ResetDormancyTimer();
            base.OnNavigatedTo(e);

            if (NavigationContext.QueryString.ContainsKey("url"))
            {
                nextURL = (NavigationContext.QueryString["url"]);
            }
            else {
                // The list cannot load without a URL, so the page leaves immediately.
                BaseRadioApplication.NavigateBack();
                return;
            }

            if (NavigationContext.QueryString.ContainsKey("title"))
            {
                nextTitle = NavigationContext.QueryString["title"];
            }

            StationName.Text = nextTitle;

            if (NavigationContext.QueryString.ContainsKey("action"))
            {
                nextAction = BaseRadioApplication.ActionFromString(NavigationContext.QueryString["action"]);
            }
            else
            {
                // A menu opened without an action is treated as a plain menu.
                nextAction = BaseRadioApplication.MiroviaAction.OPENMENU;

            }
            // I want the elements to start in a default state
            StationListBox.SelectedIndex = -1;
            // There are three arrival cases: a forward navigation with hidden content; a return
            // after a tap, where the overlay title still holds text; and any other arrival, which
            // resets the rows.
            if (mForwardNavigation)
            {
                ContentGrid.Opacity = 0;
                mForwardNavigation = false;
            }            
            else if (SelectedStationName.Text.Length > 0)
            {
                SelectedStationName.Visibility = Visibility.Visible;
                // The title starts at the header scale and moves back to the stored row position;
                // for a folder it shrinks from 2.0 to the row's size as SlideDownTitle runs.
                SlideDownTitleScaleXStart.SetValue(EasingDoubleKeyFrame.ValueProperty, mMotionTitleHeaderSize / 34.0);
                SlideDownTitleScaleYStart.SetValue(EasingDoubleKeyFrame.ValueProperty, mMotionTitleHeaderSize / 34.0);
                SlideDownTitleCanvasLeft.SetValue(DoubleAnimation.ToProperty, mMotionTitleListPosition.X);
                SlideDownTitleCanvasTop.SetValue(DoubleAnimation.ToProperty, mMotionTitleListPosition.Y);
                SlideDownTitle.Begin();
            }
            else
            {
                // Rows whose opacity was set to 0 for a transition are made visible again.
                BaseRadioApplication.ResetListBoxItemOpacity(StationListBox);
                SelectedStationName.Visibility = Visibility.Collapsed;
                StationListBox.SelectedIndex = -1;
            }
            
            UpdateAppButtons();
            
        }

        /// <summary>
        /// Any finished state of the menu load (None, Complete or Error) slides the content up.
        /// Loading and Parsing wait. BeginInvoke puts the storyboard start on the UI dispatcher,
        /// whichever thread raised the event.
        /// </summary>
        private void mRadioMenuController_MenuStateChanged(object sender, EventArgs e)
        {
            if (mRadioMenuController != null)
            {
                switch (mRadioMenuController.RadioMenuState)
                {
                    case MenuController.MenuState.Loading:
                    case MenuController.MenuState.Parsing:
                        // Do nothing
                        break;

                    case MenuController.MenuState.None:
                    case MenuController.MenuState.Complete:
                    case MenuController.MenuState.Error:
                        Deployment.Current.Dispatcher.BeginInvoke(() => {SlideUpContent.Begin();});
                        break;
                }
            }
        }

        private void UpdateAppButtons()
        {
            BaseRadioControllers.Controller.BasePlayerController PC = BaseRadioApplication.PC;

            // The label follows whether the player is active; the button is enabled only once a
            // station URL has been recorded.
            AppBarLastPlayed.Text = PC.IsActive ? "now playing" : "last played";
            AppBarLastPlayed.IsEnabled = (PC.CurrentStationURL.Length > 0);
            AppBarStop.IsEnabled = PC.IsPlaying;
        }

        /// <summary>
        /// Replaces any other RenderTransform on the overlay title with a ScaleTransform and then
        /// sets a uniform scale.
        /// </summary>
        private void SetTitleScale(double scaleValue)
        {
            if (!(SelectedStationName.RenderTransform is ScaleTransform))
            {
                ScaleTransform titleScaleTransform = new ScaleTransform();
                SelectedStationName.RenderTransform = titleScaleTransform;
            }

            ScaleTransform scaleTransform = SelectedStationName.RenderTransform as ScaleTransform;

            scaleTransform.ScaleX = scaleValue;
            scaleTransform.ScaleY = scaleValue;
        }

        private void SetReturnTitleScale()
        {
            if (SelectedStationName.RenderTransform is ScaleTransform)
            {
                ScaleTransform scaleTransform = SelectedStationName.RenderTransform as ScaleTransform;

                double valueX = scaleTransform.ScaleX;
                double valueY = scaleTransform.ScaleY;
            }
        }

        private void StationListBox_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // Besides a real selection, this check filters the second event raised when the
            // handler itself resets SelectedIndex to -1, and any index outside the loaded list.
            if (StationListBox.SelectedIndex >= 0 && mRadioMenuController != null &&
                mRadioMenuController.MenuItemList != null &&
                StationListBox.SelectedIndex < mRadioMenuController.MenuItemList.Count)
            {
                mTransitionMenuItem = mRadioMenuController.MenuItemList[StationListBox.SelectedIndex];
                // Subscription info rows show their purchase details in an alert and do not
                // navigate; clearing the selection lets the same row be tapped again.
                if (mTransitionMenuItem.isSubInfo)
                {
                    BaseRadioControllers.Controller.BaseSubscriptionInfoController.setItem(mTransitionMenuItem);
                    Mirovia.Controller.Alerts.Alert alert = new Mirovia.Controller.Alerts.Alert();
                    alert.Title = BaseRadioControllers.Controller.BaseSubscriptionInfoController.Title;
                    String message = String.Format("Purchase Date: {0}\n\rCost: {1}\n\rLast renewal: {2}", BaseRadioControllers.Controller.BaseSubscriptionInfoController.PurchaseDate, BaseRadioControllers.Controller.BaseSubscriptionInfoController.Cost, BaseRadioControllers.Controller.BaseSubscriptionInfoController.RenewalDate);
                    alert.Message = message;
                    alert.RightButtonHandler = null;
                    alert.RightButtonText = null;
                    alert.LeftButtonHandler = BaseRadioApplication.CloseAlert;
                    alert.LeftButtonText = "OK";
                    BaseRadioApplication.DisplayAlert(alert);
                    StationListBox.SelectedIndex = -1;
                    return;
                }
                mSelectedListBoxItem = BaseRadioApplication.GetSelectedItem(StationListBox);   

                TiltEffect.StopTiltReturnStoryboardAndCleanup();
                // Fills mMotionTitleListPosition with the text position of the tapped row, which
                // is the start point for the overlay title.
                BaseRadioApplication.GetTextBlockPosition(mSelectedListBoxItem, ref mMotionTitleListPosition);

                double landscapeAdjustmentX = 88;
                double landscapeAdjustmentY = -140;
                var orientation = BaseRadioApplication.getInstance().RootFrame.Orientation;

                double adjustmentX;
                double adjustmentY;

                // The offsets move the overlay onto the row text: landscape adds (88, -140) and
                // portrait adds (0, -12). For example, a portrait row at (24, 300) gives (24,
                // 288).
                if (BaseRadioApplication.IsLandscapeOrientation)
                {
                    adjustmentX = landscapeAdjustmentX;
                    adjustmentY = landscapeAdjustmentY;
                }
                else
                {
                    adjustmentX = 0;
                    adjustmentY = -12;
                }

                mMotionTitleListPosition.X += adjustmentX;
                mMotionTitleListPosition.Y += adjustmentY;

                SelectedStationName.SetValue(Controls.Canvas.LeftProperty, mMotionTitleListPosition.X);
                SelectedStationName.SetValue(Controls.Canvas.TopProperty, mMotionTitleListPosition.Y);
                SelectedStationName.Text = mTransitionMenuItem.title;
                // This 34 pt size is the divisor used in OnNavigatedTo to turn the header size
                // back into a start scale.
                SelectedStationName.FontSize = 34;
                // Folders are preloaded and their slide-out starts at once. Stations first have
                // their action checked against the subscription state.
                if (mTransitionMenuItem.folder)
                {
                    mMotionTitleHeaderSize = 68;
                    PreloadFolderMenu();
                }
                else
                {
                    mMotionTitleHeaderSize = 28;
                    BaseRadioControllers.Controller.BaseRadioLaunchDataController controller = BaseRadioApplication.GetLaunchDataController();

                    switch (BaseRadioApplication.CanDoStatic(mTransitionMenuItem.action))
                    {
                        // The row is hidden so that only the overlay copy of its title moves
                        // during the slide-out.
                        case BaseRadioApplication.CanDoResponse.CAN:
                            
                            BaseRadioApplication.BusyTransparentBackground = true;
                            mSelectedListBoxItem.Opacity = 0;                            
                            SelectedStationName.Visibility = Visibility.Visible;
                            SlideOutLeft.Begin();
                            break;
                        // While the subscription check is still running, the choice is
                        // re-evaluated in mLaunchDataController_Complete, which is registered only
                        // once and removes itself when it runs.
                        case BaseRadioApplication.CanDoResponse.CHECKING:
                            controller.Complete -= mLaunchDataController_Complete;
                            controller.Complete += mLaunchDataController_Complete;
                            break;
                        case BaseRadioApplication.CanDoResponse.CANT:
                            BaseRadioApplication.DisplayAlert(BaseRadioApplication.getInstance().GetNewSubscriptionAlert(false));
                            break;
                        // The nag alert is built with the trial flag, and closing it clears the
                        // busy indicator.
                        case BaseRadioApplication.CanDoResponse.NAG:
                            {
                                PopUp newSubscriptionPopup = BaseRadioApplication.DisplayAlert(BaseRadioApplication.getInstance().GetNewSubscriptionAlert(controller.IsTrial()));
                                newSubscriptionPopup.Closed += x_SubscriptionAlertClosed;
                            }
                            break;
                    }
                }
            }

            // Resetting the selection means a later tap on the same row raises SelectionChanged
            // again.
            StationListBox.SelectedIndex = -1;
        }

        protected void x_SubscriptionAlertClosed(object sender, EventArgs e)
        {
            BaseRadioApplication.HideBusy();
        }

        private void PreloadFolderMenu()
        {
            BaseRadioApplication.BusyTransparentBackground = true;
            SlideOutLeftBegin();

            // The preload uses the folder's title and URI. Its state changes go to
            // SlideUpFolderTitle, which runs only once the slide-out has also finished.
            mPreloadRadioMenuController = new Mirovia.Controller.Menu.RadioMenuController(mTransitionMenuItem.title, mTransitionMenuItem.uri, false);
            mPreloadRadioMenuController.MenuStateChanged += mPreloadRadioMenuController_MenuStateChanged;
            mPreloadRadioMenuController.Activate();
            mSelectedListBoxItem.Opacity = 0;
            SelectedStationName.Visibility = Visibility.Visible;
           
            

            SlideOutLeft.Begin();
        }

        void mPreloadRadioMenuController_MenuStateChanged(object sender, EventArgs e)
        {
            SlideUpFolderTitle();
        }

        /// <summary>
        /// This is called both when the preload's state changes and when the slide-out ends.
        /// Whichever event comes second, with the menu at Complete or Error, starts
        /// SlideUpNextTitle.
        /// </summary>
        private void SlideUpFolderTitle()
        {
            if (!waitingSlideOutCompletion && 
                (mPreloadRadioMenuController.RadioMenuState == MenuController.MenuState.Complete ||
                 mPreloadRadioMenuController.RadioMenuState == MenuController.MenuState.Error))
            {
                SelectedStationName.Visibility = Visibility.Visible;
                SlideUpNextTitle.Begin();
            }
        }

        private void SlideOutLeftBegin()
        {
            waitingSlideOutCompletion = true;
            SlideOutLeft.Begin();
        }

        /// <summary>
        /// This reads StationListBox.SelectedIndex, which StationListBox_SelectionChanged has
        /// already reset to -1 by the time this runs; then no row is decided again.
        /// </summary>
        private void mLaunchDataController_Complete()
        {
            // Unsubscribing first limits the handler to one run per registration.
            BaseRadioApplication.GetLaunchDataController().Complete -= mLaunchDataController_Complete;
            if (StationListBox != null && StationListBox.SelectedIndex >= 0 && mRadioMenuController != null &&
                mRadioMenuController.MenuItemList != null &&
                mRadioMenuController.MenuItemList.Count > StationListBox.SelectedIndex)
            {
                RadioMenuItem menuItem = mRadioMenuController.MenuItemList[StationListBox.SelectedIndex];

                switch (BaseRadioApplication.CanDoStatic(menuItem.action))
                {
                    case BaseRadioApplication.CanDoResponse.CAN:
                        // A folder that becomes allowed is not animated here; only a station
                        // starts the slide-out.
                        if (!menuItem.folder)
                        {
                            SlideOutLeftBegin();
                        }
                        break;
                    case BaseRadioApplication.CanDoResponse.CANT:
                        BaseRadioApplication.DisplayAlert(BaseRadioApplication.getInstance().GetNewSubscriptionAlert(false));
                        break;
                    case BaseRadioApplication.CanDoResponse.NAG:
                        {
                            PopUp newSubscriptionPopup = BaseRadioApplication.DisplayAlert(BaseRadioApplication.getInstance().GetNewSubscriptionAlert(BaseRadioApplication.GetLaunchDataController().IsTrial()));
                            newSubscriptionPopup.Closed += x_SubscriptionAlertClosed;
                        }
                        break;
                }
            }
        }

        private void UpdateMenu(object sender, EventArgs args)
        {
            MenuController menuController = sender as MenuController;

            // Update the menu page with the new data
            StationListBox.ItemsSource = null;
            StationListBox.ItemsSource = menuController.MenuItemList;
            StationListBox.SelectedIndex = -1;

            // The page's action is passed to the application together with the new list items.
            BaseRadioApplication.getInstance().MenuListInheritAction(StationListBox.Items, nextAction);
            
            // The busy indicator is hidden once the list has its data.
            BaseRadioApplication.HideBusy();
        }

        private void StationListPage_BackKeyPress(object sender, System.ComponentModel.CancelEventArgs e)
        {
            // An open popup or busy indicator takes the back key first: both are closed and
            // navigation is cancelled.
            if (BaseRadioApplication.IsPopupOpen() || BaseRadioApplication.IsBusyOpen())
            {
                BaseRadioApplication.HideAlert();
                BaseRadioApplication.HideBusy();
                e.Cancel = true;
            }
            else if (SlideDownContent.GetCurrentState() == ClockState.Active)                
            {
                
                // While SlideDownContent is active, the back key restarts that storyboard and
                // cancels the navigation.
                SlideDownContent.Begin();
                e.Cancel = true;
            }
            else
            {
                // Otherwise the default back navigation proceeds.
                e.Cancel = false; 
            }            
        }

        private void SlideDown_Completed(object sender, EventArgs e)
        {
            // Go to Prev StationPage or Home page
            BaseRadioApplication.NavigateBack();
        }

        /// <summary>
        /// Clearing the flag here is what lets SlideUpFolderTitle proceed once the preloaded menu
        /// is Complete or in Error.
        /// </summary>
        private void SlideOutLeft_Completed(object sender, EventArgs e)
        {
            waitingSlideOutCompletion = false;
            // A folder waits for its preloaded menu before the title slides up; a station slides
            // its title up at once.
            if (mTransitionMenuItem.folder)
            {
                SlideUpFolderTitle();
            }
            else
            {
                SlideUpNextPlayerTitle.Begin();
            }
        }        
   
        private void SelectItemAnimation_Completed(object sender, EventArgs e)
        {
            if (mTransitionMenuItem.folder)
            {
                // A folder opens another station list with the item's action, title and URI.
                OpenStationListPage(mTransitionMenuItem.action, mTransitionMenuItem.title, mTransitionMenuItem.uri);
            }

            // Get the station "playout" page for non-folder stations.
            else
            { 
                //check if we're repicking the same channel
                if (mTransitionMenuItem.uri == BaseRadioApplication.PC.CurrentStationURL)
                {
                    // Tapping the station that is already current reopens the player without a new
                    // request.
                    PlayerPage.OpenPlayerPage(BaseRadioApplication.MiroviaAction.PLAYGENRE, null, null, null, null, null, null);
                    
                }else {
                try
                {

                    // The player page is cleared, and then the stream URI is requested
                    // asynchronously. CheckContentType receives a PlayerInfo carrying the request
                    // and the item's fields, and the busy indicator stays up until that reply is
                    // handled.
                    BaseRadioApplication.getPlayerController().ClearPlayerPage();
                    
                    var webReq = (HttpWebRequest)System.Net.WebRequest.CreateHttp(new Uri(mTransitionMenuItem.uri));
                    BaseRadioApplication.PlayerInfo pi = new BaseRadioApplication.PlayerInfo(webReq, mTransitionMenuItem.action, mTransitionMenuItem.uri, mTransitionMenuItem.title, mTransitionMenuItem.formattype, mTransitionMenuItem.metadataurl, mTransitionMenuItem.radioStreams);

                    webReq.BeginGetResponse(new AsyncCallback(BaseRadioApplication.CheckContentType), pi);
                    BaseRadioApplication.DisplayBusy();
                }
                catch (UriFormatException ex)
                {
                //Not a valid url, 
                    var sf = new StackTrace().GetFrame(0);
                            Deployment.Current.Dispatcher.BeginInvoke(() => {
                                
                                BaseRadioApplication.DisplayError((Platform.PropertiesManager.GetProperty("UnableToConnect") as string), true, sf.GetMethod().DeclaringType.Name, sf.GetMethod().Name, null);

                                // The player state goes back to its previous value, and the
                                // previous state is then reset to NONE so it is not restored
                                // twice; the old metadata is restored too.
                                BaseRadioApplication.getPlayerController().PlayerState = BaseRadioApplication.getPlayerController().PreviousPlayerState;
                                if (BaseRadioApplication.getPlayerController().PreviousPlayerState != BaseRadioControllers.Controller.BasePlayerController.PlayerStates.NONE)
                                {
                                    BaseRadioApplication.getPlayerController().PreviousPlayerState = BaseRadioControllers.Controller.BasePlayerController.PlayerStates.NONE;
                                }

                                BaseRadioApplication.getPlayerController().RestoreMetaData();
                            
                            });
                    // Returning here skips clearing BusyTransparentBackground below.
                    return;
                }
                }

            }

            BaseRadioApplication.BusyTransparentBackground = false;
        }

        /// <summary>
        /// Once the title has slid back onto its row, the hidden rows are made visible again and
        /// the overlay is collapsed.
        /// </summary>
        private void SlideDownTitle_Completed(object sender, EventArgs e)
        {
            BaseRadioApplication.ResetListBoxItemOpacity(StationListBox);
            SelectedStationName.Visibility = Visibility.Collapsed;
            StationListBox.SelectedIndex = -1;            
        }

        private void StationListPage_Loaded(object sender, RoutedEventArgs e)
        {
            // The controller is built only once per page instance. Saved State values take
            // priority over the query string, and missing ones are filled from the query string
            // and saved for a later restore.
            if (mRadioMenuController == null)
            {
                string stationUrl = BaseRadioApplication.TryGetValue<string>(State, MENUURL_KEY, null);
                string stationTitle = BaseRadioApplication.TryGetValue<string>(State, MENUTITLE_KEY, null);

                if (stationUrl == null)
                {
                    stationUrl = nextURL;
                    State[MENUURL_KEY] = nextURL;
                }

                if (stationTitle == null)
                {
                    stationTitle = nextTitle;
                    State[MENUTITLE_KEY] = nextTitle;
                }

                mRadioMenuController = new Mirovia.Controller.Menu.RadioMenuController(stationTitle, stationUrl, false);
                mRadioMenuController.Completed += UpdateMenu;
                mRadioMenuController.MenuStateChanged += mRadioMenuController_MenuStateChanged;
            }

            if (mRadioMenuController.Title != null)
                StationName.Text = mRadioMenuController.Title;

            // Activate runs on every Loaded, including when the controller already exists.
            mRadioMenuController.Activate();
        }
        
    }

    

    
}
