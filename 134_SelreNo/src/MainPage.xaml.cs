using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Animation;
using Microsoft.Phone.Controls;
using Microsoft.Phone.Shell;
using System.Windows.Media.Imaging;
using System.Windows.Resources;
using System.ComponentModel;
using System.Threading;
using System.IO.IsolatedStorage;
using System.IO;
using SelreNo.View;

namespace SelreNo
{
    public partial class MainPage : SelreNo.View.PageCommon, IPopupParentPage
    {

        const string m_strPopupViewKey = "popupView";
        enumViewState m_enumPopupViewState = enumViewState.defaultView;

        const string m_strDealDetailUriKey = "dealDetailUri";
        const string m_strKeyDealsCategory = "DealsCategory";

        public MainPage()
        {
            // Update current location views after getting the location name.
            App.m_currentLocation.m_currentLocationDetected += new CCurrentLocation.CurrentLocationDelegate(OnCurrentLocationDetected);
            App.m_currentLocation.m_currentLocationNameFound += new CCurrentLocation.CurrentLocationNameDelegate(OnCurrentLocationNameFound);
            App.m_currentLocation.m_noCurrentLocationCallback += new CCurrentLocation.NoCurrentLocationDelegate(OnNoCurrentLocation);
            CManualLocation.m_manualLocationReady += new CManualLocation.ManualLocationReady(OnManualLocationReady);

            InitializeComponent();
            locationPopup.setParentPage(this);
            searchTermPopup.setParentPage(this);
            businessPromoView.setParentPage(this);

            hotDeals.setParentPage(this);
            // Binds the deal list once with no data, so the view has a source before any deals are
            // downloaded.
            hotDeals.setItemsSource();  // empty case

        } // end of MainPage()

        protected override void PageLayoutUpdated(object sender, EventArgs e)
        {
            // On first run the licence agreement replaces the home grid; the home page is shown
            // again only by OnEulaOKClicked.
            if (App.DisplayEULA)
            {
                LoadEULAData();
                eula.Visibility = Visibility.Visible;
                homePage.Visibility = Visibility.Collapsed;
            }

            // Determine how the application started. e.g. cold boot, launching, activating
            AppOpenState appOpenState = ApplicationState.ApplicationStartup;

            base.PageLayoutUpdated(sender, e);

            // Loading the user agent and request id runs off the UI thread so the first layout
            // pass is not held up by storage access.
            BackgroundWorker bw = new BackgroundWorker();
            bw.WorkerReportsProgress = false;
            bw.WorkerSupportsCancellation = true;
            bw.DoWork += new DoWorkEventHandler((object senderWorker, DoWorkEventArgs eWorker) =>
            {
                // load the user agent if it is available.
                App.m_syndication.LoadOriginalUserAgent((appOpenState == AppOpenState.Launching));

                App.m_syndication.loadRequestId(PhoneApplicationService.Current.State); //State is Dictonary<string, object>
                // The worker thread cannot touch UI elements, so the browse tiles are built on the
                // dispatcher after the user agent and request id are loaded.
                Deployment.Current.Dispatcher.BeginInvoke(() =>
                {
                    AddBrowseIcons();
                    return;
                });
            });
            bw.RunWorkerAsync();

        } // end of PageLayoutUpdated(object sender, EventArgs e)

        // Use the modern approach (adding state information) to the next page's State dictionary. 
        protected override void OnNavigatedFrom(System.Windows.Navigation.NavigationEventArgs e)
        {
            base.OnNavigatedFrom(e);

            // Records which popup was open so OnNavigatedTo can reopen it after the app is
            // reactivated.
            StateUtils.PreserveState(this.State, m_strPopupViewKey, getPopupViewState());

            // State Maintenance
            this.State["MainPageState"] = true;
        }

