/*
 * Provides the detail view for one member on the main screen: a small map with that member's
 * circle, address and time text set by locate status, and an error panel for failed locates. The
 * member's ItemViewModel, passed to the constructor, is also the DataContext, and every handler
 * works on its Id. The control does not locate, navigate or show pages itself. It raises its
 * public delegate fields for locate, history, schedule and enlarged-map requests, skipping any the
 * owner left null. Locate-button and panel taps open the enlarged map only when the member already
 * has a current success result; otherwise the button starts a locate.
 */
using System;
using System.Device.Location;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using Microsoft.Phone.Maps.Controls;
using DALVERO;
using Microsoft.Phone.Tasks;
using LLDataManager;
using RenraVel;
using CyvoTro;
using System.Windows.Input;
using Windows.Foundation;

namespace FamilyMap.UI
{
    // Delegate to select asset from detail view on main screen
    public delegate void SeletcedAsset(long assetId);
    // Delegate to show history page
    public delegate void HistoryClick(long assetId);
    // Delegate to show schedule page
    public delegate void ScheduleClick(long assetId);
    // Delegate to show enlarged map
    public delegate void MainMapScreen(long assetId);

    /// <summary>
    /// Detail View Control for map screen 
    /// </summary>
    public partial class MainPageUC : UserControl
    {
        #region  Delegates
        /// <summary>
        /// Callbacks set by the owning page; each is invoked with the member's id and skipped when
        /// null.
        /// </summary>
        public SeletcedAsset selectedAssetCallback;
        public ScheduleClick scheduleClickCallback;
        public HistoryClick historyClickCallback;
        public MainMapScreen mainMapScreenCallback; 
        #endregion 
       
        #region Intialization
        // Item veiw model for this detail view
        private ItemViewModel itemViewModel;
      
        // Main page constructor
        public MainPageUC(ItemViewModel itemViewModel)
        {
            InitializeComponent();
            // Stored before binding because every method reads itemViewModel.Id.
            this.itemViewModel = itemViewModel;
            DataContext = itemViewModel;
            Loaded += new RoutedEventHandler(MainPageUC_Loaded);
        }


        void MainPageUC_Loaded(object sender, RoutedEventArgs e)
        {
            // Restores the map type saved in local storage for the current user name.
            map.ChangeMapType(LocalStorageManager.GetLocalStorage().GetMapType(AccountManager.Instance.UserName));
        }

        // Set map view
        public void SetView(GeoCoordinate latLong,MapAnimationKind animation)
        {
            // Passes the coordinate's HorizontalAccuracy to the map along with the coordinate.
            map.SetView(latLong, latLong.HorizontalAccuracy,animation);
        }

        // switch between progress bar or locate phone text visibility
        public void ProgressBarVisibility(bool visible)
        {
            // True shows the indeterminate progress and the locating text and hides the locate
            // button; false does the reverse.
            progress_bar.IsIndeterminate = visible;
            txt_locating.Visibility = visible ? Visibility.Visible : Visibility.Collapsed;
            btn_locate.Visibility = visible ? Visibility.Collapsed : Visibility.Visible;
        }

        // Adds a circle showing location and accuracy on map 
        public void AddCircle(GeoCoordinate latLong)
        {
            // Draws the member's circle with a bold halo in its colour, keyed by its id so
            // RefreshCircleColor can find it later.
            map.AddCircle(latLong, new Thickness(0, 115, 0,41), itemViewModel.LLColor.Color.Color, CyvoTro.Constants.HaloWidth.bold, itemViewModel.Id);
        }

        // Refresh circle color on map 
        public void RefreshCircleColor()
        {
            map.ChangeCircleColor(itemViewModel.Id,itemViewModel.LLColor.Color.Color);
        }

        // Remove all circles from map
        public void ClearCirclesOnMap()
        {
            map.ClearCirclesOnMap();
        }

