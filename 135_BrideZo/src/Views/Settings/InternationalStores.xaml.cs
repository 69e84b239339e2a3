/*
 * Lists the available newsstands sorted by display name and lets the user switch to another one.
 * On arrival it preselects the newsstand whose Id matches the stored "CurrentNewsstandId", or the
 * one flagged IsDefault when nothing is stored. A tap awaits SettingManager.ResetNewsstand. It
 * then rebuilds the saved "INTERESTS" list from the explore categories, keeping selections whose
 * Id still exists. Finally it clears the back stack and opens the main page. Both arrival and tap
 * need a network connection; without one a message is shown instead.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Navigation;
using Microsoft.Phone.Controls;
using FenreVo.Model.Explore;
using FenreVo.Util;
using BrideZo.Resources;
using System.Collections.Generic;
using System.Linq;
using FenreVo.Common;
using Microsoft.Phone.Net.NetworkInformation;
using FenreVo.Model.Shared;
using System.Windows.Input;
using FenreVo.Model.Library;
using System.IO.IsolatedStorage;
using Microsoft.Phone.Shell;

namespace BrideZo.Views.Settings
{
    public partial class InternationalStores : PhoneApplicationPage
    {
        public InternationalStores()
        {
            InitializeComponent();
        }

        protected override void OnNavigatedTo(NavigationEventArgs e)
        {
            base.OnNavigatedTo(e);
            if (DeviceNetworkInformation.IsNetworkAvailable)
            {
                // The list is bound to a sorted sequence while the loop below walks the unsorted
                // collection; both yield the same item objects, so assigning SelectedItem still
                // matches a bound entry.
                InternationalStoresList.ItemsSource = SettingManager.Instance.Newsstands.OrderBy(Newsstand => Newsstand.DisplayName);
                var DefaultNewsstand = IsolatedStorageSettings.ApplicationSettings;
                var currentNewsstandId = DefaultNewsstand["CurrentNewsstandId"];
                // A null stored id means no store has been chosen yet, so the IsDefault newsstand
                // is selected instead; the first match in either branch returns immediately.
                bool hasCurrentStore = (currentNewsstandId != null);
                foreach (var item in SettingManager.Instance.Newsstands)
                {
                    // Matching uses Equals against the raw value from settings, so the stored
                    // value must have the same type as Id to match.
                    if (hasCurrentStore && item.Id.Equals(currentNewsstandId))
                    {
                        InternationalStoresList.SelectedItem = item;
                        return;
                    }
                    else if (!hasCurrentStore && item.IsDefault)
                    {
                        InternationalStoresList.SelectedItem = item;
                        return;
                    }
                }
            }
            else
            {
                // Without a connection the page cannot be used, so it navigates back after the
                // message.
                MessageBox.Show(AppResources.No_Internet);
                NavigationService.GoBack();
            }
        }

        private async void Newsstand_Tap(object sender, System.Windows.Input.GestureEventArgs e)
        {
            if (DeviceNetworkInformation.IsNetworkAvailable)
            {
                try
                {
                    // The list stays disabled while a switch runs, preventing a second tap; it is
                    // re-enabled only on the paths that remain on this page.
                    InternationalStoresList.IsEnabled = false;
                    var newsstand = (sender as Border).DataContext as Newsstand;
                    // Tapping the newsstand whose Id equals DefaultNewsstandId makes no request
                    // and just re-enables the list.
                    if (newsstand != null && !newsstand.Id.Equals(SettingManager.Instance.DefaultNewsstandId))
                    {
                        ProgressIndicatorHelper.ShowProgressIndicator(this, string.Empty);
                        // The reset is awaited first, so the categories read below are fetched
                        // only after the switch completes.
                        await SettingManager.Instance.ResetNewsstand(newsstand.Id);

                        var DefaultNewsstand = IsolatedStorageSettings.ApplicationSettings;
                        // Interests are rebuilt only when a list was saved earlier; otherwise
                        // nothing is written.
                        if (DefaultNewsstand.Contains("INTERESTS"))
                        {
                            var prevInterests = (List<Interest>)DefaultNewsstand["INTERESTS"];
                            var exploreMode = await AppManager.Instance.GetExplore();
                            // The new list has one unselected entry per category, in category
                            // order.
                            var interestList = new List<Interest>(exploreMode.Categories.Count);

                            foreach (var item in exploreMode.Categories)
                            {
                                interestList.Add(new Interest() { Id = item.Id, DisplayName = item.DisplayName, IsSelected = false });
                            }
                            // Previous selections carry over by Id. Example: if Ids 3 and 7 were
                            // selected and the new categories contain 7 but not 3, only 7 ends up
                            // selected.
                            if (prevInterests.Where(i => i.IsSelected).Count() != 0)
                            {
                                // The first entry's selection is carried by position, from the
                                // first previous entry to the first new entry, whatever their Ids.
                                if (prevInterests[0].IsSelected)
                                {
                                    interestList[0].IsSelected = true;
                                }

                                foreach (var interest in prevInterests)
                                {
                                    if (interest.IsSelected)
                                    {
                                        if (interestList.Where(j => j.Id == interest.Id).Count() != 0)
                                        {
                                            interestList.Where(j => j.Id == interest.Id).First().IsSelected = true;
                                        }
                                    }
                                }
                            }


                            // This replaces the stored list, and Save writes it to isolated
                            // storage immediately.
                            DefaultNewsstand["INTERESTS"] = interestList;
                            DefaultNewsstand.Save();
                        }
                        // Removing every back entry makes the main page the root, so Back cannot
                        // return to pages opened under the previous newsstand.
                        while (NavigationService.BackStack.Any())
                        {
                            NavigationService.RemoveBackEntry();
                        }
                        NavigationService.Navigate(new Uri("/MainPage.xaml", UriKind.Relative));
                    }
                    else
                    {
                        InternationalStoresList.IsEnabled = true;
                    }
                }
                catch
                {
                    // Any exception from the reset, the explore fetch or the storage write lands
                    // here: the message is shown, any attached progress indicator is hidden, and
                    // the list is re-enabled for a retry.
                    MessageBox.Show(AppResources.UNEXPECTED_ERROR);
                    var indicator = SystemTray.GetProgressIndicator(this);
                    if (indicator != null)
                    {
                        indicator.IsVisible = false;
                    }
                    InternationalStoresList.IsEnabled = true;
                }
            }
            else
            {
                MessageBox.Show(AppResources.No_Internet);
            }
        }

    }
}
