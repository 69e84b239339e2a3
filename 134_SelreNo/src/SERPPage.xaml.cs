/*
 * Drives a search-results page: it restores or reads the search term, category or deal link, waits
 * for a usable location if needed, starts a search through App.m_syndication and binds the
 * downloaded listings to lbSERPListing. Three popups (location, search term and listing detail)
 * overlay the page; opening one hides the page through HidePage, and ShowPage brings it back,
 * loading results if none are shown yet. The open popup and search inputs are saved to the page
 * State on leaving and read back only when a fresh page instance is navigated to. Location events
 * are subscribed while the page is shown and removed in OnNavigatedFrom, and
 * m_bWaitingForCurrentLocation lets those events start a deferred search.
 */
using System;
using System.Device.Location;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Navigation;
using System.Windows.Threading;
using System.Windows.Controls.Primitives;

using Microsoft.Phone.Controls;
using Microsoft.Phone.Net.NetworkInformation;
using Microsoft.Phone.Tasks;
using Microsoft.Phone.Shell;
using Microsoft.Phone.Info;
using System.ComponentModel;
using Newtonsoft.Json;
using SelreNo.Model;
using SelreNo.View;
using Newtonsoft.Json.Linq;

using Microsoft.Devices;

namespace SelreNo
{
    public partial class SERPPage : PageCommon, IPopupParentPage
    {
        /// <summary>
        /// Keys for values saved in the page State; the search term and category keys also name the
        /// query-string parameters read in OnNavigatedTo.
        /// </summary>
        private const string m_strSearchTermKey = "searchTerm";
        private const string m_strSearchCategoryKey = "searchCategory";
        private const string m_strPopupViewKey = "popupView";
        private const string m_strMIPListingIDKey = "mipListingID";
        private const string m_strMIPUriKey = "mipUri";
        private const string m_strFromDealsKey = "fromDeals";

        private string m_strSearchTerm = "";
        private string m_strSearchCategory = "";
        private string m_strMIPUri = "";
        private string m_strMIPListingID = "";
        /// <summary>
        /// True until the first OnNavigatedTo on this instance; it tells a freshly built page,
        /// whose fields must come from State or the query string, from one returning with its
        /// fields intact.
        /// </summary>
        private bool newPageInstance;
        /// <summary>
        /// Set once a result list has been bound; ShowPage starts a new search only while this is
        /// false.
        /// </summary>
        private bool m_bSERPViewHasContent;
        /// <summary>
        /// Which popup OpenView reopens; restored from State, or forced to mipPopupView when the
        /// page came from a deal link.
        /// </summary>
        private enumViewState m_enumPopupViewState = enumViewState.defaultView;
        /// <summary>
        /// True when the page was opened from a deal link; it makes Back leave the page instead of
        /// closing the detail popup, and is cleared once a search starts.
        /// </summary>
        private bool m_bFromDeals = false;
        private PageOrientation lastOrientation;
        /// <summary>
        /// Set when a search must wait for a location; the current-location and manual-location
        /// handlers clear it and start the search.
        /// </summary>
        private bool m_bWaitingForCurrentLocation;

        public SERPPage()
        {
            InitializeComponent();

            // Static events hold this page; they are removed in OnNavigatedFrom and added again
            // when the page is shown.
            addLocationHandlers();
            lastOrientation = Orientation;

            locationPopup.setParentPage(this);
            searchTermPopup.setParentPage(this);
            mipPopup.setParentPage(this);
            newPageInstance = true;
        }

        private void SERPList_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            ListBox listBox = sender as ListBox;
            // SelectedIndex is -1 when the selection is cleared, and that change opens nothing.
            if (listBox.SelectedIndex < 0)
            {
                return;
            }

            // Items are the CSERPListing objects bound in OnListingsDownloaded; the detail popup
            // is built from the listing ID alone.
            CSERPListing selectedItem = (CSERPListing)listBox.SelectedItem;
            ShowMIPPopup(selectedItem.ListingID);
        }

        protected override void OnNavigatedFrom(NavigationEventArgs e)
        {
            base.OnNavigatedFrom(e);
            // The search inputs and the open popup are saved so a page rebuilt later can reopen
            // the same view.
            StateUtils.PreserveState(State, m_strSearchTermKey, m_strSearchTerm);
            StateUtils.PreserveState(State, m_strSearchCategoryKey, m_strSearchCategory);
            StateUtils.PreserveState(State, m_strPopupViewKey, getPopupViewState());
            StateUtils.PreserveState(State, m_strMIPListingIDKey, m_strMIPListingID);
            StateUtils.PreserveState(State, m_strMIPUriKey, m_strMIPUri);
            StateUtils.PreserveState(State, m_strFromDealsKey, m_bFromDeals);

            // This marker is what OnNavigatedTo checks to know the saved values exist.
            State["SERPPageState"] = true;
            newPageInstance = false;

            // Detaching releases the page from the static events so it stops reacting to location
            // changes while away.
            removeLocationHandlers();
        }

