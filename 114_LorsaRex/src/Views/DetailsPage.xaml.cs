/*
 * Displays and edits one group of items held by the LorsaRexCellularBridge singleton, chosen by
 * the "id" and "editable" query parameters. OnNavigatedTo loads the group once through
 * CreateItems, which builds a fresh ItemModel as the DataContext. For read-only dynamic groups a
 * one-second DispatcherTimer calls RefreshItems, which reloads values and only re-notifies the
 * existing view items. SaveGroup writes gGroup back, shows a short popup, clears modified flags
 * and blocks the back key until it finishes. Group 5 has its items overwritten with this phone's
 * network technology and IP address, and the band buttons feed a priority list on item 118.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Navigation;
using Microsoft.Phone.Controls;
using Microsoft.Phone.Shell;
using LorsaRex.Views;
using LorsaRex.Runtime;
using System.Windows.Media;
using System.Windows.Threading;
using System.Threading.Tasks;
using LorsaRex.ViewModels;
using System.ComponentModel;
using Windows.Networking.Connectivity;
using Windows.Networking;
using Windows.UI.Popups;

namespace LorsaRex.Views
{
    public partial class DetailsPage : PhoneApplicationPage
    {
        /// <summary>
        /// Timer interval in seconds, applied by StartTimer.
        /// </summary>
        private const int gPollingPeriod = 1;
        /// <summary>
        /// Read by the timer lambda on each tick; stays -1 when the "id" key is absent.
        /// </summary>
        private int groupID1;
        /// <summary>
        /// Drives Save button visibility, whether the timer runs, and is handed to every
        /// ItemViewItem.
        /// </summary>
        private bool gWriteable;
        /// <summary>
        /// Kept across visits: once set, OnNavigatedTo skips CreateItems, so returning to the page
        /// keeps the DataContext already built.
        /// </summary>
        private LorsaRexGroup gGroup;
        DispatcherTimer timer;
        private bool gIsWiFiAvailable;
        private bool gIsCellularAvailable;
        private string gIpAddressWiFi;
        private string gIpAddressCellular;
        /// <summary>
        /// Only one popup is tracked at a time; ShowPopup will not replace an open one.
        /// </summary>
        Popup popup;
        /// <summary>
        /// True from the start of SaveGroup until its finally block; OnBackKeyPress cancels back
        /// navigation while it is set.
        /// </summary>
        private bool saving = false;
        private bool popupUp = false;
        /// <summary>
        /// Band labels appended in click order by BtnBand_Click and reset on any list selection
        /// change.
        /// </summary>
        public List<string> gModifiedBands = new List<string>();
        // Constructor
        public DetailsPage()
        {
            InitializeComponent();
            timer = new DispatcherTimer();
            // The lambda reads groupID1 at tick time, so it follows the id from the latest
            // navigation.
            timer.Tick += (sender, e) => RefreshItems(groupID1);
        }

        /// <summary>
        /// Builds an accent-colored banner sized to the page width at the moment of creation.
        /// </summary>
        Popup CreatePopup(string message)
        {
            TextBlock TB = new TextBlock();
            TB.Foreground = (Brush)Resources["PhoneForegroundBrush"];
            TB.FontSize = (double)Resources["PhoneFontSizeMedium"];
            TB.Margin = new Thickness(24, 32, 24, 12);
            TB.Text = message;
            Grid grid = new Grid();
            grid.Background = (Brush)Resources["PhoneAccentBrush"];
            grid.Children.Add(TB);
            grid.Width = ActualWidth;
            Popup popup = new Popup();
            popup.Child = grid;
            return popup;
        }

        void HidePopup()
        {
            if (popup == null || !popup.IsOpen)
            {
                return;
            }
            // Restores the tray color that ShowPopup switched to the accent color.
            SystemTray.BackgroundColor = (Color)Resources["PhoneBackgroundColor"];
            popup.IsOpen = false;
            // Clearing the field lets the next ShowPopup create a new popup.
            popup = null;
        }

        void ShowPopup(string message)
        {
            // A message arriving while a popup is open is dropped rather than queued.
            if (popup != null && popup.IsOpen)
            {
                return;
            }
            popup = CreatePopup(message);
            SystemTray.BackgroundColor = (Color)Resources["PhoneAccentColor"];
            popup.IsOpen = true;
        }

        protected override void OnBackKeyPress(CancelEventArgs e)
        {
            // Back is cancelled while a save is in flight, including the one-second popup delay.
            if (saving)
            {
                e.Cancel = true;
                return;
            }
            // The popup is closed but e.Cancel is left false, so the back navigation still
            // proceeds.
            if (popup != null)
            {
                if (popup.IsOpen)
                {
                    HidePopup();
                }
            }
            base.OnBackKeyPress(e);
        }

        private void StartTimer()
        {
            // Stopping first restarts the countdown when the timer is already running.
            timer.Stop();
            timer.Interval = TimeSpan.FromSeconds(gPollingPeriod);
            timer.Start();
        }

        private void StopTimer()
        {
            timer.Stop();
        }

        /// <summary>
        /// Not awaited by callers; any exception is swallowed, leaving the previous DataContext in
        /// place.
        /// </summary>
        private async void CreateItems(int groupid)
        {
            try
            {
                LorsaRexCellularBridge ftdBridge;

                ftdBridge = LorsaRexCellularBridge.GetInstance();

                // Groups 30 and 60 reload the bridge's group list before the lookup; other ids use
                // the list the bridge already holds.
                if (groupid == 30 || groupid == 60)
                {
                    await ftdBridge.GetGroupsAsync();
                }

                gGroup = ftdBridge.GroupFromId(groupid);

                
                // A null group still reaches UpdateDataContext, which then builds an ItemModel
                // with no detail items.
                if (gGroup != null)
                {
                    await ftdBridge.GetItemsAsync(gGroup, false);
                }
                if (groupid == 5)
                {
                    SetTechnologyAndIPAddress(gGroup);
                }
                UpdateDataContext(gGroup);
            }
            catch (Exception)
            { }
        }

        /// <summary>
        /// Passes true to GetItemsAsync, unlike CreateItems, and keeps the same ItemModel so
        /// bindings update in place.
        /// </summary>
        private async void RefreshItems(int groupid)
        {
            try
            {
                LorsaRexCellularBridge ftdBridge;

                ftdBridge = LorsaRexCellularBridge.GetInstance();

                gGroup = ftdBridge.GroupFromId(groupid);

                await ftdBridge.GetItemsAsync(gGroup, true);
                if (groupid == 5)
                {
                    SetTechnologyAndIPAddress(gGroup);
                }
                ReloadDataContext(gGroup);
            }
            catch (Exception)
            { }
        }

        /// <summary>
        /// Only existing view items are notified; items added to the group after UpdateDataContext
        /// ran never appear.
        /// </summary>
        private void ReloadDataContext(LorsaRexGroup group)
        {
            ItemModel model = (ItemModel)DataContext;
            

            if (group != null && group.Items != null)
            {
                foreach (ItemViewItem item in model.DetailItems)
                {
                    item.NotifyValueChanged();
                }
            }
        }

        /// <summary>
        /// Builds the list with these rules: only the first item with id 125 is kept and id 126 is
        /// never shown. Example: ids [125, 7, 125, 126] yield view items for the first 125 and 7.
        /// </summary>
        private void UpdateDataContext(LorsaRexGroup group)
        {
            ItemModel data = new ItemModel();
            bool bandFound = false;

            if (group != null)
            {
              
                data.GroupName = group.Name;

                if (group.Items != null)
                {
                    foreach (LorsaRexItem I in group.Items)
                    {
                        if(!bandFound && I.Id == 125)
                        {
                            bandFound = true;
                            data.DetailItems.Add(new ItemViewItem(I, gWriteable, data.DetailItems));
                        }
                        else if((I.Id != 126) && (I.Id != 125))
                        {
                            data.DetailItems.Add(new ItemViewItem(I, gWriteable, data.DetailItems));
                        }
                    }
                }
            }

            data.ErrorCode = "XXXX";

            // ReloadDataContext and the band handlers cast DataContext to ItemModel, so they rely
            // on this assignment having run.
            DataContext = data;
        }

        // will save the modified items
        private async void SaveGroup()
        {
            // Writes the group through SetGroupAsync, reports the outcome in a popup for one
            // second, then clears every modified flag.
            LorsaRexCellularBridge ftdBridge;
            int result;
            string popupMessage;
            
            try
            {
                if (gGroup!= null)
                {
                    // Set before the first await so the back key is blocked for the whole save.
                    saving = true;
                    ftdBridge = LorsaRexCellularBridge.GetInstance();
                    await ftdBridge.SetGroupAsync(gGroup);

                    result = ftdBridge.GetOperationResult();

                    // A nonzero result counts as failure; RefreshItems then reloads values from
                    // the bridge without being awaited.
                    if (result != 0)
                    {
                        popupMessage = "Save Failed";
                        RefreshItems(groupID1);
                    }
                    else
                    {
                        popupMessage = "Save Success";
                    }
                    ShowPopup(popupMessage);
                    // Flags are cleared on both outcomes, not only after a successful save.
                    foreach(LorsaRexItem I in gGroup.Items)
                    {
                        if (I.IsValueModified)
                        {
                            I.IsValueModified = false;
                        }
                    }
                    await Task.Delay(1000);
                    HidePopup();
                 }
            }
            catch (Exception)
            { }
            finally
            {
              // Runs even when an exception was swallowed, so the back key is never left blocked.
              saving = false;
            }


        }

       
        // Button Handlers for the page


        private void BtnSave_Click(object sender, RoutedEventArgs e)
        {
            // SaveGroup is async void, so the click handler returns at its first await.
            SaveGroup();   
        }

        private void ListValue_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // Any list selection starts a fresh band list, discarding bands collected before it.
            gModifiedBands = new List<string>();
        }

        /// <summary>
        /// Resets both availability flags but keeps the previous address strings; with several
        /// adapters of one kind, the last one enumerated wins.
        /// </summary>
        public void FindIPAddress()
        {
            var hostnames = NetworkInformation.GetHostNames();

            gIsWiFiAvailable = false;
            gIsCellularAvailable = false;

            foreach (var hostname in hostnames)
            {
                if ((hostname.IPInformation != null))
                {
                    // IANA type 71 is recorded as Wi-Fi, 243 or 244 as cellular.
                    if(hostname.IPInformation.NetworkAdapter.IanaInterfaceType == 71)
                    {
                        gIsWiFiAvailable = true;
                        gIpAddressWiFi = hostname.DisplayName;
                    }
                    else if ((hostname.IPInformation.NetworkAdapter.IanaInterfaceType == 243) ||
                          (hostname.IPInformation.NetworkAdapter.IanaInterfaceType == 244))
                    {
                        gIsCellularAvailable = true;
                        gIpAddressCellular = hostname.DisplayName;
                    }
                }
            }
        }

        // Set technology and IP Address. This will assume WiFi gets precedence over Cellular.
        public void SetTechnologyAndIPAddress(LorsaRexGroup group)
        {
            FindIPAddress();

            // Index kept in step with the foreach so writes go through group.Items[i], the same
            // entry as item.
            int i=0;

            foreach(LorsaRexItem item in group.Items)
            {
                if(item.Id == 49)
                {
                    // Item 49 keeps its loaded value unless Wi-Fi is present.
                    if(gIsWiFiAvailable)
                    {
                        group.Items[i].Value = "Wi-Fi";
                    }
                }
                else if(item.Id == 50)
                {
                    if(gIsWiFiAvailable)
                    {
                        if (gIpAddressWiFi != null)
                        {
                            group.Items[i].Value = gIpAddressWiFi;
                        }
                    }
                    else if(gIsCellularAvailable)
                    {
                        if (gIpAddressCellular != null)
                        {
                            group.Items[i].Value = gIpAddressCellular;
                        }
                    }
                    else if(group.Items[i].Value == "255.255.255.255")
                    {
                        group.Items[i].Value = "N/A";
                    }
                }
                i+=1;
            }
        }
        
        
        protected override void OnNavigatedTo(NavigationEventArgs e)
        {
            base.OnNavigatedTo(e);

            string groupid;
            string editable;
            int id = -1;

            if (this.NavigationContext.QueryString.TryGetValue("id", out groupid))
            {
                // An unparsable value gives 0, since int.TryParse writes 0 on failure.
                int.TryParse(groupid, out id);
            }

            if (this.NavigationContext.QueryString.TryGetValue("editable", out editable))
            {
                // A missing key leaves gWriteable as it was on the previous visit.
                bool.TryParse(editable, out gWriteable);
            }

            groupID1 = id;

            // CreateItems is not awaited: for ids other than 30 and 60, gGroup is assigned before
            // its first await, so the dynamic check below sees it; for 30 and 60, gGroup is set
            // only after GetGroupsAsync completes.
            if (gGroup == null)
            {
                CreateItems(id);
            }
            if (gWriteable == false)
            {

                if ((gGroup != null) && (gGroup.IsDynamic == true))
                {
                    StartTimer();
                }

                BtnSave.Visibility = Visibility.Collapsed;
            }
            else
            {
                BtnSave.Visibility = Visibility.Visible;
            }


            if (this.NavigationService.CanGoBack)
            {
                // When the inspected back entry is the launcher's MainPage, RemoveBackEntry drops
                // the most recent back-stack entry.
                string url = this.NavigationService.BackStack.Last().Source.OriginalString;
                string filter = "/Launcher;component/MainPage.xaml";

                if (url != null && url.Contains(filter))
                {
                    this.NavigationService.RemoveBackEntry();
                }
            }
        }

        protected override void OnNavigatedFrom(NavigationEventArgs e)
        {
            base.OnNavigatedFrom(e);

            // The timer only ever runs for read-only pages, so only those stop it.
            if (gWriteable == false)
            {
                StopTimer();
            }
        }

        private void BtnLTEAvailableView_Click(object sender, RoutedEventArgs e)
        {
            // Passes the loaded group's id to the LTE view page in another assembly.
            string nav = "/CyreLia;component/Views/LTEAvailableViewPage.xaml?groupid=" + gGroup.Id;
            NavigationService.Navigate(new Uri(nav, UriKind.Relative));
        }

        private void BtnLTEAvailableClear_Click(object sender, RoutedEventArgs e)
        {
            // Marks the first item with id 126 as "Clear" and saves the whole group with it.
            foreach (LorsaRexItem item in gGroup.Items)
            {
                if (item.Id == 126)
                {
                    item.Value = "Clear";
                    break;
                }
            }

            SaveGroup();
        }

        // For all the band selection buttons
        private void BtnBand_Click(object sender, RoutedEventArgs e)
        {
            Button btn = sender as Button;
            // The button's content must be a string label.
            string band = (string) btn.Content;

            gModifiedBands.Add(band);

            if (gGroup != null && gGroup.Items != null)
            {
                // The first view item with id 118 holds the band priority list.
                foreach (ItemViewItem item in ((ItemModel)DataContext).DetailItems)
                {
                    if (item.Id == 118)
                    {
                        item.BandPriority.AddToChangePriority(band);
                        break;
                    }
                }
            }

        }

        // For clearing the list of selected bands.
        private void BtnClear_Click(object sender, RoutedEventArgs e)
        {
            // Clears item 118's priority but leaves gModifiedBands as it is.
            if (gGroup != null && gGroup.Items != null)
            {
                foreach (ItemViewItem item in ((ItemModel)DataContext).DetailItems)
                {
                    if (item.Id == 118)
                    {
                        item.BandPriority.ClearPriority();
                        break;
                    }
                }
            }

        }

    }
}
