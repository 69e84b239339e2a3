/*
 * Shows one owner's location history as a grouped list and passes a chosen entry back through a
 * callback. UpdateUI looks up the history for ControlOwnerID. When every group is empty it shows a
 * not-located message; otherwise it gives each empty group a placeholder row and binds the groups
 * to the list. ListSelector_SelectionChanged hands real entries to selectedLocateCallback and then
 * clears the selection. ControlOwnerID and DataContext must be set before UpdateUI runs, because
 * both feed its lookups.
 */
using RenraVel;
using System.Windows;
using System.Windows.Controls;

namespace FamilyMap.UI
{
    public partial class HistoryItemUC : UserControl
    {
        #region Properties
        /// <summary>
        /// Invoked with the chosen history entry; while it is null, selections are ignored.
        /// </summary>
        public SeletcedLocated selectedLocateCallback;
        private long ownerID;
        /// <summary>
        /// Owner key passed to the history lookup in UpdateUI.
        /// </summary>
        public long ControlOwnerID {
            get {
                return ownerID;
            }
            set {
                ownerID = value;
            }
        }
        #endregion


        #region Init
        public HistoryItemUC()
        {
            InitializeComponent();
        }
        #endregion

        #region Helpers
        public void UpdateUI()
        {
            // Stops the progress animation and resets both views to the list state before deciding
            // which one to show.
            ShowProgressBar(false);
            // Hide no recent tracking message
            txt_no_recent_history.Visibility = Visibility.Collapsed;
            historyListSelector.Visibility = Visibility.Visible;

            // If this returns null, the list stays visible and its ItemsSource is left unchanged.
            DALVERO.HistoryViewModelCommon hvm = LLDataManager.HistoryManager.Instance.GetHistoryViewModelById(this.ControlOwnerID, false);
            
            // This cast throws if DataContext holds another type; ivm supplies the name and Id
            // used in every message below.
            DALVERO.ItemViewModel ivm = (DALVERO.ItemViewModel)this.DataContext;
            
            if (hvm != null) {
                System.Collections.Generic.List<DALVERO.AlphaKeyGroup<DALVERO.HistoryItemViewModel>> glist = hvm.GroupedHistory;
                // History counts as empty only if all groups have zero items; the first non-empty
                // group ends the scan.
                bool isEmpty = true;
                foreach (var group in glist) {
                    if (group.Count > 0) {
                        isEmpty = false;
                        break;
                    }
                }
                if (isEmpty) {
                    string name = LLDataManager.AssetsManager.Instance.FormatName(ivm.Name, ivm.Id);
                    // If this check fails, the message keeps whatever text it already had but is
                    // still shown.
                    if (LLDataManager.HistoryManager.Instance.IsHistWebReqScucess(ivm.Id)) {
                        txt_no_recent_history.Text = name + " hasn't been located recently.";
                    }
                    txt_no_recent_history.Visibility = Visibility.Visible;
                    historyListSelector.Visibility = Visibility.Collapsed;
                    return;
                }
                // Special Case: One of the AlphaKeyGroup don't haven any items, need to add a item to that keygroup
                for (int i = 0; i < glist.Count; i++) {
                    DALVERO.AlphaKeyGroup<DALVERO.HistoryItemViewModel> object_from_list = glist[i];
                    if (object_from_list.Count == 0) {
                        DALVERO.HistoryItemViewModel ht = new DALVERO.HistoryItemViewModel();
                        string name = LLDataManager.AssetsManager.Instance.FormatName(ivm.Name, ivm.Id);
                        // The group's position picks the wording: group 0 says today, group 1 says
                        // yesterday, and any later group gets the generic day text.
                        switch (i) {
                            case 0:
                                ht.NotLocatedText = name + " hasn't been located today.";
                                break;
                            case 1:
                                ht.NotLocatedText = name + " wasn't located yesterday.";
                                break;
                            default:
                                ht.NotLocatedText = name + " wasn't located on this day.";
                                break;
                        }
                        ht.NotLocatedVisibility = Visibility.Visible;
                        ht.LocatedVisibility = Visibility.Collapsed;
                        // -1 marks the placeholder, so the selection handler never passes it to
                        // the callback.
                        ht.UniqueID = -1;
                        object_from_list.Add(ht);
                    }
                }
                // After the loop above, no group is empty, so each day shows either entries or one
                // not-located row.
                this.historyListSelector.ItemsSource = glist;
            }
        }
        #endregion

        private void ListSelector_SelectionChanged(object sender, SelectionChangedEventArgs e) {
            // Clearing SelectedItem below raises this event again with nothing added; this return
            // ends that second pass.
            if (e.AddedItems.Count == 0) {
                return;
            }
            DALVERO.HistoryItemViewModel selectedItem = (DALVERO.HistoryItemViewModel)e.AddedItems[0];
            if (selectedItem != null) {
                if ((selectedItem.UniqueID != -1) && (this.selectedLocateCallback != null)) {  // Skip if No History is selected
                    this.selectedLocateCallback(selectedItem);
                }
            }
            // Resetting the selection lets the same entry be chosen again and raise a fresh
            // change.
            historyListSelector.SelectedItem = null;
        }
        /// <summary>
        /// true starts the indeterminate animation and false stops it.
        /// </summary>
        public void ShowProgressBar(bool value)
        {
            progress_bar.IsIndeterminate = value;
        }

    }
}
