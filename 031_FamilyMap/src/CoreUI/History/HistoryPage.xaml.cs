/*
 * Shows one panorama panel of location history for each asset and loads that history through
 * HistoryManager. On the first forward navigation a one-second, one-shot timer defers the work:
 * the panels are built, the asset comes from the "assetId" query value or defaults to the first
 * asset, and its history is requested. HistoryManager reports back through three delegate fields
 * that this page assigns. Success and failure both queue a refresh, on the dispatcher, of the
 * panel for selectedChildAssetId. Swiping to a panel reuses cached history or requests it. Tapping
 * an entry opens the large map page with its uniqueId, and the back key clears the cached history
 * and detaches the delegates.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Navigation;
using Microsoft.Phone.Controls;
using System.Collections.Generic;
using CyvoTro;
using LLDataManager;
using Microsoft.Phone.Maps.Controls;
using System;
using RenraVel;
using System.Windows.Threading;
using DALVERO;
using System.ComponentModel;
using System.Device.Location;

namespace FamilyMap.UI
{
    public partial class HistoryPage : PhoneApplicationPage
    {
        /// <summary>
        /// Panels keyed by asset id, filled once by AddHistoryPivotItems; a duplicate id would make
        /// Dictionary.Add throw.
        /// </summary>
        private Dictionary<long, HistoryItemUC> historyItemList;

        /// <summary>
        /// One-shot delay before building the UI; after its first tick it is set to null, so later
        /// forward navigations do not start it again.
        /// </summary>
        private DispatcherTimer timer = new DispatcherTimer() { Interval = TimeSpan.FromSeconds(1) };
        /// <summary>
        /// Asset whose panel is refreshed when history arrives; 0 means none has been chosen yet.
        /// </summary>
        public long selectedChildAssetId;

        public HistoryPage()
        {
            InitializeComponent();
            historyItemList = new Dictionary<long, HistoryItemUC>();
        }

        protected override void OnNavigatedTo(NavigationEventArgs e)
        {
            // Coming back from the large map keeps the panels already built instead of rebuilding
            // them.
            if (e.NavigationMode == NavigationMode.Back)
                return;

            if (timer != null)
            {
                timer.Tick += new EventHandler(OnTimerTick);
                timer.Start();
            }
        }

        /// <summary>
        /// The timer is stopped and discarded so this runs once; ConfigureUI adds panels, and a
        /// second run would add duplicates and throw on the dictionary.
        /// </summary>
        private void OnTimerTick(object sender, EventArgs e)
        {
            timer.Stop();
            timer = null;
            pb_UIConfigure.IsIndeterminate = false;
            ConfigureUI();
        }

        private void ConfigureUI()
        {
            this.AddHistoryPivotItems();

            string assetIdString=null;

            this.NavigationContext.QueryString.TryGetValue("assetId", out assetIdString);

            //user might navigate directly - i.e not from the phone screen, then too processing should be done for current asset
            if (assetIdString != null)
            {
                // Convert.ToInt64 throws on a non-numeric value. The index from AssetsManager
                // selects the panel directly, which relies on panels having been added in
                // AssetListModel order.
                long selectedAssetId = Convert.ToInt64(assetIdString);
                int index = AssetsManager.Instance.GetIndexByAssetId(selectedAssetId);
                this.pivot_history.DefaultItem = pivot_history.Items[index];

                this.selectedChildAssetId = selectedAssetId;
            }

            //Setup the progess control state to true
            HistoryItemUC currentHistItemUC = null;

            // Finds the panel that will be shown first, so its progress bar can run while history
            // loads.
            if ((this.pivot_history.DefaultItem == null) && (pivot_history.Items.Count > 0))
            {
                PanoramaItem panoramaItem=(PanoramaItem)pivot_history.Items[0];
                currentHistItemUC = panoramaItem.Content as HistoryItemUC;
            }
            else if (this.pivot_history.DefaultItem != null)
            {
                PanoramaItem panoramaItem = (PanoramaItem)this.pivot_history.DefaultItem;
                currentHistItemUC = panoramaItem.Content as HistoryItemUC;
            }

            if (currentHistItemUC!=null){
                currentHistItemUC.ShowProgressBar(true);
            }
            #region "Get History for child"

            //populated user through deep link - i.e assetId is set for this page, otherwise we set the selectedChildAssetId explicitly.
            if (selectedChildAssetId != 0)// default value of long it 0
            {
                GetChildHistory(selectedChildAssetId);  
            }
            else
            {
                // With no asset given in the query, the first asset in the list is used; with no
                // assets at all, nothing is requested.
                if ((AssetsManager.Instance.AssetListModel != null) && (AssetsManager.Instance.AssetListModel.Items.Count >= 1))
                {
                    selectedChildAssetId = AssetsManager.Instance.AssetListModel.Items[0].Id;
                    GetChildHistory(selectedChildAssetId);
                }
            }
           #endregion
        
        }


        protected override void OnBackKeyPress(CancelEventArgs e)
        {
            base.OnBackKeyPress(e);

            if (timer != null)
            {
                timer.Stop();
            }

            HistoryManager.Instance.HistoryModelCommon.Clear();
            RemoveHistoryDataDelegates();
        }

        /// <summary>
        /// The callbacks are assigned with =, which replaces any handlers already set. The history
        /// is requested with the argument 7 for the given asset.
        /// </summary>
        public void GetChildHistory(long assetId)
        {
            HistoryManager.Instance.successCallback = new HistoryReqSuccessNotifier(GetHistorySuccess);
            HistoryManager.Instance.failedWithExceptionCallback = new HistoryReqFailWithException(GetHistoryFailed);
            HistoryManager.Instance.historyReqCompleted = new HistoryReqCompleted(GetHistoryCompleted);
            HistoryManager.Instance.GetHistory(7, assetId);
        }

        /// <summary>
        /// A failure still refreshes the panel so it leaves the loading state, and the error is
        /// shown on the UI thread.
        /// </summary>
        void GetHistoryFailed(Exception ee)
        {
            this.SetHistory();
            this.Dispatcher.BeginInvoke(new ShowErrorPopup(IXNOTIAUtils.ShowErrorPopup), new object[] { ee });
        }

        void GetHistoryCompleted()
        {
        }

        /// <summary>
        /// Delegate.Remove with newly created delegates still matches, because delegates compare by
        /// target and method, so only this page's handlers are taken off.
        /// </summary>
        private void RemoveHistoryDataDelegates()
        {
            HistoryManager.Instance.successCallback = (HistoryReqSuccessNotifier)Delegate.Remove(HistoryManager.Instance.successCallback, new HistoryReqSuccessNotifier(GetHistorySuccess));
            HistoryManager.Instance.failedWithExceptionCallback = (HistoryReqFailWithException)Delegate.Remove(HistoryManager.Instance.failedWithExceptionCallback, new HistoryReqFailWithException(GetHistoryFailed));
            HistoryManager.Instance.historyReqCompleted = (HistoryReqCompleted)Delegate.Remove(HistoryManager.Instance.historyReqCompleted, new HistoryReqCompleted(GetHistoryCompleted));
        }

        private void GetHistorySuccess(Object result)
        {
            this.PopulateHistoryData(result);
        }

        public void PopulateHistoryData(Object result)
        {
            this.SetHistory();
        }

        //set history based on the changed UI
        private void SetHistory()
        {
            // Queued on the dispatcher because the callbacks may run off the UI thread.
            // selectedChildAssetId is read when the action runs, so if the user has swiped
            // meanwhile, the newly selected panel is refreshed.
            Dispatcher.BeginInvoke(() =>this.RefreshHistoryForAsset(this.selectedChildAssetId));
        }

        /// <summary>
        /// Adds one panel per asset in list order, which is the order ConfigureUI's index lookup
        /// depends on. Each panel is owned by an asset id and routes entry taps to
        /// SelectedLocateCallback.
        /// </summary>
        private void AddHistoryPivotItems()
        {
            if ((AssetsManager.Instance.AssetListModel == null) || (AssetsManager.Instance.AssetListModel.Items.Count <= 0))
                return;


            for (int i = 0; i < AssetsManager.Instance.AssetListModel.Items.Count; i++)
            {
                PanoramaItem li = new PanoramaItem();

                //order of addition is important
                this.pivot_history.Items.Add(li);

                //populate history
                HistoryItemUC historyItemUC = new HistoryItemUC();
                historyItemUC.selectedLocateCallback += new SeletcedLocated(this.SelectedLocateCallback);
                historyItemUC.ControlOwnerID = AssetsManager.Instance.AssetListModel.Items[i].Id;

                this.historyItemList.Add(historyItemUC.ControlOwnerID, historyItemUC);

                //datacontext of item based on asset.

                ItemViewModel itemViewModel = AssetsManager.Instance.AssetListModel.Items[i];
                if (itemViewModel != null)
                {
                    historyItemUC.DataContext = itemViewModel;
                }

                li.Content = historyItemUC;
            }
        }


        private void SelectedLocateCallback(HistoryItemViewModel hivm)
        {
            if (hivm != null){
                NavigationService.Navigate(new System.Uri("/CoreUI/History/HistoryLargeMapPage.xaml?uniqueId=" + hivm.UniqueID, System.UriKind.Relative));
            }
        }

        /// <summary>
        /// Looks up the panel by the selectedChildAssetId field and redraws its history cells; with
        /// no matching panel nothing happens.
        /// </summary>
        private void RefreshHistoryForAsset(long assetId)
        {
            HistoryItemUC historyItemUC = null;
            this.historyItemList.TryGetValue(selectedChildAssetId, out historyItemUC);

            if (historyItemUC != null)
            {
                historyItemUC.UpdateUI();//update history cells
            }
        }

        private void pivot_history_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // Uses only the first added item, which a panorama selection change supplies.
            PanoramaItem pi = (PanoramaItem)e.AddedItems[0];

            HistoryItemUC historyItemUC = (HistoryItemUC)pi.Content;
            if (historyItemUC != null)
            {
                historyItemUC.ShowProgressBar(true);
                this.selectedChildAssetId = historyItemUC.ControlOwnerID;

                //check if we already have the history for the child asset.
                HistoryViewModelCommon hvmc = HistoryManager.Instance.GetHistoryViewModelById(selectedChildAssetId);

                // History already cached by HistoryManager only needs a redraw; otherwise a
                // request is made and the success callback redraws the panel.
                if (hvmc != null)
                {
                    this.SetHistory();
                }
                else
                {
                    //we need to get history
                    GetChildHistory(selectedChildAssetId);
                }
            }
        }
    }
}