        // using State[] container to create State-Mantenance
        protected override void OnNavigatedTo(System.Windows.Navigation.NavigationEventArgs e)
        {
            base.OnNavigatedTo(e);

            // The popup state is restored only when the page is activated with a saved marker,
            // that is when it comes back after tombstoning; on a fresh start the default view
            // stays.
            if (IsPageActivated)
            {
                bool bIsReturning = this.State.ContainsKey("MainPageState");
                if (bIsReturning)
                {
                    m_enumPopupViewState = (enumViewState)StateUtils.RestoreState(this.State, m_strPopupViewKey, enumViewState.defaultView);
                }
                IsPageActivated = false;
            }

            // Reopens whichever popup was open when the page was left, so a restored page looks as
            // the user left it.
            OpenView();
            m_enumPopupViewState = enumViewState.defaultView;

            // The address is shown only once a point exists; before that the location callbacks
            // fill in the text.
            if (App.m_location != null && App.m_location.isPointAvailable()) // postpone the next processing till current location has been loaded.
            {
                locationText.Text = App.m_location.getDisplayAddress();
            }

            if (App.m_strBrowseCategory.Length > 0)
            {
                string strBrowse = App.m_strBrowseCategory;
                // Cleared before navigating, so coming back to this page does not run the same
                // browse search again and bounce straight back to the results page.
                App.m_strBrowseCategory = ""; // Avoid endless loop!!!
                SearchGo(strBrowse, strBrowse);
            }
            else
            {
                homePage.Opacity = 1; // Return to home page. 
            }

            // Is our location of type CCurrentLocation?
            if (App.m_location is CCurrentLocation && App.m_bUserAllowGPS.HasValue && App.m_bUserAllowGPS.Value && !App.m_currentLocation.isGeoLocationOff())
            {
                // Both X and Y must differ before the last known fix is re-requested; a change in
                // only one axis leaves the current point as it is.
                if (App.m_currentLocation.getPoint().X != App.m_location.getPoint().X && App.m_currentLocation.getPoint().Y != App.m_location.getPoint().Y)
                {
                    App.m_currentLocation.useLastKnownLocation();
                }
            }
        } // OnNavigatedTo(System.Windows.Navigation.NavigationEventArg
        
        private void OnMainPageLoaded(object sender, RoutedEventArgs e)
        {
            // Only a GPS-based location starts the detection flow; a manual location waits for the
            // user or the popup.
            if (App.m_location is CCurrentLocation)
            {
                handleDataWithCurrentLocation();
            }
            // Logs every time the page loads, whichever location path is taken.
            homePageRequestLogging();
            UADetectionStart();
        } // end of

        private void handleDataWithCurrentLocation()
        {
            // Until the licence has been accepted, nothing about location is asked;
            // OnEulaOKClicked continues the flow.
            if (!App.isEULAViewed())
            {
                return;
            }

            //GPS_LOGIC
            bool bJustInstalled = false;

            // A null value means permission has not been read in this session yet; the stored
            // setting only needs to exist to count as consent, its value is not read.
            if (!App.m_bUserAllowGPS.HasValue)
            {
                bJustInstalled = true;
                lock (App.m_appSettingsLock)
                {
                    // Check to see if the key is in the settings dictionary.
                    IsolatedStorageSettings settings = IsolatedStorageSettings.ApplicationSettings;

                    if (settings.Contains("UserAllowGPS"))
                    {
                        App.m_bUserAllowGPS = true;
                    }
                    else
                    {
                        App.m_bUserAllowGPS = false;
                    }
                }
            }

            // Use Current Location, don't pop up the usual dialog if the user selected to always use current location.
            if (App.m_bUserAllowGPS.Value)
            {
                processAfterCurrentLocation();
                return;
            }

            // Ask for User Permission to use GPS only if m_eState is just installed or o.THERWISE
            if (bJustInstalled)
            {
                if (App.userAllowCurrentLocation()) // We Located the user. set App.m_location = m_currentLocation (e.g. Main Page)
                {
                    processAfterCurrentLocation();
                    // by this time we have: location NAME and GPS location
                    return; // OK got it, no need to disturb the user, ask for location.
                }
                else // User must enter his location manually
                {
                    // get rid of the location text box.
                    App.m_location = new CManualLocation();
                    // Passing null sender and args is fine because the handler reads neither.
                    OnLocationButtonClicked(null, null); // Call While here. Used only at boot time.
                    return;

                }
            }
        } // end of private void handleDataWithCurrentLocation()
        
