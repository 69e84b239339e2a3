/*
 * Shows one swipeable panorama page per tracked family member, each holding that member's schedule
 * list, and keeps the lists in step with SchedulerManager. Page setup is delayed: OnNavigatedTo
 * hides the app bar and starts a one-second timer, and its first tick builds the panorama items,
 * requests all schedules and picks the starting member. The constructor subscribes
 * UpdateSchedulesUI to the manager's update delegate, so later schedule changes refresh every list
 * through the dispatcher. Tapping a schedule or the add control navigates to ScheduleItemPage, and
 * returning by Back refreshes the lists.
 */
using LLDataManager;
using RenraVel;
using DALVERO;
using LLFinderAPI;
using CyvoTro;
using Microsoft.Phone.Controls;
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Ink;
using System.Windows.Media.Animation;
using Microsoft.Phone.Maps.Controls;
using CyvoTro;
using Microsoft.Phone.Shell;
using FamilyMap.Phone.View;
using Microsoft.Phone.Maps.Services;
using Microsoft.Phone.Maps.Toolkit;
using System.Windows.Navigation;
using System.Windows.Threading;
using Microsoft.Phone.Info;
using System.Windows.Resources;
using System.Device.Location;
using System.Collections.Generic;
using LLDataManager;
using AppCommons;
using SchedulerUI;

using CouldFMLib;

namespace FamilyMap.UI
{
    public partial class Schedule : PhoneApplicationPage
    {
        /// <summary>
        /// One list control per panorama item, kept in the same order as the asset list, so
        /// RefreshSchedule can update all of them.
        /// </summary>
        private List<ScheduleListPageUC> scheduleUCList;
        /// <summary>
        /// Asset id used when the add button is pressed. It stays 0 if no asset is known.
        /// </summary>
        public long selectedChildAssetId;
        /// <summary>
        /// One-shot delay before the page is built. It is set to null after its first tick, so a
        /// later OnNavigatedTo does not build the page a second time.
        /// </summary>
        private DispatcherTimer timer = new DispatcherTimer() { Interval = TimeSpan.FromSeconds(1)};

        /// <summary>
        /// The schedule-update handler is added here and removed when the page is left by Back, so
        /// the manager does not keep a closed page alive.
        /// </summary>
        public Schedule()
        {
            InitializeComponent();
            this.scheduleUCList = new List<ScheduleListPageUC>();
            SchedulerManager.Instance.scheduleUpdateDelegate += this.UpdateSchedulesUI;
        }

        protected override void OnBackKeyPress(System.ComponentModel.CancelEventArgs e)
        {
            base.OnBackKeyPress(e);
            if (this.timer != null) {
                // Stops a pending delayed setup, so ConfigureUI does not run while the page is
                // being closed.
                this.timer.Stop();
            }
        }

        private void OnTimerTick(object sender, EventArgs e)
        {
            // Stopping the timer and clearing the field makes this tick the only one that
            // configures the page.
            this.timer.Stop();
            this.timer = null;
            this.pb_UIConfigure.IsIndeterminate = false;
            this.ConfigureUI();
        }

        private void ConfigureUI()
        {
            // Panorama items must exist before the query-string index is used to pick the default
            // item below.
            this.AddPanoramaItems();
            this.GetAllSchedule();
            string id = null;
            if (NavigationContext.QueryString.TryGetValue("id", out id)) {
                long assetID = Convert.ToInt64(id);
                // Items are added in asset-list order, so the asset's list index is also its
                // panorama index. For example, id=42 at list position 2 makes the third panorama
                // item the default.
                int index = AssetsManager.Instance.GetIndexByAssetId(assetID);
                this.mainPanorama.DefaultItem = this.mainPanorama.Items[index];
                this.selectedChildAssetId = assetID;
            }
            else if (AssetsManager.Instance.AssetListModel != null && AssetsManager.Instance.AssetListModel.Items.Count >= 1)
            {
                // With no id passed, the first asset is preselected to match the panorama's first
                // item.
                this.selectedChildAssetId = AssetsManager.Instance.AssetListModel.Items[0].Id;

            }

            // Shows the app bar again, which OnNavigatedTo hid while setup was waiting.
            this.ApplicationBar.IsVisible = true;
        }

        protected override void OnNavigatedTo(System.Windows.Navigation.NavigationEventArgs e)
        {
            if (e.NavigationMode == System.Windows.Navigation.NavigationMode.Back)
            {
                // Coming back from ScheduleItemPage, the lists are redrawn to pick up any schedule
                // created or edited there.
                this.RefreshSchedule();
            }

            if (this.timer != null) {
                this.ApplicationBar.IsVisible = false;
                this.timer.Tick += this.OnTimerTick;
                this.timer.Start();
            }
        }

        protected override void OnNavigatedFrom(System.Windows.Navigation.NavigationEventArgs e)
        {
            base.OnNavigatedFrom(e);
            if (e.NavigationMode == System.Windows.Navigation.NavigationMode.Back)
            {
                // Unsubscribes only on Back. Forward navigation to the item page keeps the page
                // subscribed, so updates made there still reach these lists.
                SchedulerManager.Instance.scheduleUpdateDelegate -= this.UpdateSchedulesUI;
            }
        }

