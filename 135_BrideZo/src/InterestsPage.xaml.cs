/*
 * Lets the user pick interest categories and stores them, or moves straight on when a selection
 * already exists. OnNavigatedTo reads the saved interest list and a launch counter from isolated
 * storage settings. If any saved interest is selected and the page was not opened with the
 * fromReadingList query key, it navigates to the promotion page or the main page and stops.
 * Otherwise it fetches explore data, builds one unselected Interest per category when nothing was
 * saved, and binds the list. Tapping an item toggles its selection and reveals the save button,
 * whose handler stores the list, sends analytics and navigates on.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Ink;
using System.Windows.Input;
using System.Windows.Media.Animation;
using Microsoft.Phone.Controls;
using System.IO.IsolatedStorage;
using FenreVo.Util;
using FenreVo.Model.Explore;
using FenreVo.Common;
using Microsoft.Phone.Info;
using Microsoft.Phone.Net.NetworkInformation;

namespace BrideZo
{
    public partial class InterestsPage : PhoneApplicationPage
    {
        /// <summary>
        /// Shared by all handlers: loaded from settings or built from explore categories in
        /// OnNavigatedTo, toggled by taps, and written back as a whole on save.
        /// </summary>
        List<Interest> interests;
        /// <summary>
        /// True only when the query string carries the fromReadingList key, which bypasses both the
        /// skip-ahead and the promotion on save.
        /// </summary>
        bool fromReadingList;
        public InterestsPage()
        {
            InitializeComponent();
            this.BuildLocalizedApplicationBar();
        }
        private void BuildLocalizedApplicationBar()
        {
            ApplicationBar = new Microsoft.Phone.Shell.ApplicationBar();
            // Hidden until a tap leaves at least one interest selected, so nothing can be saved
            // before a choice is made.
            ApplicationBar.IsVisible = false;
            Microsoft.Phone.Shell.ApplicationBarIconButton ChkBtn;
            ChkBtn = new Microsoft.Phone.Shell.ApplicationBarIconButton();
            ChkBtn.IconUri = new Uri("/Assets/icons/save.png", UriKind.Relative);
            ChkBtn.Text = BrideZo.Resources.AppResources.APPBAR_SAVE;
            ChkBtn.Click += new EventHandler(ApplicationBarIconButton_Click_1);
            ApplicationBar.Buttons.Add(ChkBtn);
        }
        protected async override void OnNavigatedTo(System.Windows.Navigation.NavigationEventArgs e)
        {
            base.OnNavigatedTo(e);
            // Reset on every arrival so a value from an earlier navigation to this page does not
            // linger.
            this.fromReadingList = false;
            var upgradePromotion = false;
            if (this.NavigationContext.QueryString.ContainsKey("fromReadingList"))
                this.fromReadingList = true;
            var settings = IsolatedStorageSettings.ApplicationSettings;
            if (settings.Contains("INTERESTS"))
            {
                // The counter only advances when interests were saved before. For example, a
                // stored 4 becomes 5, which reaches the threshold, sets the promotion flag and
                // removes the key, while a stored 2 is written back as 3.
                if (settings.Contains("LAUNCH_COUNT"))
                {
                    // A stored value that is not an int makes the cast throw, and the empty catch
                    // then leaves the counter as it is and the flag false.
                    try
                    {
                        var i = (int)settings["LAUNCH_COUNT"];
                        i = i + 1;
                        if (i >= 5)
                        {
                            upgradePromotion = true;
                            settings.Remove("LAUNCH_COUNT");
                            
                        }
                        else
                            settings["LAUNCH_COUNT"] = i;
                    }
                    catch { };
                }

                // Because an existing list is loaded here, the null check further down keeps it
                // instead of rebuilding it from categories.
                interests = (List<Interest>)settings["INTERESTS"];

                // Interests are already selected, so skip this page
                if (!this.fromReadingList && interests.Where(i => i.IsSelected == true).Count() != 0)
                {
                   
                        if (upgradePromotion)
                            NavigationService.Navigate(new Uri("/Views/General/PromotionPage.xaml", UriKind.Relative));
                        else
                            NavigationService.Navigate(new Uri("/MainPage.xaml", UriKind.Relative));
                    return;
                }
            }

            ProgressIndicatorHelper.ShowProgressIndicator(this, "loading interests...");

            FenreVo.Model.Explore.Explore explore = await FenreVo.Util.AppManager.Instance.GetExplore();
            
            // A null result counts as failure. With no network the default no-internet text stays,
            // otherwise it is replaced by the services-down text, and in both cases the list grid
            // is hidden and the method returns without binding.
            if (explore == null)
            {
                if (!DeviceNetworkInformation.IsNetworkAvailable)
                {
                    GridNoInternet.Visibility = System.Windows.Visibility.Visible;
                    GridInterests.Visibility = System.Windows.Visibility.Collapsed;
                    ProgressIndicatorHelper.HideProgressIndicator(this);
                    return;
                }
                else
                {
                    txtError.Text = BrideZo.Resources.AppResources.ServicesDown;
                    GridNoInternet.Visibility = System.Windows.Visibility.Visible;
                    GridInterests.Visibility = System.Windows.Visibility.Collapsed;
                    ProgressIndicatorHelper.HideProgressIndicator(this);
                    return;
                }
            }
            
            if (this.interests == null)
            {
                // Capacity matches the category count, and each category yields one Interest with
                // its Id and DisplayName, starting unselected.
                interests = new List<Interest>(explore.Categories.Count);
                foreach (ExcerptCategoryPreview category in explore.Categories)
                {
                    interests.Add(new Interest 
                    { 
                        Id = category.Id, 
                        DisplayName = category.DisplayName,
                        IsSelected = false
                    });
                }
            }
            
            InterestList.ItemsSource = interests;
            ProgressIndicatorHelper.HideProgressIndicator(this);
        }
        private void Border_Tap_1(object sender, System.Windows.Input.GestureEventArgs e)
        {
            Border border = sender as Border;
            Interest interest = border.DataContext as Interest;
            // The tapped border's DataContext is an item of the shared list, so flipping it
            // changes that list directly.
            interest.IsSelected = !interest.IsSelected;
            int count = interests.Where(i => i.IsSelected == true).Count();
            // The bar is only ever shown here, never hidden again, so clearing every selection
            // afterwards leaves the save button visible.
            if (count > 0)
            {
                ApplicationBar.IsVisible = true;
            }
        }
        private void ApplicationBarIconButton_Click_1(object sender, EventArgs e)
        {
            var settings = IsolatedStorageSettings.ApplicationSettings;
            settings["INTERESTS"] = interests;
            settings.Save();
             
            
            // One analytics event is sent per selected interest, each carrying its display name.
            foreach (Interest item in interests)
            {
                if (item.IsSelected == true)
                {
                    AnalyticsTrackingEvent atr = new AnalyticsTrackingEvent() {EventName = "Interest Selected", IsTimed = false,
                    EventParameters = new List<AnalyticsParam>{new AnalyticsParam() {Name="Interest",Value=item.DisplayName}}};

                    AnalyticsManager.Instance.TrackEvent(atr);
                }
            }

            
            // For one manufacturer outside the reading-list flow, the counter restarts at 1 and
            // the promotion page opens. With the increment in OnNavigatedTo, the promotion then
            // returns on the fourth later launch that finds a selection: 1 becomes 2, 3, 4 and
            // then 5.
            if (!this.fromReadingList && DeviceStatus.DeviceManufacturer.ToUpper().Trim() == "NOKIA"){
                settings["LAUNCH_COUNT"] = 1;
                settings.Save();
                
                NavigationService.Navigate(new Uri("/Views/General/PromotionPage.xaml", UriKind.Relative));
            }
            else
                NavigationService.Navigate(new Uri("/MainPage.xaml", UriKind.Relative));
        }
    }
}