        // Back Button pressed, no page on background stack
        protected override void OnBackKeyPress(System.ComponentModel.CancelEventArgs e)
        {
            // Pressing Back closes one popup at a time; the page itself is left only when no popup
            // was closed.
            bool bPopupClosed = false;
            bool sentExitLog = false;
            
            if (locationPopup.IsOpen == true)
            {
                // The location popup cannot be dismissed with Back until a point is available, so
                // the page is never shown without a location.
                if (App.m_location.isPointAvailable())
                {
                    locationPopup.IsOpen = false;
                    bPopupClosed = true;
                }
            }
            else if (searchTermPopup.IsOpen == true)
            {
                searchTermPopup.IsOpen = false;
                bPopupClosed = true;
            }

            if (bPopupClosed)
            {
                e.Cancel = true;
                ShowPage();
            }
            else
            {
                // The result is fixed at OK, so the else branch never runs and Back with no popup
                // always logs exit and leaves the page.
                MessageBoxResult result = MessageBoxResult.OK;

                if (result == MessageBoxResult.OK)
                {
                    App.m_syndication.submitClickLog("1687", "", "");
                    sentExitLog = true;
                    base.OnBackKeyPress(e);
                }
                else
                {
                    e.Cancel = true;
                }
            }

            // Any Back press that did not exit is logged with its own click code.
            if (!sentExitLog)
                App.m_syndication.submitClickLog("1686", "", "");
        } // end of override void OnBackKeyPress

        public void ShowPage()
        {
            homePage.Opacity = 1;
            mainView.IsEnabled = true;
            homePageRequestLogging();

        }

        /// <summary>
        /// The page is hidden through opacity and disabled input, not collapsed, so its layout and
        /// panorama position stay in place while a popup covers it.
        /// </summary>
        public void HidePage(bool bShowAppBar = false)
        {
            homePage.Opacity = 0;
            mainView.IsEnabled = false;
        }

        /// <summary>
        /// With bUpdateDisplayOnly true only the location text changes; false also reloads the hot
        /// deals for the new place.
        /// </summary>
        public void UserChangedLocation(bool bUpdateDisplayOnly)
        {

            // Without an address nothing changes, and the previous text stays.
            if (!App.m_location.isAddressAvailable())
            {
                return;
            }
        
            locationText.Text = App.m_location.getDisplayAddress();

            if (!bUpdateDisplayOnly)
            {
                HotDealsHandling(true); // do it again with its first call to onSearchResultSucceeded()
            }
        }

        /// <summary>
        /// The search term must arrive unencoded; both values are escaped exactly once here. For
        /// example "pizza &amp; subs" becomes searchTerm=pizza%20%26%20subs.
        /// </summary>
        public void SearchGo(string strSearchTerm, string strSearchCategory = "")
        {
            //Search Term passing in here is the correct one with no encoding applied to it. 
            //(Like what we have for BrowseCategory)
            //BrowseCategoryPage has search term and category set to the same object
            //SearchTermPopup will always contain either a value or nothing.

            string strURL = string.Format("?searchTerm={0}", Uri.EscapeDataString(strSearchTerm));

            // An empty category adds no parameter at all, rather than an empty one.
            if (strSearchCategory.Length > 0)
            {
                strURL += "&searchCategory=" + Uri.EscapeDataString(strSearchCategory);
            }
            NavigationService.Navigate(new Uri("/SERPPage.xaml" + strURL, UriKind.Relative));

        }


        /// <summary>
        /// The location popup takes precedence if both are somehow open.
        /// </summary>
        public enumViewState getPopupViewState()
        {
            if (locationPopup.IsOpen)
            {
                return enumViewState.locationView;
            }
            else if (searchTermPopup.IsOpen)
            {
                return enumViewState.searchTermView;
            }
            else
            {
                return enumViewState.defaultView;
            }
        }

        public void OpenView()
        {
            switch (m_enumPopupViewState)
            {
                case enumViewState.locationView:
                    OnLocationButtonClicked(null, null);
                    break;
                case enumViewState.searchTermView:
                    OnSearchTermButtonClicked(null, null);
                    break;
                case enumViewState.defaultView:
                default:
                    break;
            }
        }

        /// <summary>
        /// The crosshair flag stops the manual-entry popup when the user pressed the crosshair
        /// button; it is reset after every detection.
        /// </summary>
        private void OnCurrentLocationDetected()
        {
            if (App.m_currentLocation.isPointAvailable())
            {
                if (App.m_location is CCurrentLocation)
                {
                    locationText.Text = "Current Location";
                    HotDealsHandling(true);
                }
            }
            else
            {
                // Previously user wants to use current location but location is switched off now.
                if (!App.m_currentLocation.isLocationNoData())
                {
                    OnGeoLocationOff(!m_bClickedCrossHairLocationButton);
                }
            }
            m_bClickedCrossHairLocationButton = false;
        } // end of OnCurrentLocationDetected()

