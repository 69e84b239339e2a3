/*
 * Lists the user's saved places, which are held in LandmarkManager's shared Lvm view model.
 * Construction shows a progress bar and requests the landmarks, and the success or failure
 * callback removes both handlers before updating the page on the UI thread. Returning to this page
 * by Back redraws from the same shared list, so items added elsewhere appear without a new
 * request. Picking a place opens its map view by unique id.
 */
using CyvoTro;
using LLDataManager;
using DALVERO;
using System.Windows.Controls;
using System;
using System.Windows;
using System.Windows.Navigation;
using Microsoft.Phone.Controls;
using Microsoft.Phone.Shell;

namespace FamilyMap.UI
{
    public partial class Place : PhoneApplicationPage
    {
        public Place()
        {
            InitializeComponent();
            GetLandmarks();
        }

        protected override void OnNavigatedTo(NavigationEventArgs e)
        {
            // Only Back navigation redraws; on first arrival the request started in the
            // constructor calls ShowPlaces when it succeeds.
            if (e.NavigationMode == NavigationMode.Back)
            {
                ShowPlaces();
            }
        }

        #region Landmarks WS method

        /// <summary>
        /// Attaches the success and failure handlers before requesting, and the progress bar stays
        /// until either one runs.
        /// </summary>
        private void GetLandmarks()
        {
            ShowProgressBar(true);
            LandmarkManager.Instance.successCallbackWithObject += new LandmarksReqSuccessNotifierWithObject(GetAssetListSuccess);
            LandmarkManager.Instance.failedCallback += new LandmarksFailWithException(GetAssetListFailed);
            LandmarkManager.Instance.GetLandmarks();
        }

        /// <summary>
        /// The result object is not read; ShowPlaces takes the data from
        /// LandmarkManager.Instance.Lvm.
        /// </summary>
        private void GetAssetListSuccess(Object result)
        {
            RemoveGetLandmarkDelegates();
            Dispatcher.BeginInvoke(() =>
            {
                ShowPlaces();
                ShowProgressBar(false);
            });
        }

        private void GetAssetListFailed(Exception e)
        {
            RemoveGetLandmarkDelegates();
            Dispatcher.BeginInvoke(() =>
            {
                IXNOTIAUtils.ShowErrorPopup(e);
                ShowProgressBar(false);
            });
        }

        void RemoveGetLandmarkDelegates()
        {
            LandmarkManager.Instance.successCallbackWithObject -= new LandmarksReqSuccessNotifierWithObject(GetAssetListSuccess);
            LandmarkManager.Instance.failedCallback -= new LandmarksFailWithException(GetAssetListFailed);
        }

        #endregion

        /// <summary>
        /// Binds the list to Lvm only when it holds at least one item. A null model, null item list
        /// or zero items shows the empty panel instead.
        /// </summary>
        private void ShowPlaces()
        {
            if (LandmarkManager.Instance.Lvm != null && LandmarkManager.Instance.Lvm.Items != null && LandmarkManager.Instance.Lvm.Items.Count > 0)
            {
                EmptyPlacePanel.Visibility = Visibility.Collapsed;
                longListSelector.Visibility = Visibility.Visible;
                this.DataContext = LandmarkManager.Instance.Lvm;
            }
            else
            {
                EmptyPlacePanel.Visibility = Visibility.Visible;
                longListSelector.Visibility = Visibility.Collapsed;
            }
        }


        public void ShowProgressBar(Boolean show)
        {
            if (show)
            {
                stack_progressbar.Visibility = System.Windows.Visibility.Visible;
            }
            else
            {
                stack_progressbar.Visibility = System.Windows.Visibility.Collapsed;
            }
        }

        private void LongListSelector_SelectionChanged(object sender, System.Windows.Controls.SelectionChangedEventArgs e)
        {
            LandmarkItemViewModel item = (sender as Microsoft.Phone.Controls.LongListSelector).SelectedItem as LandmarkItemViewModel;
            if (item != null)
            {
                // Clearing the selection lets the same place be tapped again and raise
                // SelectionChanged once more.
                this.longListSelector.SelectedItem = null;
                NavigationService.Navigate(new Uri("/CoreUI/Places/PlacesMapView.xaml?uniqueId=" + item.UniqueId, UriKind.Relative));
            }
        }

        private void AddLandmarkClick(object sender, EventArgs e)
        {
            NavigationService.Navigate(new Uri("/CoreUI/Places/AddPlacePage.xaml", UriKind.Relative));
        }
    }
}
