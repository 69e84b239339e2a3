/*
 * Shows the schedules for one owner ID, switching between a grouped list and an empty-state panel
 * depending on whether the scheduler manager holds a schedule view model for that ID. Callers set
 * ControlOwnerID and then call UpdateUI. Picking a list item or tapping the create grid hands work
 * back through the public delegates, with the chosen item or the owner ID.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Ink;
using System.Windows.Input;
using System.Windows.Media.Animation;
using Microsoft.Phone.Controls;

namespace FamilyMap.UI
{
    public partial class ScheduleListPageUC : UserControl
    {
        /// <summary>
        /// When null, picking an item only clears the selection.
        /// </summary>
        public ScheduleSelected selectedSchedule;
        public CreateSchedule createSchedule;
        #region ControlOwnerID Property

        /// <summary>
        /// Setting this does not refresh the view; UpdateUI must be called afterwards.
        /// </summary>
        long ownerID;

        public long ControlOwnerID
        {
            get { return ownerID; }
            set
            {
                ownerID = value;
            }
        }

        #endregion

        public ScheduleListPageUC()
        {
            InitializeComponent();

        }



        private void ShowSchedules()
        {

            var asset = LLDataManager.AssetsManager.Instance.GetAssetById(ownerID);

            // If no asset matches, the text block keeps whatever text it had before.
            if(asset != null)
            {
                formatted_TextBlock.Text = LLDataManager.AssetsManager.Instance.FormatName(asset.name,asset.id) + " throughout the day.";
            }
        }

        public void UpdateUI()
        {
            // The progress bar stops on both branches.
            scheduleProgressBar.IsIndeterminate = false;




            if(LLDataManager.SchedulerManager.Instance.IsScheduleViewModelForID(ControlOwnerID) == true)
            {
                this.scheduleEmptyStack.Visibility = Visibility.Collapsed;
                this.scheduleListSelector.Visibility = Visibility.Visible;

                scheduleListSelector.ItemsSource = LLDataManager.SchedulerManager.Instance.GetScheduleViewModelById(ControlOwnerID).GroupedSchedule;
               var item_vm = LLDataManager.AssetsManager.Instance.GetItemViewModelByID(ControlOwnerID);

                // DataContext is replaced only when a view model is found; otherwise the previous
                // context stays.
                if(item_vm != null)
                {
                    this.DataContext = item_vm;
                }
            }

            else
            {
                this.scheduleListSelector.Visibility = Visibility.Collapsed;
                this.scheduleEmptyStack.Visibility = Visibility.Visible;
                ShowSchedules();
            }
        }

        private void scheduleListSelector_SelectionChanged_1(object sender, SelectionChangedEventArgs e)
        {
            var item = scheduleListSelector.SelectedItem as DALVERO.ScheduleItemModel;

            if(selectedSchedule != null && item != null)
            {
                selectedSchedule(item);
            }

            // Clearing lets the same item be picked again; it raises this handler once more with a
            // null item, which the null check skips.
            scheduleListSelector.SelectedItem = null;
        }

        private void createScheduleGrid_Tap_1(object sender, System.Windows.Input.GestureEventArgs e)
        {
            if (createSchedule != null)
            {
                createSchedule(ControlOwnerID);
            }
        }
    }
}