        private void OnGeoLocationOff(bool bEnterManualLocation)
        {
            // if any setting was set for user to always want to use current come. They should be
            // given another chance to change the setting in future. remove setting whether our
            // location is of type CCurrentLocation or not
            App.OnGeoLocationOff();

            if (bEnterManualLocation)
            {
                App.m_location = new CManualLocation();
                OnLocationButtonClicked(null, null);
            }
        } // end of  OnGeoLocationOff(bool bEnterManualLocation)

        private void OnCurrentLocationNameFound()
        {
            if (App.m_location is CCurrentLocation)
            {
                UserChangedLocation(true); // After UI is initialized Update location textbox and hot deals.
            }
        } // end of OnCurrentLocationNameFound()

        /// <summary>
        /// Unhooked first, so the message box is shown at most once for this page instance.
        /// </summary>
        private void OnNoCurrentLocation()
        {
            App.m_currentLocation.m_noCurrentLocationCallback -= OnNoCurrentLocation;

            bool bGoToManualLocation = false;
            // Only a saved location of the current-location type is offered; a saved manual
            // location returns null.
            CDetectedLocation savedLocation = getSavedLocation();

            if (savedLocation != null) // ask User if he wants to use saved location.
            {
                MessageBoxResult result = MessageBox.Show("SelreNo could not get your current location.\r\n\r\nDo you want to use your last saved current location?", "SelreNo", MessageBoxButton.OKCancel);
                if (result == MessageBoxResult.OK)
                {
                    App.m_location = App.m_currentLocation;
                    App.m_currentLocation.useSavedLocation(savedLocation);
                }
                else
                {
                    // show dialog popup locationPopup Manual location entry
                    bGoToManualLocation = true;
                }
            }
            else
            {
                // show dialog popup locationPopup Manual location entry
                MessageBox.Show("SelreNo could not get your current location.\r\n\r\nPlease enter a location manually.", "SelreNo", MessageBoxButton.OK);
                bGoToManualLocation = true;
            }
            if (bGoToManualLocation)
            {
                App.m_location = new CManualLocation();
                OnLocationButtonClicked(null, null);
            }
        } // end of OnNoCurrentLocation

        private CDetectedLocation getSavedLocation()
        {
            CLocationBase location = null;
            lock (App.m_appSettingsLock)
            {
                // Check to see if the key is in the settings dictionary.
                IsolatedStorageSettings settings = IsolatedStorageSettings.ApplicationSettings;
                location = CLocationBase.loadLocation(settings);
            }
            if (location is CCurrentLocation)
            {
                // This cast assumes CCurrentLocation derives from CDetectedLocation; the type test
                // above controls which objects reach it.
                return (CDetectedLocation)location;
            }
            return null; // there was no save current location or something else loaded from persistent stoarge.
        } // end of getSavedLocation()

        // Called by locationPopup when state has been changed    
        private void OnManualLocationReady()
        {
            locationText.Text = App.m_location.getDisplayAddress();
            HotDealsHandling(true); // Force update of hot deals.
        }

        /// <summary>
        /// Hides the home page first so only the popup takes input.
        /// </summary>
        private void OnLocationButtonClicked(object sender, RoutedEventArgs e)
        {
            HidePage(false);
            locationPopup.IsOpen = true;

            App.m_syndication.submitClickLog("292", "", "");
        }

        private bool m_bClickedCrossHairLocationButton = false;

        private void OnLocationImageClicked(object sender, RoutedEventArgs e)
        {
            // Set Location button (crosshair icon ) was clicked.

                if (!App.userAllowCurrentLocation())
                {
                    return;
                }
            
            // The current location is re-detected only when geolocation is on. With it off, the
            // stored always-use setting is removed but the current location is kept, since false
            // is passed.
            if (App.m_currentLocation.isGeoLocationOff())
            {
                    OnGeoLocationOff(false);
            }
            else
            {
                // The call's return value decides whether the crosshair flag is set, and then the
                // location is requested a second time.
                if (App.m_currentLocation.useLastKnownLocation())
                {
                    m_bClickedCrossHairLocationButton = true;
                    App.m_currentLocation.useLastKnownLocation();
                }
            }

            App.m_syndication.submitClickLog("315", "", "");
        }

        private void OnPanoramaSelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            string strPanoramaItems = "";
            foreach (PanoramaItem item in e.AddedItems)
            {
                strPanoramaItems = strPanoramaItems + item.Header + " ";
            }
        }