        // Update address view according to stauts during locating 
        public void UpdateAddress()
        {
            // Failed is shown like InProgress and Pending: "Locating phone" with the tap-to-locate
            // grid and no error grid. Success uses only the current result, with no fallback to a
            // previous one. A majorRadius of 1 gives "(WITHIN 1 YARD)" and any other value the
            // plural.
            TLocatedStatus status = AssetsLocatingManager.Instance.GetLocatingJobStatus(itemViewModel.Id);
            if (status == TLocatedStatus.InProgress || status == TLocatedStatus.Pending || status == TLocatedStatus.Failed)
            {
                txt_address.Visibility = Visibility.Visible;
                txt_time.Visibility = Visibility.Collapsed;
                txt_address.Text = "Locating phone";               
                grid_tap_to_locate.Visibility = Visibility.Visible;
                grid_error.Visibility = Visibility.Collapsed;
            }
            else if (status == TLocatedStatus.Success)
            {
                TLocateJobSuccess result = AssetsLocatingManager.Instance.GetSuccessLocatedResultById(itemViewModel.Id);
                grid_tap_to_locate.Visibility = Visibility.Collapsed;
                stack_address.Visibility = Visibility.Visible;
                txt_address.Visibility = Visibility.Visible;
                txt_time.Visibility = Visibility.Visible;

                Int32 accuracy = result.result.accuracy.majorRadius;
                String radius = "(WITHIN " + accuracy + " YARD" + ((accuracy == 1) ? "" : "S") + ")";

                string address = HistoryManager.Instance.HasLandmarkNearBy(result.result);
                DateTime locatedTime = ((App)App.Current).ConvertTime(result.result.ObservedTime);
                DateTime currentTime = ((App)App.Current).ConvertTime(DateTime.Now);

                String locatedTimeString = Util.GetHistoryLocateTime(locatedTime, currentTime, false);

                if (address != null)
                {
                    txt_address.Text = address;
                    txt_time.Text = locatedTimeString;
                }
                else
                {
                    txt_address.Text = "Near " + HistoryManager.Instance.FormatAddress(result.result);
                    txt_time.Text = locatedTimeString + " " + radius;
                }
            }
        }
        #endregion

        #region Button Handlers
        
        // Called when locate request fails, shows the failure message
        public void AssetLocateFailed(Int64 assetId)
        {
            // When the member's name is just its phone number, raw or formatted with true, the
            // message shows the number formatted with false instead.
            grid_error.Visibility = Visibility.Visible;
            String contactName = "";
            TAsset asset = AssetsManager.Instance.GetAssetById(itemViewModel.Id);
            if ((itemViewModel.Name == asset.contactPhone) || (itemViewModel.Name == Util.FormatPhoneNumber(asset.contactPhone,true)))
            {
                contactName = Util.FormatPhoneNumber(asset.contactPhone, false);
            }
            else
            {
                contactName = itemViewModel.Name;
            }
            txt_name_error.Text = string.Format(R.GetResourceString("error_locate_name"), contactName);
        }

        // Locates an asset
        public void LocateAsset()
        {
            // Puts the view into its locating state and then raises selectedAssetCallback with the
            // id. The locate itself is started by whoever handles that callback.
            txt_locating.Visibility = Visibility.Visible;
            btn_locate.Visibility = Visibility.Collapsed;
            grid_error.Visibility = Visibility.Collapsed;
            grid_tap_to_locate.Visibility = Visibility.Visible;
            if (selectedAssetCallback != null)
            {
                selectedAssetCallback(itemViewModel.Id);
            }
        }

        // Called when retry button is clicked
        public void Button_Try_Again_Click(Object sender, RoutedEventArgs e)
        {
            LocateAsset();
        }

        // Called when tapped on history text 
        private void HistoryTextBlock_Tapped(object sender, GestureEventArgs e)
        {
            if (historyClickCallback != null)
            {
                historyClickCallback(itemViewModel.Id);
            }
        }

        // Called when tapped on schedule text 
        private void ScheduleTextBlock_Tapped(object sender, GestureEventArgs e)
        {
            if (scheduleClickCallback != null)
            {
                scheduleClickCallback(itemViewModel.Id);
            }
        }

        // Called when tapped on locate button 
        private void Button_Locate_Tapped(object sender, RoutedEventArgs e)
        {
            // With no current success result, the button starts a locate; otherwise it asks the
            // owner to open the enlarged map.
            TLocatedJob job = AssetsLocatingManager.Instance.GetLocatedResultById(itemViewModel.Id);
            TLocateJobSuccess result = null;
            if (job != null)
            {
                result = job.locateJob as TLocateJobSuccess;
            }
            if (result == null)
            {
                // Asset has not been located before send a Locate Request.
                LocateAsset();
            }
            else if (mainMapScreenCallback != null)
            {
                mainMapScreenCallback(itemViewModel.Id);
            }
        }

        private void StackPanel_Tap(object sender, GestureEventArgs e)
        {
            // The panel opens the enlarged map only when a current success result exists;
            // otherwise the tap does nothing.
            TLocatedJob job = AssetsLocatingManager.Instance.GetLocatedResultById(itemViewModel.Id);
            TLocateJobSuccess result = null;
            if (job != null)
            {
                result = job.locateJob as TLocateJobSuccess;
            }
            if (result != null && mainMapScreenCallback != null)
            {
                mainMapScreenCallback(itemViewModel.Id);
            }
        }

        #endregion
    }

}