        private void addLocationHandlers()
        {
            App.m_currentLocation.m_currentLocationDetected += OnCurrentLocationDetected;
            App.m_currentLocation.m_currentLocationNameFound += OnCurrentLocationNameFound;
            CManualLocation.m_manualLocationReady += OnManualLocationReady;
        }

        private void removeLocationHandlers()
        {
            App.m_currentLocation.m_currentLocationDetected -= OnCurrentLocationDetected;
            App.m_currentLocation.m_currentLocationNameFound -= OnCurrentLocationNameFound;
            CManualLocation.m_manualLocationReady -= OnManualLocationReady;
        }

        protected override void OnNavigatedTo(NavigationEventArgs e)
        {
            base.OnNavigatedTo(e);

            if (newPageInstance)
            {
                // Saved State wins over the query string, so a rebuilt page reopens its previous
                // view rather than the original link.
                if (State.ContainsKey("SERPPageState"))
                {
                    m_strSearchTerm = (string)StateUtils.RestoreState(State, m_strSearchTermKey, "");
                    m_strSearchCategory = (string)StateUtils.RestoreState(State, m_strSearchCategoryKey, "");
                    m_enumPopupViewState = (enumViewState)StateUtils.RestoreState(State, m_strPopupViewKey, enumViewState.defaultView);
                    m_strMIPListingID = (string)StateUtils.RestoreState(State, m_strMIPListingIDKey, "");
                    m_strMIPUri = (string)StateUtils.RestoreState(State, m_strMIPUriKey, "");
                    m_bFromDeals = (bool)StateUtils.RestoreState(State, m_strFromDealsKey, false);
                }
                else if (NavigationContext.QueryString.ContainsKey(m_strSearchTermKey))
                {
                    m_strSearchTerm = NavigationContext.QueryString[m_strSearchTermKey];
                    if (NavigationContext.QueryString.ContainsKey(m_strSearchCategoryKey))
                    {
                        m_strSearchCategory = NavigationContext.QueryString[m_strSearchCategoryKey];
                    }
                    m_bFromDeals = false;

                }
                else if (NavigationContext.QueryString.ContainsKey("dealUri"))
                {
                    m_strMIPUri = NavigationContext.QueryString["dealUri"];
                    m_bFromDeals = true;
                }
                newPageInstance = false;
            }
            else
            {
                // Removing before adding keeps a returning page from holding two subscriptions to
                // the same event.
                removeLocationHandlers();
                addLocationHandlers();
            }

            // A category chosen on the browse page overrides everything: it becomes both term and
            // category, is consumed by clearing App.m_strBrowseCategory, and resets the view to
            // the plain list.
            if (App.m_strBrowseCategory.Length > 0)
            {
                m_strSearchTerm=m_strSearchCategory = App.m_strBrowseCategory;
                App.m_strBrowseCategory = "";
                m_bFromDeals = false;
                m_enumPopupViewState = enumViewState.defaultView;
            }

            searchTermStatic.Text = m_strSearchTerm;
            if (App.m_location.isAddressAvailable())
            {
                locationText.Text = App.m_location.getDisplayAddress();
            }

            // A deal link always lands in the detail popup, whatever popup state was restored.
            if (m_bFromDeals)
            {
                m_enumPopupViewState = enumViewState.mipPopupView;
            }
            // Only the plain list view logs the request at this point.
            if (m_enumPopupViewState==enumViewState.defaultView)
            {
                trackRequestLog();
            }
            OpenView();
        }
        private int getSearchTypeId()
        {
            // A free-text search (empty category) gives -1; a category search gives 58 when
            // App.m_bPromoClick is set and 59 otherwise.
            int nSearchTypeID = -1;
            if (m_strSearchCategory.Length > 0 )
            {
                if (App.m_bPromoClick)
                {
                    nSearchTypeID = 58;
                }
                else
                {
                    nSearchTypeID = 59;
                }
            }
            return nSearchTypeID;
        }
        private void trackRequestLog()
        {
            // List type is 3 for a category search and 2 for a text search; clearing
            // App.m_bPromoClick afterwards limits type id 58 to the first request logged after the
            // flag was set.
            int nListType = (m_strSearchCategory.Length > 0) ? 3 : 2;
            App.m_syndication.submitRequestLog(nListType, nListType, getSearchTypeId(), m_strSearchTerm);
            App.m_bPromoClick = false;
        }