        // Used by all request logging except for Aggregation Request Logging
        // Can be immediately called to log the request
        private void homePageRequestLogging()
        {
            // 100 is the event type for an initial home page request.
            int EVENT_TYPE_INITIAL = 100;
            App.m_syndication.submitRequestLog(EVENT_TYPE_INITIAL, 100, -1, "");
        }

        public void SearchPromoNavigate(string strCategory)
        {
            // The promo category serves as both search term and category, in the same way as a
            // browse tile.
            SearchGo(strCategory, strCategory);
            App.m_bPromoClick = true;
        } // end of SearchPromoNavigate(category)

        private void OnSearchTermButtonClicked(object sender, RoutedEventArgs e)
        {
            HidePage();
            searchTermPopup.IsOpen = true;
        }

        private void OnAboutButtonClicked(object sender, RoutedEventArgs e)
        {
            NavigationService.Navigate(new Uri("/AboutPage.xaml", UriKind.Relative));

            //Tracking - About button clicked
            App.m_syndication.submitClickLog("1586", "", "");
        }

        /// <summary>
        /// Each tile's Tag holds its next level index, which WrapPanelBrowse_Tap reads to choose
        /// where to go. The icon path is relative to the package.
        /// </summary>
        private void AddBrowseIcons()
        {
            StackPanel sp;
            foreach (BrowseCategoryItem item in App.m_browseList)
            {
                sp = new StackPanel() ;
                sp.Width = 125; sp.Height = 125; 
                 sp.Background = new SolidColorBrush(Color.FromArgb(255,27,161,226));
                sp.Margin = new Thickness(0, 0, 15, 15) ; 
                ImageBrush imgB = new ImageBrush();
                imgB.ImageSource=  new System.Windows.Media.Imaging.BitmapImage(new Uri(item.Icon, UriKind.Relative));
                    Border border  = new Border(); 
                    border.Width = 75; border.Height = 75;
                    border.Background = imgB ;
                    border.BorderThickness = new Thickness (0);
                    border.Margin = new Thickness(0 , 14, 0, 18);
                    border.BorderBrush = (SolidColorBrush)this.Resources["PhoneForegroundBrush"];
                
                TextBlock txt = new TextBlock();
                txt.Text = item.Name;
                txt.FontFamily = new FontFamily("Segoe WP SemiBold");
                txt.FontSize = 17 ;
                txt.FontStretch = FontStretches.UltraCondensed;
                txt.TextWrapping = System.Windows.TextWrapping.Wrap;
                txt.HorizontalAlignment = System.Windows.HorizontalAlignment.Center;
                txt.VerticalAlignment = System.Windows.VerticalAlignment.Top;
                txt.Margin = new Thickness(0, -12, 0, 0);
                // -1 means a direct search on the tile name; -100 means browse all; any other
                // value is a subcategory index.
                sp.Tag = item.NextLevelIndex; // to decide the browse level. -1 is Browse all category

                sp.Children.Add(border)  ;
                sp.Children.Add(txt);             
                // The following two lines are to change event delegate from Tap to ManipulationCompleted for SelectionChanged.
                GestureListener gestureListener = GestureService.GetGestureListener(sp);
                gestureListener.Tap += new EventHandler<Microsoft.Phone.Controls.GestureEventArgs>(WrapPanelBrowse_Tap); 
                   
               wrapPanelBrowse.Children.Add(sp);
            }
        }

        private void WrapPanelBrowse_Tap(object sender, Microsoft.Phone.Controls.GestureEventArgs e)
        {            
            StackPanel sp = sender as StackPanel;
            TextBlock txt = null;

            // The tile's name is taken from its TextBlock. The tap code expects every tile to
            // contain one, as AddBrowseIcons makes them.
            foreach(UIElement control in sp.Children)
            {
                if(control is TextBlock  )
                {
                    txt = control as TextBlock ;
                    break ;
                }
            }


            int nextLevel = (int)sp.Tag;
            if (nextLevel == -1)
            {
                SearchGo(txt.Text, txt.Text);
                return; 
            }

            string strURL = "";
            if (nextLevel == -100)
            { //-100 is for Browse All
                App.m_syndication.submitClickLog("303", "", "");
            }
            else 
            {
                strURL = "?subCatIndex=" + nextLevel;
                // The comparison is exact and case-sensitive, so only a tile named exactly
                // "restaurants" gets the extra flag.
                if (txt.Text.Equals("restaurants"))
                {
                    strURL += "&restaurants=1";
                }
                //navigate to browse category page with levels
                App.m_syndication.submitClickLog("1171", "", "");
            }

            NavigationService.Navigate(new Uri("/BrowseCategoryPage.xaml" + strURL, UriKind.Relative));
        }

