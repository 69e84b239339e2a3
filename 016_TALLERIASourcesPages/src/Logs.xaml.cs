/*
 * Lists past sync runs and lets the user open one or clear them all. getHistoryDates asks the core
 * services to fill an Intent with history entries, pairs id and date parameters into AllSyncDates
 * rows, and shows either the list panel or the empty-history panel by the result code. It runs in
 * the constructor, on every navigation to the page and after clearing. Selecting a row opens the
 * details page for that row's id.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Ink;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Animation;
using System.Windows.Navigation;
using Microsoft.Phone.Controls;

using com.quavizo.app;
using com.tortatra.basis;
using com.quavizo.MelvoBex;

using com.tortatra.service.sync;
using com.tortatra.service.phonebackupClient;

using Phonebackup;

namespace TALLERIA.Sources.Pages
{
    public partial class Logs : PhoneApplicationPage
    {
        private const string TAG = "HistoryLogPage - ";

        private IPhonebackupClient mClient;

        #region CONSTRUCTOR

        public Logs()
        {
            InitializeComponent();

            App d = (App)Application.Current;
            mClient = d.Client;

            // The constructor loads once; OnNavigatedTo loads again so a return to the page shows
            // current history.
            this.listBox1.ItemsSource = getHistoryDates();

        }
        #endregion



        #region NavigateTo Override
        protected override void OnNavigatedTo(System.Windows.Navigation.NavigationEventArgs e)
        {

            this.listBox1.ItemsSource = getHistoryDates();
            base.OnNavigatedTo(e);
        }
        #endregion

        #region NavigateFrom Override
        protected override void OnNavigatedFrom(System.Windows.Navigation.NavigationEventArgs e)
        {
            base.OnNavigatedFrom(e);
        }
        #endregion


        private List<AllSyncDates> getHistoryDates()
        {
            com.tortatra.basis.Intent historyDatesIntent = new Intent(SyncCoreServices.ACTION_GET_SYNC_HISTORY_DATES);

            // A result of 0 shows the list and clear button; any other value shows the empty panel
            // and returns an empty list.
            int result = PhonebackupSyncCoreServices.getSyncHistoryDates(mClient, historyDatesIntent);

            List<AllSyncDates> HistoryDates = new List<AllSyncDates>();

            if (result == 0)
            {
                this.HistoryPanel.Visibility = System.Windows.Visibility.Visible;
                this.EmptyHistoryPanel.Visibility = System.Windows.Visibility.Collapsed;




                this.listBox1.Visibility = System.Windows.Visibility.Visible;
                this.LogsButtonClear.Visibility = System.Windows.Visibility.Visible;

                Dictionary<string, object> parameters = historyDatesIntent.Parameters;
                AllSyncDates HDate = new AllSyncDates(-1, "", "");

                // Rows are built from keys in enumeration order, not matched by key suffix: a
                // "SyncHistoryId" key of 5 followed by a "SyncHistoryDate" key gives one row with
                // id 5 and that date.
                foreach (KeyValuePair<string, object> entry in parameters)
                {
                    string paramKey = entry.Key;
                    if (paramKey.StartsWith("SyncHistoryId"))
                    {
                        HDate.mId = Convert.ToInt32(entry.Value);
                    }
                    if (paramKey.StartsWith("SyncHistoryDate"))
                    {
                        // The value is read as ticks; "d" and "t" format it as the current
                        // culture's short date and short time.
                        DateTime dt = new DateTime(Convert.ToInt64(entry.Value));
                        HDate.mDate = dt.ToString(@"d");
                        HDate.mHour = dt.ToString(@"t");
                    }

                    // A row is complete once it has an id other than -1 and a non-empty date; it
                    // is added and a fresh empty row starts.
                    if ((HDate.mId != -1) && String.Compare(HDate.mDate, "", StringComparison.OrdinalIgnoreCase) != 0)
                    {
                        HistoryDates.Add(HDate);
                        HDate = new AllSyncDates(-1, "", "");
                    }

                }
            }
            else
            {
                this.HistoryPanel.Visibility = System.Windows.Visibility.Collapsed;
                this.EmptyHistoryPanel.Visibility = System.Windows.Visibility.Visible;
                this.listBox1.Visibility = System.Windows.Visibility.Collapsed;
                this.LogsButtonClear.Visibility = System.Windows.Visibility.Collapsed;
            }

            return HistoryDates;
        }

        /// <summary>
        /// if an item on the list box is changed
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void listBox1_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            ListBox lstSelected = sender as ListBox;
            // SelectedItem is null when the selection is cleared, and then nothing happens.
            if (lstSelected != null && lstSelected.SelectedItem != null)
            {
                AllSyncDates sItem = (AllSyncDates)lstSelected.SelectedItem;

                lstSelected.IsEnabled = true;

                Dispatcher.BeginInvoke(delegate()
                {
                    // The row id goes to the details page as the "index" query value.
                    NavigationService.Navigate(new Uri("/Sources/Pages/HistoryDetailsPage.xaml?index=" + sItem.mId, UriKind.Relative));
                });
            }
        }

        #region BUTTON BAR HANDLERS

        #region CLEAR BUTTON

        private void LogsButtonClear_Click(object sender, RoutedEventArgs e)
        {

            PhonebackupSyncCoreServices.cleanHistory(mClient);
            // Reloads after clearing so the panels and list follow the new result code.
            this.listBox1.ItemsSource = getHistoryDates();

        }

        #endregion

        private void Item_MouseEnter(object sender, MouseEventArgs e)
        {
            TextBlock item = sender as TextBlock;

            // Assumes the sender is a TextBlock; hovering turns it orange and MouseLeave sets it
            // back to white.
            item.Foreground = new SolidColorBrush(Colors.Orange);
        }

        private void Item_MouseLeave(object sender, MouseEventArgs e)
        {
            TextBlock item = sender as TextBlock;

            item.Foreground = new SolidColorBrush(Colors.White);
        }


        #endregion//BUTTON BAR HANDLERS


    }

    /// <summary>
    /// Row model for the history list; an id of -1 and empty strings mark a row still being filled.
    /// </summary>
    public class AllSyncDates
    {
        public int mId { get; set; }
        public string mDate { get; set; }
        public string mHour { get; set; }

        public AllSyncDates(int a_Id, string a_Date, string a_Hour)
        {
            mId = a_Id;
            mDate = a_Date;
            mHour = a_Hour;

        }
    }
}