        private void GetSchedule()
        {
            // With an empty cache it fetches from the server. Otherwise it only redraws from the
            // data already held.
            if (SchedulerManager.Instance.ScheduleList.Count == 0)
            {
                this.GetAllSchedule();
            }
            else
            {
                this.RefreshSchedule();
            }
        }

        private void GetLandmarks()
        {
            // Handlers are attached before the request, and both outcome handlers detach both, so
            // each request is handled once.
            LandmarkManager.Instance.successCallbackWithObject += this.LandmarkGetSuccessful;
            LandmarkManager.Instance.failedCallback += this.LandmarkGetFail;
            LandmarkManager.Instance.GetLandmarks();
        }

        private void LandmarkGetSuccessful(Object obj)
        {
            this.RemoveLandmarkDelegate();
            // Schedules are reloaded after landmarks arrive. The call is queued on the page's
            // dispatcher.
            Dispatcher.BeginInvoke(() => this.GetAllSchedule());
        }

        private void LandmarkGetFail(Exception e)
        {
            this.RemoveLandmarkDelegate();
        }

        private void RemoveLandmarkDelegate()
        {
            LandmarkManager.Instance.successCallbackWithObject -= this.LandmarkGetSuccessful;
            LandmarkManager.Instance.failedCallback -= this.LandmarkGetFail;
        }

        public void GetAllSchedule()
        {
            SchedulerManager.Instance.GetSchedules();
            // These callbacks are one-shot. Each outcome handler removes both through
            // RemoveScheduleDelegate.
            SchedulerManager.Instance.successCallback += this.GetScheduleSccuessResult;
            SchedulerManager.Instance.failedCallback += this.FailedScheduleResult;
        }

        public void GetScheduleSccuessResult()
        {
            this.RemoveScheduleDelegate();
        }

        public void FailedScheduleResult(Exception ee)
        {
            // On failure the lists are still redrawn from whatever schedules are cached, and then
            // the error popup is shown.
            this.UpdateSchedulesUI();
            Dispatcher.BeginInvoke(new ShowErrorPopup(IXNOTIAUtils.ShowErrorPopup), ee);
            this.RemoveScheduleDelegate();
        }

        public void RemoveScheduleDelegate()
        {
            SchedulerManager.Instance.successCallback -= this.GetScheduleSccuessResult;
            SchedulerManager.Instance.failedCallback -= this.FailedScheduleResult;
        }


        private void AddPanoramaItems()
        {
            for (int i = 0; i < AssetsManager.Instance.AssetListModel.Items.Count; i++)
            {
                // Builds one panorama item per asset. Each list control is tagged with its owner's
                // id, which the selection and create handlers later read back.
                PanoramaItem item = new PanoramaItem();
                this.mainPanorama.Items.Add(item);
                ScheduleListPageUC scheduleListPageUC = new ScheduleListPageUC();

                scheduleListPageUC.ControlOwnerID = AssetsManager.Instance.AssetListModel.Items[i].Id;

                scheduleListPageUC.selectedSchedule += this.ScheduleSelected;
                scheduleListPageUC.createSchedule += this.CreateSchedule;
                this.scheduleUCList.Add(scheduleListPageUC);
                ItemViewModel assetModel = AssetsManager.Instance.AssetListModel.Items[i];
                if (assetModel != null)
                {
                    scheduleListPageUC.DataContext = assetModel;
                }
                item.Content = scheduleListPageUC;
            }
        }

        private void CreateSchedule(long assetId)
        {
            // Passes AssetId to ask the item page for a new schedule for that member.
            // ScheduleSelected passes ID instead to open an existing one.
            this.NavigationService.Navigate(new Uri("/CoreUI/Schedule/ScheduleItemPage.xaml?AssetId=" + assetId, UriKind.Relative));
        }

        private void ScheduleSelected(ScheduleItemModel scheduleModel)
        {
            this.NavigationService.Navigate(new Uri("/CoreUI/Schedule/ScheduleItemPage.xaml?ID=" + scheduleModel.Id, UriKind.Relative));
        }

        private void UpdateSchedulesUI()
        {
            // Called through the manager's delegate, so the redraw is queued on the page's
            // dispatcher.
            Dispatcher.BeginInvoke(() => this.RefreshSchedule());
        }

        private void RefreshSchedule()
        {
            foreach (ScheduleListPageUC item in this.scheduleUCList)
            {
                item.UpdateUI();
            }
        }

        private void main_Panorama_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // The newly shown item's list control supplies the owner id that the add button will
            // use.
            PanoramaItem item = (PanoramaItem) e.AddedItems[0];
            ScheduleListPageUC scheduleListPageUC = (ScheduleListPageUC) item.Content;
            AssetsManager.Instance.GetAssetById(scheduleListPageUC.ControlOwnerID);
            if (scheduleListPageUC != null)
            {
                this.selectedChildAssetId = scheduleListPageUC.ControlOwnerID;
            }
        }

        private void AddScheduleCheckClick(object sender, EventArgs e)
        {
            this.CreateSchedule(selectedChildAssetId);
        }

    }
}