        private void HotDealsHandling(bool bForcedRefresh = false)
        {
            bool bLoadSetting = false;

            // An empty category means the first load: "all" is used unless a saved category
            // exists. Storage errors are ignored so the default still loads.
            if (App.m_strHotDealCategory.Length == 0) // must be first time load
            {
                bLoadSetting = true;
                App.m_strHotDealCategory = "all";
                try
                {
                    lock (App.m_appSettingsLock)
                    {
                        // Check to see if the key is in the settings dictionary.
                        IsolatedStorageSettings settings = IsolatedStorageSettings.ApplicationSettings;
                        if (settings.Contains(m_strKeyDealsCategory))
                        {
                            App.m_strHotDealCategory = (string)settings[m_strKeyDealsCategory];
                            // Once a saved category is loaded, the label is updated below just as
                            // for a change the user made.
                            bLoadSetting = false;
                        }
                    }
                }
                catch (Exception)
                {
                }
                bForcedRefresh = true;
            }
            else if (hotDealCategory.Text.IndexOf(App.m_strHotDealCategory) < 0) // equal sign means the same caegory.
            {
                bForcedRefresh = true;
                // the category has been changed
                lock (App.m_appSettingsLock)
                {
                    // Check to see if the key is in the settings dictionary.
                    IsolatedStorageSettings settings = IsolatedStorageSettings.ApplicationSettings;
                    if (settings.Contains(m_strKeyDealsCategory))
                    {
                        settings[m_strKeyDealsCategory] = App.m_strHotDealCategory; // save
                    }
                    else
                    {
                        settings.Add(m_strKeyDealsCategory, App.m_strHotDealCategory);
                    }
                } 
            }

            if (bForcedRefresh)
            {
                // When falling back to "all" with no saved setting, the label and hint keep their
                // first-run text.
                if (!bLoadSetting)
                {
                    hotDealCategory.Text = string.Format("{0} deals", App.m_strHotDealCategory);
                    hotDealShowingLabel.Visibility = Visibility.Collapsed;
                    hotDealHint.Visibility = Visibility.Collapsed;
                    // The list gets a minimum height of 400 so that it has room to show items when
                    // a refresh starts.
                    if (hotDeals.Height < 400.0)
                    {
                        hotDeals.Height = 400.0;
                    }
                }
                // A handler is added on every forced refresh, and the code here never removes it,
                // so repeated refreshes can call OnHotDealsDownloaded more than once per download.
                App.m_syndication.m_dealsDownloadedDelegate += new CSyndication.DealsDownloadedDelegate(OnHotDealsDownloaded);
                App.m_syndication.SearchDeals(App.m_strHotDealCategory, true);
            }
        } // end of HotDealsHandling()

        private void OnHotDealsDownloaded(object o)
        {
            // The object, if given, is the item to scroll to, for example the first newly added
            // deal after "more".
            if (o != null)
            {
                hotDeals.ScrollIntoView(o);
            }
            if (App.m_hotDealsList.hasDealsDownloaded) 
            {
                dealList.Visibility = Visibility.Visible;
                noDealsMsg.Visibility = Visibility.Collapsed;
                // always have to check if moreButton should be visible or not
                moreButton.Visibility = App.m_hotDealsList.hasMoreToDownload ? Visibility.Visible : Visibility.Collapsed;
            }
            else
            {
                noDealsMsg.Visibility = Visibility.Visible;
                dealList.Visibility = Visibility.Collapsed;
            }
        } // end of OnHotDealsDownloaded()
        
        public void HotDealsItemNavigate(HotDealsItem hdi)
        {
            // The footer item works like the "more" button and loads the next page of deals.
            if (hdi.IsFooter) 
            {
                OnMoreButtonClicked(null, null);
            }
            else
            {
                // Only the business name is escaped as a parameter. The whole deal URL is then
                // escaped once more so it can travel as a single dealUri value.
                string strUrl = string.Format("http://{0}/{1}",App.m_syndication.getYPHost(), App.m_location.getDealsCityState());
                strUrl +="/mip/" +NormalizeBusinessName(hdi.Name);
                strUrl +="-" +hdi.ListingID;
                strUrl +="/coupon/0?coupon_id=" +hdi.CouponID;
                strUrl +="&syn_visitor_id="+ App.m_syndication.getVisitorId();
                strUrl +="&business_name=" + Uri.EscapeDataString(hdi.Name);
                strUrl +="&business_id=" +hdi.ListingID;
                strUrl +="&partnerid=" +App.m_syndication.getPartnerId();
                strUrl +="&link_type=srp_coupon&link_type_id=4";
                string strUrlPage = string.Format("?dealUri={0}", Uri.EscapeDataString(strUrl));
                NavigationService.Navigate(new Uri("/SERPPage.xaml" + strUrlPage, UriKind.Relative));
                
                App.m_syndication.submitRequestLog(122, -1, -1, "");
            }
        } // end of HotDealsItemNavigate(HotDealsItem hdi)


