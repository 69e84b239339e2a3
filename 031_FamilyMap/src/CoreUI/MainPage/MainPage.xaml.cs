/*
 * Runs the main panorama screen. It shows one panorama item per tracked asset, each holding a
 * MainPageUC map control, and after them one menu item. On any navigation other than Back it
 * requests the asset list, builds the items in sorted order with a colour for each position, then
 * starts a one-shot timer that syncs the refresh button. Locating starts from asset selection, the
 * refresh app-bar button, a tapped toast or a relocate request. Success and failure callbacks from
 * AssetsLocatingManager are posted to the dispatcher and update the control whose panorama item
 * Tag equals the asset id. They raise a toast when that asset is not the selected item. Asset add
 * and remove events insert or remove items and recolour the circles, and logout clears every
 * manager and the back stack.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Media.Imaging;
using System.Windows.Navigation;
using Microsoft.Phone.Controls;
using System.ComponentModel;
using System.Device.Location;
using System.IO;
using System.Runtime.InteropServices.WindowsRuntime;
using Microsoft.Phone.Maps.Controls;
using Microsoft.Phone.Shell;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Ink;
using CyvoTro;
using static CyvoTro.Constants;
using DALVERO;
using LLDataManager;
using LLFinderAPI;
using Microsoft.Phone.Controls.Primitives;
using System.Windows.Threading;
using RenraVel;
using System.Threading;

namespace FamilyMap.UI 
{
    public partial class MainPage : ApplicationSettingsPage
    {
        /// <summary>
        /// One-shot timer created by LastLocateResultTimer. It is only assigned there, so it is
        /// built at most once per page instance.
        /// </summary>
        private Timer                             timer                       = null;
        /// <summary>
        /// Tag of the trailing menu panorama item. Every asset item's Tag is its asset id, so this
        /// value tells the menu apart, for example in OnBackKeyPress.
        /// </summary>
        private long                              settingsMenuId              = -100;
        /// <summary>
        /// Set just before navigating to the large map page and cleared in OnNavigatedTo. While it
        /// is true, LocateAssetSuccess raises no success toast from this page.
        /// </summary>
        private bool                              showToastOnLargeMapPage     = false;

        // Constructor
        public MainPage()
        {
            // The panorama must exist before any handler below can run, because every handler
            // looks items up in panorama_main.
            this.InitializeComponent();

            // Handlers are attached to shared singleton managers, so their events reach this page
            // instance whichever page is on screen.
            AssetsManager.Instance.assetImageUpdatedDelegate      += AssetImageUpdatedCallBack;
            AssetsManager.Instance.newAssetAddedDelegate          += NewAssetAdded;
            AssetsManager.Instance.assetRemovedDelegate           += AssetDeleted;
            NotificationManager.Instance.toastNavigationDelegate  += ToastNavigationHandler;
            AssetsLocatingManager.Instance.successCallback        += LocateAssetSuccess;
            AssetsLocatingManager.Instance.webExceptionThrownFrmServer += LocateAssetFailed;
            AssetsLocatingManager.Instance.failedCallback         += AssetsLocatingFailed;
            AssetsLocatingManager.Instance.triggerRelocatingDelegate += RelocatingAsset;
            EventManager.EventMan().OnLocatingTimeEvent           += LocatingTimeEventRece;
        }

        // Trigger refresh bar button state change, to make sure the refresh button can be reenabled if time exceed the gap.
        public void LastLocateResultTimer()
        {
            // The null check makes repeated calls after later asset-list loads reuse the timer
            // that already exists instead of creating another.
            if (timer == null)
            {
                // Due time 2000 ms with period Timeout.Infinite fires the callback once, about two
                // seconds after creation.
                timer = new Timer(state =>
                {
                    // Timer callbacks run on a thread-pool thread, so the app-bar and event work
                    // is posted to the UI dispatcher.
                    Deployment.Current.Dispatcher.BeginInvoke(delegate
                    {
                        ChangeRefreshBarButtonState();
                        // The refresh button state is set first, then EventManager is asked to
                        // check how old the located results are.
                        EventManager.EventMan().CheckingLocatedTime();
                    });
                }, null, 2000, Timeout.Infinite);
            }
        }

        public void LocatingTimeEventRece(Object obj, EventArgs args)
        {
            // The cast requires the event to carry a LocatingTimeEvent; other EventArgs types
            // would throw InvalidCastException here.
            LocatingTimeEvent evt = (LocatingTimeEvent)args;
            switch (evt.familyMapEventType)
            {
                // Only this event type is handled, and it redraws an accuracy circle for every
                // asset that has a successful result.
                case FamilyMapEventType.REFRESH_SIZE_CIRCLE:
                    foreach (TAsset item in AssetsManager.Instance.AssetList)
                    {
                        // A result is looked up by asset id first, then by contact phone as a
                        // fallback.
                        TLocateJobSuccess locateResult = AssetsLocatingManager.Instance.GetSuccessLocatedResultById(item.id);
                        if (locateResult == null)
                        {
                            locateResult = AssetsLocatingManager.Instance.GetSuccessLocatedResultByPhoneNumber(item.contactPhone);
                            if (locateResult != null)
                            {
                                // A result found by phone gets its assetId rewritten to the asset
                                // owning that phone, so the control lookup below finds the right
                                // panorama item.
                                locateResult.assetId = AssetsManager.Instance.GetAssetIdByContactPhone(item.contactPhone);
                            }
                        }
                        if (locateResult != null) 
                        {
                            MainPageUC mainPageControl = MainPageControlFromAssetId(locateResult.assetId);
                            if (mainPageControl != null)
                            {
                                TLongLat result = locateResult.result.longLat;
                                TAccuracy accuracy = locateResult.result.accuracy;
                                try 
                                { 
                                    // GeoCoordinate throws ArgumentOutOfRangeException for a
                                    // latitude outside -90..90, a longitude outside -180..180 or a
                                    // negative accuracy. The catch skips that one asset so the
                                    // loop goes on to the rest.
                                    GeoCoordinate center = new GeoCoordinate(MapUtils.GetDoubleFromLatAndLog(result.latitude), MapUtils.GetDoubleFromLatAndLog(result.longitude), 0, accuracy.majorRadius, 0, 0, 0); 
                                    // majorRadius is passed as horizontal accuracy, which the
                                    // control uses as the circle's centre and size source.
                                    mainPageControl.AddCircle(center);
                                }
                                catch (ArgumentOutOfRangeException e) {}
                            }
                        }
                    }
                    break;
            }
        }

        private void ToastNavigationHandler(object sender, TWP8ToastType toastType)
        {
            // The sender must be a ToastHandler whose Tag is a boxed long asset id; any other Tag
            // type fails the unboxing cast.
            ToastHandler toastHandler = (ToastHandler)sender;
            long assetid = (long)toastHandler.Tag;
            // Only NEW_LOCATION toasts are acted on; every other toast type is ignored.
            if (toastType == TWP8ToastType.NEW_LOCATION)
            {
                this.Dispatcher.BeginInvoke(() =>
                {
                    RenraVelEngine.Instance.Track(ATTFM_WP8_GAEvents.TOASTSURFACED.ToString(), R.GetResourceString("BACKGROUND_NEW_LIST"), ATTFM_WP8_GAEvents.TOASTCLICKED.ToString());
                    MainPageUC mainPageControl = MainPageControlFromAssetId(assetid);
                    if(mainPageControl != null)
                    {
                        // The control's own Try Again handler is reused with null arguments, so a
                        // tapped toast runs the same locate path as the on-screen button.
                        mainPageControl.Button_Try_Again_Click(null, null);
                    }
                });
            }
        }

        /// <summary>
        /// Invoked through AssetsLocatingManager's triggerRelocatingDelegate and from
        /// RefreshBarButtonTapped. It expects a panorama item to exist for assetID.
        /// </summary>
        private void RelocatingAsset(long assetID)
        {
            MainPageUC mainPageControl = MainPageControlFromAssetId(assetID);
            // The progress bar is shown before the relocate request, so it is visible while the
            // job runs.
            mainPageControl.ProgressBarVisibility(true);
            AssetsLocatingManager.Instance.RelocateAsset(assetID);
            // The button state is recomputed after RelocateAsset so it reflects the new job
            // status, which normally disables refresh.
            ChangeRefreshBarButtonState();
            RenraVelEngine.Instance.Track(ATTFM_WP8_GAEvents.LOCATION.ToString(), R.GetResourceString("LOCATE_TRY_AGAIN"), ATTFM_WP8_GAEvents.LOCATE_RETRY.ToString());

            mainPageControl.UpdateAddress();
        }

        private void AssetImageUpdatedCallBack(long assetId)
        {
        }

        private void AssetRenamedCallBack(long assetId, String name)
        {
        }

        private void AssetDeleted(long assetId)
        {            
            // Posted to the dispatcher because the manager may raise this event off the UI thread
            // and panorama items can only change on it.
            Dispatcher.BeginInvoke(() =>
                {                
                    foreach (PanoramaItem item in panorama_main.Items)
                    {
                        // The cast works for the menu item too, since its Tag is the long
                        // settingsMenuId.
                        long assetDeletedID = (long)item.Tag;
                        if (assetDeletedID == assetId)
                        {
                            MainPageUC mainPageControl = item.Content as MainPageUC;
                            if (mainPageControl != null)
                            {
                                // The callbacks are cleared so that the removed control can no
                                // longer call AssetSelected, ScheduleClicked and the rest on this
                                // page.
                                mainPageControl.selectedAssetCallback = null;
                                mainPageControl.scheduleClickCallback = null;
                                mainPageControl.historyClickCallback = null;
                                mainPageControl.mainMapScreenCallback = null;
                            }
                            panorama_main.Items.Remove(item);
                            // The loop stops right after the Items collection changes, so the
                            // enumeration never continues over a modified collection.
                            break;
                        }
                    }

                    // Circle colours are refreshed on the items that remain after the removal.
                    ChangeCircleColor();
                });
        }

        private void NewAssetAdded(long assetId)
        {            
                Dispatcher.BeginInvoke(() =>
                {
                    
                    // This is the asset's position in the manager's ordering, which matches the
                    // panorama order built in SetItemsFromAssets.
                    int index = AssetsManager.Instance.GetIndexByAssetId(assetId);
                    // With the menu item last, any index below Count inserts ahead of it. For
                    // example, with 3 assets plus the menu (Count 4), index 3 puts the new asset
                    // before the menu, which moves to 4. An index equal to Count or greater is not
                    // inserted.
                    if (index < panorama_main.Items.Count)
                    {
                        ItemViewModel itemModel = AssetsManager.Instance.GetItemViewModelByID(assetId);
                        PanoramaItem newItem = new PanoramaItem();
                        MainPageUC mainPageControl = new MainPageUC(itemModel);
                        // These are the same four callbacks SetItemsFromAssets wires, so added
                        // items behave like the ones built at load.
                        mainPageControl.selectedAssetCallback  += AssetSelected;                        
                        mainPageControl.scheduleClickCallback  += ScheduleClicked;
                        mainPageControl.historyClickCallback   += HistoryClicked;
                        mainPageControl.mainMapScreenCallback  += ShowLargeMapScreen;
                        newItem.Tag = itemModel.Id;
                        newItem.Content = mainPageControl;
                        panorama_main.Items.Insert(index, newItem);
                    }
                    // Recolouring runs even when no item was inserted.
                    ChangeCircleColor();
                });
        }

        protected void ChangeCircleColor()
        {
            // Items whose content is not a MainPageUC, such as the menu, are skipped by the
            // as-cast null check.
            foreach (PanoramaItem item in panorama_main.Items) 
            {
                MainPageUC mainPageControl = item.Content as MainPageUC;
                if (mainPageControl != null)
                {
                    mainPageControl.RefreshCircleColor();
                }
            }
        }

        private void AssetSelected(long id)
        {
            CheckAndLocateAsset(id);
        }

        /// <summary>
        /// Three paths: a successful result only recentres the map, a failed result starts a
        /// relocate, and no result (or no control) starts a first locate.
        /// </summary>
        private void CheckAndLocateAsset(long assetId)
        {
            TLocatedJob locateResult = AssetsLocatingManager.Instance.GetLocatedResultById(assetId);
            MainPageUC mainPageControl = MainPageControlFromAssetId(assetId);
            if (locateResult != null && mainPageControl != null)
            {
                if (locateResult.locateJob is TLocateJobSuccess)
                {
                    TLocateJobSuccess locationJobSucessResult = (TLocateJobSuccess)locateResult.locateJob;
                    TLongLat result = locationJobSucessResult.result.longLat;
                    TAccuracy accuracy = locationJobSucessResult.result.accuracy;
                    // majorRadius becomes the coordinate's horizontal accuracy. Unlike
                    // LocatingTimeEventRece and ShowLocateSuccess, an out-of-range value here is
                    // not caught.
                    GeoCoordinate currentCenter = new GeoCoordinate(MapUtils.GetDoubleFromLatAndLog(result.latitude), MapUtils.GetDoubleFromLatAndLog(result.longitude), 0, accuracy.majorRadius, 0, 0, 0);
                    // The parabolic animation moves the map to the last known position without any
                    // new network locate.
                    mainPageControl.SetView(currentCenter, MapAnimationKind.Parabolic);
                } 
                else if(locateResult.locateJob is TLocateJobFailure)
                {
                    mainPageControl.ProgressBarVisibility(true);
                    AssetsLocatingManager.Instance.RelocateAsset(assetId);
                    RenraVelEngine.Instance.Track(ATTFM_WP8_GAEvents.LOCATION.ToString(), R.GetResourceString("LOCATE_TRY_AGAIN"), ATTFM_WP8_GAEvents.LOCATE_RETRY.ToString());
                    ChangeRefreshBarButtonState();
                }
            }
            else
            {
                // With no control the locate still starts; only the progress bar is skipped.
                if (mainPageControl != null)
                {
                    mainPageControl.ProgressBarVisibility(true);
                }
                LocateAsset(assetId);
                ChangeRefreshBarButtonState();
            }            
        }

        private void ScheduleClicked(long id)
        {
            NavigationService.Navigate(new Uri("/CoreUI/Schedule/SchedulePanorama.xaml?id=" + id, UriKind.Relative));
        }

        private void HistoryClicked(long id)
        {
            NavigationService.Navigate(new Uri("/CoreUI/History/HistoryPage.xaml?assetId=" + id , UriKind.Relative));
        }

        private void ShowLargeMapScreen(long id)
        {
            showToastOnLargeMapPage = true;
            NavigationService.Navigate(new Uri("/CoreUI/MainLargeMapPage/MainLargeMapPage.xaml?assetId=" + id, UriKind.Relative));
        }

        /// <summary>
        /// Linear search over panorama items by Tag. It returns null when no item matches, and also
        /// when the match is the menu item, whose content is not a MainPageUC.
        /// </summary>
        private MainPageUC MainPageControlFromAssetId(long assetId)
        {
            foreach (PanoramaItem item in panorama_main.Items)
            {
                long id = (long)item.Tag;
                if (id == assetId)
                {
                    return item.Content as MainPageUC;
                }
            }
            return null;
        }

        /// <summary>
        /// Builds every panorama item from AssetsManager.AssetList and must run on the UI thread.
        /// GetAssetListSuccess calls it through the dispatcher.
        /// </summary>
        public void SetItemsFromAssets() 
        {
            MainViewModel mainViewModel = new MainViewModel();
            if (AssetsManager.Instance.AssetList != null)
            {
                List<string> allNames = new List<string>();
                List<long> allIds = new List<long>();
                List<string> allPhoneNumbers = new List<string>();
                List<LLColorBrush> colorBushs = new List<LLColorBrush>();
                List<LLColorBrush> titleColorBrushs = new List<LLColorBrush>();

                // Colours are first assigned in list order. For example, the third asset starts
                // with ColorForIndex(2), and every title colour starts at the default state
                // colour.
                for(int i = 0; i < AssetsManager.Instance.AssetList.Count; i++)
                {
                    colorBushs.Add(new LLColorBrush(CyvoTro.ColorSelector.ColorForIndex(i)));
                    titleColorBrushs.Add(new LLColorBrush(CyvoTro.ColorSelector.GetDefaultStateColor()));
                }

                foreach (TAsset asset in AssetsManager.Instance.AssetList)
                {
                    allNames.Add(asset.name);
                    allIds.Add(asset.id);
                    allPhoneNumbers.Add(asset.contactPhone);
                }

                // The five lists are parallel: entry i of each belongs to the i-th asset of
                // AssetList.
                mainViewModel.setItemsWithByteArry(allIds, allNames, "locate now", colorBushs, titleColorBrushs, allPhoneNumbers);
                AssetsManager.Instance.AssetListModel = mainViewModel;

                // Sorting reorders the model's items, so the colours from list order no longer
                // match screen positions.
                AssetsManager.Instance.SortItemModel();

                // Colours are reassigned by sorted position. After sorting, whichever item is
                // first gets ColorForIndex(0), the second ColorForIndex(1), and so on.
                for (var i = 0; i < mainViewModel.Items.Count; i++)
                {
                    mainViewModel.Items[i].LLColor = new LLColorBrush(CyvoTro.ColorSelector.ColorForIndex(i));
                }

                foreach (ItemViewModel item in AssetsManager.Instance.AssetListModel.Items)
                {
                    PanoramaItem newItem = new PanoramaItem();
                    MainPageUC mainPageControl = new MainPageUC(item);
                    TAsset asset = AssetsManager.Instance.GetAssetById(item.Id);
                    
                    mainPageControl.selectedAssetCallback += AssetSelected;                    
                    mainPageControl.scheduleClickCallback += ScheduleClicked;
                    mainPageControl.historyClickCallback += HistoryClicked;
                    mainPageControl.mainMapScreenCallback += ShowLargeMapScreen;
                    // The Tag is the asset id that MainPageControlFromAssetId and the app-bar
                    // handlers read back to find the asset.
                    newItem.Tag = item.Id;
                    newItem.Content = mainPageControl;
                    panorama_main.Items.Add(newItem);
                    // Addresses are refreshed only when EventManager's current locate event is
                    // REFRESH_SIZE_CIRCLE and the asset is known.
                    if (asset != null && EventManager.EventMan().locateEvent.familyMapEventType == FamilyMapEventType.REFRESH_SIZE_CIRCLE)
                    {
                        TLocateJobSuccess locateResult = AssetsLocatingManager.Instance.GetSuccessLocatedResultById(asset.id);
                        if (locateResult == null)
                        {
                            // Same id-then-phone lookup as LocatingTimeEventRece, with the assetId
                            // rewritten on a phone match.
                            locateResult = AssetsLocatingManager.Instance.GetSuccessLocatedResultByPhoneNumber(asset.contactPhone);
                            if (locateResult != null) 
                            {
                                locateResult.assetId = AssetsManager.Instance.GetAssetIdByContactPhone(asset.contactPhone);
                            }
                        }                        
                        if (locateResult != null)
                        {
                            // Only items added so far can be found. A phone match that resolves to
                            // an asset later in the sorted order returns null and is skipped.
                            MainPageUC mainPageControl1 = MainPageControlFromAssetId(locateResult.assetId);
                            if (mainPageControl1 != null)
                            {
                                TLongLat result = locateResult.result.longLat;
                                TAccuracy accuracy = locateResult.result.accuracy;
                                mainPageControl1.UpdateAddress();
                            }
                        }
                    }
                }
                {
                    // The menu item is appended after all asset items, so it is always last.
                    // PanoramaSelectionChanged and OnBackKeyPress depend on that position.
                    PanoramaItem newItem = new PanoramaItem();

                    MainMenuUC mainMenu = new MainMenuUC();

                    mainMenu.placesTappedCallback += MainMenuPlacesTappedCallback;
                    mainMenu.schedulesTappedCallback += MainMenuSchedulesTappedCallback;
                    mainMenu.historyTappedCallback += MainMenuHistoryTappedCallback;
                    mainMenu.settingsTappedCallback += MainMenuSettingsTappedCallback;
                    mainMenu.logoutTappedCallback += MainMenuLogoutTappedCallback;

                    newItem.Content = mainMenu;
                    newItem.Tag = settingsMenuId;
                    panorama_main.Items.Add(newItem);
                    // The first asset, or the menu when there are no assets, is the item shown
                    // when the panorama opens.
                    panorama_main.DefaultItem = panorama_main.Items[0];
                }
            }
        }

        private void PanoramaSelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // The last item is the menu, and the app bar is hidden there because its buttons act
            // on an asset.
            if (panorama_main.SelectedIndex == panorama_main.Items.Count - 1)
            {
                ApplicationBar.IsVisible = false;
            }
            else
            {
                ApplicationBar.IsVisible = true;
                ChangeRefreshBarButtonState();
            }
        }

        public void ChangeRefreshBarButtonState()
        {
            // Requires a valid SelectedIndex; the selected item's Tag is the asset id to check.
            PanoramaItem mainPageItem = (PanoramaItem)panorama_main.Items[panorama_main.SelectedIndex];
            if (mainPageItem.Tag == null)
            {
                return;
            } 
            long id = (long)mainPageItem.Tag;
            // The refresh button must be the third button (index 2) of ApplicationBar.Buttons.
            ApplicationBarIconButton refreshBarBtn = (ApplicationBarIconButton)ApplicationBar.Buttons[2];
            switch (AssetsLocatingManager.Instance.GetLocatingJobStatus(id))
            {
                // A finished job, whether it succeeded or failed, can be refreshed.
                case TLocatedStatus.SUCCESS:
                case TLocatedStatus.FAILURE:
                    refreshBarBtn.IsEnabled = true;
                    break;

                case TLocatedStatus.LOCATING:
                case TLocatedStatus.PENDING:
                    refreshBarBtn.IsEnabled = false;
                    break;

                // RELOCATED also keeps refresh disabled. Statuses not listed leave the button as
                // it was.
                case TLocatedStatus.RELOCATED:
                    refreshBarBtn.IsEnabled = false;
                    break;
                default: break;
            }
        }

        private void MainMenuPlacesTappedCallback()
        {
            this.NavigationService.Navigate(new Uri("/CoreUI/Places/Place.xaml", UriKind.Relative));
        }

        private void MainMenuSchedulesTappedCallback()
        {
            this.NavigationService.Navigate(new Uri("/CoreUI/Schedule/SchedulePanorama.xaml", UriKind.Relative));
        }

        private void MainMenuHistoryTappedCallback()
        {
            this.NavigationService.Navigate(new Uri("/CoreUI/History/HistoryPage.xaml", UriKind.Relative));
        }

        private void MainMenuSettingsTappedCallback()
        {
            Uri uri = new Uri("/CoreUI/Settings/Settings.xaml", UriKind.Relative);
            this.NavigationService.Navigate(uri);
        }

        private void MainMenuLogoutTappedCallback()
        {
            // Sign-out is tracked before the caches are cleared.
            RenraVelEngine.Instance.Track(ATTFM_WP8_GAEvents.SETTINGS.ToString(), "", ATTFM_WP8_GAEvents.SIGN_OUT.ToString());
            // Manager state is cleared before navigating, so the login page starts with no session
            // or cached assets.
            ClearCacheData();
            // autologin=false stops the login page from signing straight back in.
            this.NavigationService.Navigate(new Uri("/CoreUI/LoginScreen/LoginPage.xaml?autologin=false", UriKind.Relative));
            while (this.NavigationService.RemoveBackEntry() != null) ; // remove all history
        }

        private void ClearCacheData()
        {
            // The session token is dropped before AccountManager.ClearInstance is called.
            AccountManager.Instance.sessionToken = null;
            AssetsManager.Instance.ClearInstance();
            AssetsLocatingManager.Instance.ClearInstance();
            AccountManager.Instance.ClearInstance();            
            EventManager.Instance.ClearInstance();
            GeocodeManager.Instance.ClearInstance();
            HistoryManager.Instance.ClearInstance();
            LandmarkManager.Instance.ClearInstance();
            LocalStorageManager.Instance.ClearInstance();
            SchedulerManager.Instance.ClearInstance();
            NetworkManager.Instance.ClearInstance();
            LLDataManager.MetaDataManager.Instance.ClearInstance();
            // A logged-out flag is stored in local storage after every manager has been cleared.
            LLDataManager.LocalStorageManager.GetLocalStorage().SetIsLoggedOut(true);
        }

        protected override void CallBarButtonTapped(Object sender, EventArgs e)
        {
            PanoramaItem mainPageItem = (PanoramaItem)panorama_main.Items[panorama_main.SelectedIndex];
            // When the menu is selected, the Tag is settingsMenuId, which matches no asset, so the
            // method returns without dialling.
            long id = (long)mainPageItem.Tag;

            TAsset asset = AssetsManager.Instance.GetAssetById(id);
            if (asset == null)
            {
                return;
            }
            string phone = asset.contactPhone;
            // A null or empty asset name is passed to the dialer as an empty string.
            string assetName = "";
            if (asset.name != null && asset.name.Length > 0)
            {
                assetName = asset.name;
            }

            Util.FormatPhoneNumber(phone, true);
            // The dialer is launched with the unformatted contact phone; the call above does not
            // change phone.
            IXNOTIAUtils.LaunchPhoneDialer(phone, assetName);
        }

        protected override void MessageBarButtonTapped(Object sender, EventArgs e)
        {
            PanoramaItem mainPageItem = (PanoramaItem)panorama_main.Items[panorama_main.SelectedIndex];
            long id = (long)mainPageItem.Tag;

            TAsset asset = AssetsManager.Instance.GetAssetById(id);

            if (asset != null)
            {
                string phone = asset.contactPhone;
                // Unlike the call handler, the SMS composer receives the formatted number and an
                // empty message body.
                String contactNumber = Util.FormatPhoneNumber(phone, true);
                IXNOTIAUtils.LaunchSMSComposer(contactNumber, "");
            }
        }

        protected override void RefreshBarButtonTapped(Object sender, EventArgs e)
        {
            PanoramaItem mainPageItem = (PanoramaItem)panorama_main.Items[panorama_main.SelectedIndex];
            long id = (long)mainPageItem.Tag;

            // Status mapping: SUCCESS or FAILURE relocate, LOCATING or PENDING do nothing, and any
            // other status (such as RELOCATED) makes the control run its own locate.
            if (AssetsLocatingManager.Instance.GetLocatingJobStatus(id) == TLocatedStatus.SUCCESS ||
                AssetsLocatingManager.Instance.GetLocatingJobStatus(id) == TLocatedStatus.FAILURE)
            {
                RelocatingAsset (id);
            }
            else if(AssetsLocatingManager.Instance.GetLocatingJobStatus(id) != TLocatedStatus.LOCATING &&
                    AssetsLocatingManager.Instance.GetLocatingJobStatus(id) != TLocatedStatus.PENDING)
            {
                MainPageUC mainPageControl = mainPageItem.Content as MainPageUC;
                if (mainPageControl != null)
                {
                    mainPageControl.LocateAsset();
                }
            }
        }

        protected override void OnNavigatedTo(NavigationEventArgs e)
        {
            // Returning with Back keeps the panorama already built. A fresh or forward navigation
            // reloads the asset list and shows the page progress bar until the request ends.
            if (e.NavigationMode != NavigationMode.Back)
            {
                progress_bar.IsIndeterminate = true;
                GetAssetList();
            }
            // Reaching this page means the large map page is no longer showing, so success toasts
            // from this page are allowed again.
            showToastOnLargeMapPage = false;
        }

        protected override void OnBackKeyPress(CancelEventArgs e)
        {
            RenraVelEngine.Instance.Track(ATTFM_WP8_GAEvents.OS_BUTTONS.ToString(), R.GetResourceString("DEVICE_BACK_BTN"), ATTFM_WP8_GAEvents.OS_BUTTON_CLICK.ToString());
            // Null when nothing is selected, which the check below allows for.
            PanoramaItem currentPanoramaItem = panorama_main.SelectedItem as PanoramaItem;

            // There's no need to navigate back if the panorama page is invisible or selected item is settings
            if (panorama_main.Items.Count == 0 || (currentPanoramaItem != null && (long)currentPanoramaItem.Tag == settingsMenuId))
            {
                while (this.NavigationService.RemoveBackEntry() != null);
                // With no items or the menu selected, the back stack is emptied and the press is
                // not cancelled, so the system handles it.
                return;
            }

            SlideTransition slideTransition = new SlideTransition();
            int itemsCount = panorama_main.Items.Count;
            // The slide direction depends only on whether the first item is selected: index 0
            // slides right, any other index slides left.
            if (panorama_main.SelectedIndex == 0)
            {
                slideTransition.Mode = SlideTransitionMode.SlideRightFadeIn;
            }
            else
            {
                slideTransition.Mode = SlideTransitionMode.SlideLeftFadeIn;
            }
            ITransition transition = slideTransition.GetTransition(panorama_main);
            // Stopping the transition on completion releases its animation state once the slide
            // finishes.
            transition.Completed += delegate
            {
                transition.Stop();
            };

            PanoramaItem item = (PanoramaItem)panorama_main.Items[itemsCount - 1];

            // The last item is the menu, so Back from an asset page moves the panorama to the menu
            // instead of leaving the page.
            panorama_main.DefaultItem = item;
            transition.Begin();
            // Cancelling keeps the page on screen; only the transition and the change of
            // DefaultItem are visible.
            e.Cancel = true;
            base.OnBackKeyPress(e);
        }    

        private void GetAssetList()
        {
            // Both handlers are attached before the request so a fast reply is not missed. Each
            // handler detaches both, so one request yields one handled result.
            AssetsManager.Instance.successAssetListDel += GetAssetListSuccess;
            AssetsManager.Instance.failedAssetListDel  += GetAssetListFailed;
            AssetsManager.Instance.getAssets();
        }

        private void GetAssetListSuccess()
        {
            // Handlers are detached first, so a later asset-list event does not rebuild the
            // panorama a second time.
            RemoveGetAssetListDelegate();
            Dispatcher.BeginInvoke(() =>
                {
                    SetItemsFromAssets();
                    // The DataContext is set after SetItemsFromAssets, which is where
                    // AssetListModel is assigned and sorted.
                    DataContext = AssetsManager.Instance.AssetListModel;
                    // The refresh button timer starts only after the items exist, because
                    // ChangeRefreshBarButtonState reads the selected item.
                    LastLocateResultTimer();
                }
            );
        }


        private void GetAssetListFailed(Exception e)
        {      
            // On failure no items are built; the page only stops its progress bar.
            RemoveGetAssetListDelegate();               
        }       

        private void RemoveGetAssetListDelegate()
        {
            AssetsManager.Instance.successAssetListDel -= GetAssetListSuccess;
            AssetsManager.Instance.failedAssetListDel  -= GetAssetListFailed;
            // Posted to the dispatcher because the success or failure callback may arrive off the
            // UI thread.
            Dispatcher.BeginInvoke (() => progress_bar.IsIndeterminate = false );
        }

        private void LocateAsset(long assetId)
        {
            RenraVelEngine.Instance.Track(ATTFM_WP8_GAEvents.LOCATION.ToString(), R.GetResourceString("LOCATE_TRIGGER"), ATTFM_WP8_GAEvents.LOCATE_TRIGGERED.ToString());
            AssetsLocatingManager.Instance.LocateAsset(assetId);
        }

        private void ShowLocateSuccess(TLocateJobSuccess jobSucess, MainPageUC mainPageControl)
        {
            TLongLat result = jobSucess.result.longLat;
            TAccuracy accuracy = jobSucess.result.accuracy;
            try{
                // The coordinate is built before anything is cleared. If it throws, the old circle
                // and address stay on screen.
                GeoCoordinate geoCenter= new GeoCoordinate(MapUtils.GetDoubleFromLatAndLog(result.latitude), MapUtils.GetDoubleFromLatAndLog(result.longitude), 0, accuracy.majorRadius, 0, 0, 0);
                // Old circles are removed first so only the latest position's circle is drawn.
                mainPageControl.ClearCirclesOnMap();
                mainPageControl.UpdateAddress();
                mainPageControl.AddCircle(geoCenter);
            }
            catch (ArgumentOutOfRangeException e) {}
        }

        /// <summary>
        /// Despite its name, this handler also receives failed jobs, and it branches on the stored
        /// job type.
        /// </summary>
        private void LocateAssetSuccess(long assetId)
        {
            Dispatcher.BeginInvoke(() => 
            {
                ChangeRefreshBarButtonState();
                MainPageUC mainPageControl = MainPageControlFromAssetId(assetId);
                if (mainPageControl != null)
                {
                    mainPageControl.ProgressBarVisibility(false);
                }

                // The stored result is read again inside the dispatcher call, so it reflects the
                // job's state when this runs.
                TLocatedJob item = AssetsLocatingManager.Instance.GetLocatedResultById(assetId);                
                TLocateJobSuccess jobSucess = item.locateJob as TLocateJobSuccess;

                if (mainPageControl != null)
                {
                    if (jobSucess != null)
                    {
                        // A toast is raised only when the large map page is not open and the
                        // located asset is not the one currently selected.
                        if (!showToastOnLargeMapPage)
                        {
                            PanoramaItem currentPanoramaItem = panorama_main.Items[panorama_main.SelectedIndex] as PanoramaItem;
                            if (currentPanoramaItem == null || (long)currentPanoramaItem.Tag != assetId)
                            {
                                NotificationManager.Instance.SuccessToastNotificationForId(assetId);
                            }
                        }

                        ShowLocateSuccess(jobSucess, mainPageControl);
                        RenraVelEngine.Instance.Track(ATTFM_WP8_GAEvents.LOCATION.ToString(), R.GetResourceString("LOCATE_TRIGGER"), ATTFM_WP8_GAEvents.LOCATE_SUCCESS.ToString());
                        // For example, a majorRadius of 100 gives 91.44, and the int cast reports
                        // 91.
                        double accuracy = jobSucess.result.accuracy.majorRadius * 0.9144; // metres = yards * 0.9144 
                        RenraVelEngine.Instance.Track(ATTFM_WP8_GAEvents.LOCATION.ToString(), R.GetResourceString("locate_accuracy"), ATTFM_WP8_GAEvents.ACCURACY.ToString(), (int) accuracy);
                        // The reported time is the moment this handler runs, as a Unix timestamp
                        // cast to int.
                        RenraVelEngine.Instance.Track(ATTFM_WP8_GAEvents.LOCATION.ToString(), R.GetResourceString("locate_time"), ATTFM_WP8_GAEvents.TIME.ToString(), (int)Util.DateTimeToUnixTimestamp(DateTime.Now));
                    }
                    else
                    {
                        TLocateJobFailure jobFailure = item.locateJob as TLocateJobFailure;
                        if (jobFailure != null)
                        {
                            mainPageControl.AssetLocateFailed(assetId);
                            RenraVelEngine.Instance.Track(ATTFM_WP8_GAEvents.LOCATION.ToString(), "", ATTFM_WP8_GAEvents.LOCATE_FAILED.ToString());
                            // The server's location error code is appended to the tracked label.
                            RenraVelEngine.Instance.Track(ATTFM_WP8_GAEvents.LOCATION.ToString(), R.GetResourceString("locationg error code from server ") + jobFailure.result.locationErrorCode, ATTFM_WP8_GAEvents.WEBREQUEST_FAILED.ToString());
                        }
                    }
                }
            });
        }

        /// <summary>
        /// A failure toast is raised only when the asset is not the selected item, then the shared
        /// failure handling below runs.
        /// </summary>
        private void AssetsLocatingFailed(long assetId) 
        {
            Dispatcher.BeginInvoke(()=> 
                    {
                        PanoramaItem currentPanoramaItem = panorama_main.Items[panorama_main.SelectedIndex] as PanoramaItem;
                        if (currentPanoramaItem == null || (long)currentPanoramaItem.Tag != assetId)
                        {
                            NotificationManager.Instance.FailureToastNotificationForId(assetId);
                        }
                        // A null exception means no web-request failure is tracked.
                        // LocateAssetFailed posts again, so its work runs on a later dispatcher
                        // pass.
                        LocateAssetFailed(null, assetId);
                    }
            );			
        }

		/// <summary>
		/// Subscribed to the server web-exception event and also called from AssetsLocatingFailed,
		/// so it posts to the dispatcher itself.
		/// </summary>
		private void LocateAssetFailed(Exception e, long assetId)
        {
            Dispatcher.BeginInvoke(() =>
                {
                    // The button is re-enabled or kept disabled according to the job status after
                    // the failure.
                    ChangeRefreshBarButtonState();
                    MainPageUC mainPageControl = MainPageControlFromAssetId(assetId);
                    if (mainPageControl != null)
                    {
                        mainPageControl.ProgressBarVisibility(false);
                        mainPageControl.AssetLocateFailed(assetId);
                        // Tracking needs a non-null exception with a message; the control's
                        // failure display runs either way.
                        if (e != null && e.Message != null)
                        {
                            RenraVelEngine.Instance.Track(ATTFM_WP8_GAEvents.LOCATION.ToString(), R.GetResourceString("locationg error code from server ") + e.Message, ATTFM_WP8_GAEvents.WEBREQUEST_FAILED.ToString());
                        }			
                    }
                });
        }

        public void GetImagesForAllAssets() 
        {
            // Results arrive per asset through GetAssetImageSuccess; a download error arrives in
            // ImageDownloadingFailed, which does nothing.
            AssetsManager.Instance.failedCallback += ImageDownloadingFailed;
            AssetsManager.Instance.assetImageNotifier += GetAssetImageSuccess;
            foreach (var item in AssetsManager.Instance.AssetList)
            {
                // One request is made per asset, so replies can come back in any order and are
                // matched by assetId.
                AssetsManager.Instance.GetAssetImageData(item.id);
            }
        }

        private void ImageDownloadingFailed(Exception e)
        {
        }

        private void GetAssetImageSuccess(long assetId, int[] buffer)
        {
            Dispatcher.BeginInvoke(()=>
                {
                    byte[] data = new byte[buffer.Length];
                    // Each int is narrowed to a byte with an unchecked cast. Values 0..255 are
                    // kept as they are, while larger ones keep only their low 8 bits, so 300
                    // becomes 44.
                    for (int i = 0; i < buffer.Length; i++)
                    {
                        data[i] = (byte)buffer[i];
                    }
                    MemoryStream stream = new MemoryStream(data);
                    BitmapImage image = new BitmapImage ();
                    // SetSource decodes from the stream, which must hold the full image data at
                    // this point.
                    image.SetSource(stream);

                    ItemViewModel itemViewModel = AssetsManager.Instance.GetItemViewModelByID(assetId);
                    if (itemViewModel != null)
                    {
                        // Setting Bmp on the view model is how the image reaches the bound UI. An
                        // id with no view model discards the decoded image.
                        itemViewModel.Bmp = image;
                    }
                    // The stream is disposed once SetSource has returned.
                    stream.Dispose();
                }
            );
        }
    }
}