        // INPUT ASSIST
        protected override void OnBackKeyPress(System.ComponentModel.CancelEventArgs e)
        {
            // Back closes the first open popup in the order location, search term, detail; a
            // detail popup opened from a deal link is left open, so Back leaves the page.
            bool bIsHandled = false;
            if (locationPopup.IsOpen)
            {
                locationPopup.IsOpen = false;
                bIsHandled = true;
            }
            else if (searchTermPopup.IsOpen)
            {
                searchTermPopup.IsOpen = false;
                bIsHandled = true;
            }
            else if (mipPopup.IsOpen && !m_bFromDeals)
            {
                mipPopup.IsOpen = false;
                bIsHandled = true;
            }

            if (bIsHandled)
            {
                // cancel the page back navigation
                e.Cancel = true;
                // ShowPage shows the list again and starts a search if no results were loaded yet.
                ShowPage();
            }
            else
            {
                base.OnBackKeyPress(e);
            }

            // The click is logged whether Back closed a popup or left the page.
            App.m_syndication.submitClickLog("1686", "", "");
        }
        private void loadListingResults()
        {
            // Attaching before Search means a completion raised during Search is still handled;
            // OnListingsDownloaded detaches it, so each call handles one download.
            App.m_syndication.m_listingsDownloadedDelegate += OnListingsDownloaded;
            App.m_syndication.Search(m_strSearchTerm);
            lbSERPListing.Visibility = Visibility.Collapsed;
            loadingStatus.IsOpen = true;
            loadingProgress.IsIndeterminate = true;
            // After a regular search the page stops acting as a deal-link page, so Back closes the
            // detail popup again.
            m_bFromDeals = false;
        }

        private void OnListingsDownloaded()
        {
            App.m_syndication.m_listingsDownloadedDelegate -= OnListingsDownloaded;
            // Setting m_bSERPViewHasContent before ShowPage keeps ShowPage from starting another
            // search.
            lbSERPListing.ItemsSource = App.m_businessSerp.GetData();
            m_bSERPViewHasContent = true;
            loadingStatus.IsOpen = false;
            loadingProgress.IsIndeterminate = false;
            mipPopup.IsOpen = false;
            ShowPage();

            lbSERPListing.Visibility = Visibility.Visible;
        }

        public void ShowPage()
        {
            homeSERPPage.Opacity = 1;
            ApplicationBar.IsVisible = true;
            if (!m_bSERPViewHasContent)
            {
                loadListingResults();
            }
            trackRequestLog();
        }

        public void HidePage(bool bShowAppBar = false)
        {
            // With bShowAppBar false (location and search popups) the detail popup is closed and
            // the application bar hidden; ShowMIPPopup passes true to keep both.
            homeSERPPage.Opacity = 0;
            if (!bShowAppBar)
            {
                mipPopup.IsOpen = false;
                ApplicationBar.IsVisible = false;
            }
        }

        public void UserChangedLocation(bool bUpdateDisplayOnly)
        {
            // Only the label is refreshed; no new search starts here.
            if (App.m_location.isAddressAvailable())
            {
                locationText.Text = App.m_location.getDisplayAddress();
            }
        }

        public void SearchGo(string strSearchTerm, string strSearchCategory = "")
        {
            // A new search always starts, even when results are shown; an omitted category makes
            // it a text search.
            m_strSearchTerm = strSearchTerm;
            m_strSearchCategory = strSearchCategory;

            //React to new search term
            searchTermStatic.Text = m_strSearchTerm;
            loadListingResults();
        }

        public enumViewState getPopupViewState()
        {
            // determine state of 'back'
            if (locationPopup.IsOpen)
            {
                return enumViewState.locationView;
            }
            else if (searchTermPopup.IsOpen)
            {
                return enumViewState.searchTermView;
            }
            else if (mipPopup.IsOpen)
            {
                return enumViewState.mipPopupView;
            }
            return enumViewState.defaultView;
        }