		/// <summary>
		/// Lowercases ASCII letters, keeps digits, and turns every other character into '-', one
		/// for one, so the length stays the same. For example "Joe's Pizza" becomes "joe-s-pizza".
		/// </summary>
		private string NormalizeBusinessName(string strName)
		{
			string strNormalized = "";
			char[] arrayLoweredBusinessName = strName.ToCharArray();
			string[] arrayNormalizedBusinessName = new string[arrayLoweredBusinessName.Length];
			for (int i = 0; i < arrayLoweredBusinessName.Length; i++)
			{
				char c = arrayLoweredBusinessName[i];

                if (c >= 'A' && c <= 'Z') 
                {
                    arrayNormalizedBusinessName[i] = (char)(c + 'a' - 'A') + "";
                }
                else if ((c >= 'a' && c <= 'z') || 
                        (c >= '0' && c <= '9')
                         )
				{
                    arrayNormalizedBusinessName[i] = arrayLoweredBusinessName[i].ToString();
				}
                else
                {
                    arrayNormalizedBusinessName[i] = '-'.ToString();
                }
            }
			strNormalized = string.Concat(arrayNormalizedBusinessName);
			return strNormalized;
		} // end of NormalizeBusinessName(string strName)

        private void OnDealCategoriesClicked(object sender, RoutedEventArgs e)
        {
            NavigationService.Navigate(new Uri("/DealCategoriesPage.xaml", UriKind.Relative));
            App.m_syndication.submitClickLog("1531", "", "");
            App.m_syndication.submitRequestLog(624,-1,60, "");
        }

        private void OnMoreButtonClicked(object sender, RoutedEventArgs e)
        {
            // False asks for the next page added to the current results, not a reload.
            App.m_syndication.SearchDeals(App.m_strHotDealCategory, false); // not a forced refresh
            App.m_syndication.submitClickLog("132", "", ""); 
        }

        WebBrowser m_wbFly = null;
        /// <summary>
        /// A hidden browser with scripting on reports the browser's user agent through
        /// ScriptNotify. It must be in the visual tree so that it loads and raises Loaded.
        /// </summary>
        private void UADetectionStart()
        {
            if (App.m_syndication.DetectOriginalUA)
            {
                m_wbFly = new WebBrowser();
                m_wbFly.IsScriptEnabled = true; 
                m_wbFly.Visibility = System.Windows.Visibility.Collapsed;
                m_wbFly.Loaded += new RoutedEventHandler(wbFly_Loaded);
                m_wbFly.ScriptNotify += new EventHandler<NotifyEventArgs>(wbFly_ScriptNotify);
                LayoutRoot.Children.Add(m_wbFly);
            }
        } // UADetectionStart

        void wbFly_Loaded(object sender, RoutedEventArgs e)
        {
            UADetectionNavigate();
        }

        /// <summary>
        /// The page calls window.external.notify as soon as it loads, which raises ScriptNotify
        /// with the user agent string.
        /// </summary>
        private void UADetectionNavigate()
        {
            if (m_wbFly == null)
            {
                return;
            }

            string html = @"<!DOCTYPE HTML PUBLIC ""-//W3C//DTD HTML 4.01 Transitional//EN"">
                <html>
                <head>
                <script language=""JavaScript"" type=""text/JavaScript"">
                function printUA() {
	                window.external.notify(navigator.userAgent);
                }
                </script>
                </head>
                <body onload=""printUA();""></body>
                </html>";

            m_wbFly.NavigateToString(html);
        } // end of UADetectionNavigate()

        Timer t_wbFly = null;

        void wbFly_ScriptNotify(object sender, NotifyEventArgs e)
        {
            App.m_syndication.OriginalUserAgent = e.Value;
            // Unhooked after the first report, so the value is stored only once.
            m_wbFly.ScriptNotify -= wbFly_ScriptNotify;

            t_wbFly = new Timer(wbFly_TimerProc);
            // A one-shot timer with a 1000 ms due time and a period of 0 fires once, a second
            // later. The browser is removed only after this delay, not inside its own event.
            t_wbFly.Change(1000, 0);
        }

        private void wbFly_TimerProc(object state)
        {
            // The state object is the Timer object.
            Timer t = (Timer)state;
            // The timer is passed to itself as state because the single-argument constructor does
            // that.
            t.Dispose();
            t_wbFly = null;

            // Need to dispatch back to the UI thread to update the UI.
            Deployment.Current.Dispatcher.BeginInvoke(() =>
            {
                remove_wbFly();
            });
        }

        private void remove_wbFly()
        {
            // The browser is removed only once a user agent was stored and the detect flag has
            // been cleared; otherwise it stays in the tree.
            if (m_wbFly != null && App.m_syndication.OriginalUserAgent.Length > 0 && !App.m_syndication.DetectOriginalUA) // but is not null and was used.
            {
                LayoutRoot.Children.Remove(m_wbFly);
                m_wbFly = null;
            }
        } // end of remove_wbFly()

        private void processAfterCurrentLocation()
        {
            // The current location becomes the active location before its state is checked, so
            // later handlers see a CCurrentLocation.
            App.m_location = App.m_currentLocation;
            if (App.m_currentLocation.isGeoLocationOff())
            {
                OnGeoLocationOff(true);
            }
            else
            {
                if (App.m_location.isPointAvailable())
                {
                    HotDealsHandling(true); // Keep this call to clear search error messages.
                }
            }
        } // end of processAfterCurrentLocation()

        //------------------------------------------
        // eula/EULA controls event routine Begins here....
        // eulaOK Button is clicked
        private void OnEulaOKClicked(object sender, RoutedEventArgs e)
        {
            homePage.Visibility = Visibility.Visible;
            eula.Visibility = Visibility.Collapsed;


            // load EULA_Viewed into persistent data store 
            lock (App.m_appSettingsLock)
            {
                // Setup for persistent stoarge 
                IsolatedStorageSettings settings = IsolatedStorageSettings.ApplicationSettings;
                // Only the presence of the key marks the licence as accepted; the stored 0 is not
                // meaningful.
                settings["EULA_Viewed"] = 0;
            }
            // After acceptance the same GPS choice as a fresh install is offered; declining leads
            // to manual entry.
            if (App.userAllowCurrentLocation())
            {
                processAfterCurrentLocation();
                return;
            }

                    // User decided not to use current location. get rid of the location text box.
                    App.m_location = new CManualLocation();
                    OnLocationButtonClicked(null, null); // Call While here. Used only at boot time.

        }

        // eulaCancel Button is clicked
        private void OnEulaCancelClicked(object sender, RoutedEventArgs e)
        {
            App.m_bUserExit = true;

            // not EULA Screen, user said "No" and wants to exit App.
            try
            {
                // Declining leaves through the back stack. On the first page there is nothing to
                // go back to, so an exception is thrown to end the app.
                NavigationService.GoBack();
            }
            catch (System.InvalidOperationException)
            { // handle Invalid Operation Exception

                throw new ApplicationNeedsToExitException(); // Can avoid the possibility to get black page. 
            }
        } // end of OnEulaCancelClicked(object sender, RoutedEventArgs e)

// EULA Screen. SSO Start
        private void LoadEULAData()
        {
            // Load EULA text data from file system
            StreamResourceInfo fileStream = Application.GetResourceStream(new Uri("Data/EULA.txt", UriKind.Relative));
            // A missing resource leaves the licence area empty instead of failing.
            Stream dataStream = fileStream.Stream;

            if (dataStream == null)
            {
                return;
            }

            // Each line of the file becomes its own wrapped TextBlock, and blank lines give
            // spacing.
            using (StreamReader reader = new StreamReader(dataStream))
            {
                while (!reader.EndOfStream)
                {
                    string line = reader.ReadLine();

                    TextBlock text = new TextBlock();
                    text.Text = line;
                    text.FontSize = 22;
                    text.TextWrapping = System.Windows.TextWrapping.Wrap;
                    text.Margin = new Thickness(0, 0, 0, 10);

                    eulaStack.Children.Add(text);
                }
            }
        } // LoadEULAData()
// EULA Screen. SSO End
        
    } // End of public partial class MainPage : PageCommon
} // End of namespace SelreNo