        public void OpenView()
        {
            switch (m_enumPopupViewState)
            {
                default:
                    // With a location point the search starts at once; otherwise a later location
                    // event starts it.
                    if (App.m_location.isPointAvailable())
                    {
                        loadListingResults();
                        return;
                    }

                    // wait for gps location
                    m_bWaitingForCurrentLocation = true;
                    return;
                case enumViewState.locationView:
                    // Null arguments are fine because these handlers do not read sender or
                    // arguments.
                    OnLocationButtonClicked(null, null);
                    return;
                case enumViewState.searchTermView:
                    AppBarIcon_SearchClicked(null, null);
                    return;
                case enumViewState.mipPopupView:
                    ShowMIPPopup(m_strMIPListingID);
                    return;
            }

        }

        private void OnCurrentLocationDetected()
        {
            // Ignored unless the active location is the device's current location, so a manual
            // location's label and search are not disturbed.
            if (!(App.m_location is CCurrentLocation))
            {
                return;
            }
            else if (App.m_currentLocation.isPointAvailable())
            {
                locationText.Text = "Current Location";
                if (m_bWaitingForCurrentLocation )
                {
                    // Could be viewing from a deeplink, or the user made Current Location
                    // the location and wants to see results near it
                    m_bWaitingForCurrentLocation = false;
                    loadListingResults();
                }
            }
            else if (App.m_currentLocation.isLocationNoData())
            {
                // This is NOT an error, this says we are searching
                // keep waiting for a valid point
                return;
            }
            else
            {
                OnGeoLocationOff();
            }
        }


        private void OnGeoLocationOff()
        {
            App.OnGeoLocationOff();
        }

        private void OnCurrentLocationNameFound()
        {
            if (App.m_location is CCurrentLocation)
            {
                // The label changes only while current location is the active location.
                locationText.Text = App.m_location.getDisplayAddress();
            }
        }

        private void OnManualLocationReady()
        {
            // Unlike the current-location handler, this applies whatever location is active
            // without checking its type.
            locationText.Text = App.m_location.getDisplayAddress();
            if (m_bWaitingForCurrentLocation)
            {
                m_bWaitingForCurrentLocation = false;
                loadListingResults();
            }
        }

        private void OnLocationButtonClicked(object sender, RoutedEventArgs e)
        {
            HidePage();
            locationPopup.IsOpen = true;
            App.m_syndication.submitClickLog("292", "", "");
        }

        private void OnLocationImageClicked(object sender, RoutedEventArgs e)
        {
            // Without the user's permission nothing happens, not even the click log.
            if (!App.userAllowCurrentLocation())
            {                
                return;
            }
            if (App.m_currentLocation.isGeoLocationOff())
            {
                OnGeoLocationOff();
            }
            else
            {
                // Marking the page as waiting lets OnCurrentLocationDetected start the search once
                // a point is available.
                m_bWaitingForCurrentLocation = true;
                App.m_currentLocation.useLastKnownLocation();
            }
            App.m_syndication.submitClickLog("315", "", "");
        }

        private void ShowMIPPopup(string strMIPListingID)
        {
            HidePage(true);
            mipPopup.IsOpen = true;

            m_strMIPListingID = strMIPListingID;
            if (strMIPListingID.Length > 0)
            {
                m_strMIPUri = String.Format("http://{0}/get_business?business_id={1}", App.m_syndication.getYPHost(), strMIPListingID);
                App.m_syndication.submitRequestLog(120, -1, -1, "");
            }
            mipPopup.Navigate(new Uri(m_strMIPUri, UriKind.Absolute));
        }

        private void AppBarIcon_HomeClicked(object sender, EventArgs e)
        {
            // Goes back only when a back entry exists; the click is logged either way.
            if (NavigationService.CanGoBack)
            {
                NavigationService.GoBack();
            }
            App.m_syndication.submitClickLog("300", "", "");
        }

        private void AppBarIcon_SearchClicked(object sender, EventArgs e)
        {
            HidePage();
            searchTermPopup.IsOpen = true;
            App.m_syndication.submitClickLog("1616", "", "");
        }

        private void AppBarIcon_BrowseClicked(object sender, EventArgs e)
        {
            NavigationService.Navigate(new Uri("/BrowseCategoryPage.xaml", UriKind.Relative));
            App.m_syndication.submitClickLog("1228", "", "");
        }
        private void ApplicationBar_StateChanged(object sender, ApplicationBarStateChangedEventArgs e)
        {

            ApplicationBar b = sender as ApplicationBar;
            // The bar is fully opaque while its menu is expanded and 0.8 opaque otherwise.
            if (e.IsMenuVisible)
            {
                b.Opacity = 1.0;
            }
            else
            {
                b.Opacity = 0.8;
            }
        }
    }
}
