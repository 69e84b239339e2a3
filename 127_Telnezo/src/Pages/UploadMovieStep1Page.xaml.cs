/*
 * First upload step, where the user picks one filter for the video or deletes it. Selection flows
 * both ways. A list selection sets the view model's VideoFilterSelected. Changes to that property
 * or to the VideoFilters collection call UpdateSelectedFilter, which marks the matching item by
 * its Model.Code. The selectionOccurs flag links SelectionChanged to the Tap that follows it, so a
 * tap that just changed the selection is not treated as a tap on the already selected filter.
 * Every item's Selected flag is cleared when the page is left.
 */
using Microsoft.Phone.Shell;
using GoogleAnalytics;
using System;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using Telnezo.ViewModels;
using Telnezo.Resources;

namespace Telnezo.Pages
{
    public partial class UploadMovieStep1Page : PageBasedView
    {
        private UploadVideoPageViewModel viewModel;

        ApplicationBarIconButton deleteAppButton;

        /// <summary>
        /// Set by SelectionChanged and consumed by the next Tap; true means the current tap has
        /// just produced a new selection.
        /// </summary>
        private bool selectionOccurs;

        public UploadMovieStep1Page()
        {
            InitializeComponent();

            viewModel = DataContext as UploadVideoPageViewModel;

            // Create the button and subscribe to the Click event   
            deleteAppButton = new ApplicationBarIconButton()
                                  {
                                      IconUri = new Uri("/Assets/AppBar/delete.png", UriKind.Relative),
                                      Text = AppResources.DeleteText
                                  };

            deleteAppButton.Click += OnDeleteClicked;

            ApplicationBar.Buttons.Add(deleteAppButton);

            ApplicationBar.IsVisible = true;

            if (viewModel != null)
            {
                viewModel.PropertyChanged += OnPropertyChanged;

                // When the filter collection changes, the list scrolls back to the top and the
                // highlighted item is rebuilt from VideoFilterSelected.
                viewModel.VideoFilters.CollectionChanged += (o, args) =>
                    {
                        FilterList.ScrollToFirst();
                        UpdateSelectedFilter();
                    };

                FilterList.ScrollToFirst();
            }

            Loaded += UploadMovieStep1Page_Loaded;

            FilterList.Tap += FilterList_Tap;
        }
        void UploadMovieStep1Page_Loaded(object sender, RoutedEventArgs e)
        {
            // The flag is reset on load, so an earlier selection does not make the first tap skip
            // its deselect branch.
            selectionOccurs = false;
            // Clearing the control's selection means a later tap on any filter, including one
            // chosen before, raises SelectionChanged.
            FilterList.SelectedItem = null;
        }

        protected override void OnNavigatedTo(System.Windows.Navigation.NavigationEventArgs e)
        {
            AnalyticsEngine.Current.GetTracker(App.AppTrackingId).SendView("Upload movie step 1 of 3");
            base.OnNavigatedTo(e);
        }

        protected override void OnNavigatedFrom(System.Windows.Navigation.NavigationEventArgs e)
        {
            base.OnNavigatedFrom(e);

            // Leaving the page clears every item's Selected flag, so no filter stays highlighted.
            if (FilterList != null)
            {
                foreach (VideoFilterViewModel item in FilterList.ItemsSource)
                {
                    if (item != null)
                        item.Selected = false;
                }
            }
        }

        private void OnPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName == "Video")
            {
                // A new Video makes the app bar visible again.
                ApplicationBar.IsVisible = true;
                return;
            }

            if (e.PropertyName == "VideoFilters" && viewModel.VideoFilters != null)
            {
                // A replaced collection gets the same CollectionChanged handling the constructor
                // attached to the first one.
                viewModel.VideoFilters.CollectionChanged += (o, args) =>
                    {
                        FilterList.ScrollToFirst();
                        UpdateSelectedFilter();
                    };
                return;
            }

            if (e.PropertyName == "VideoFilterSelected")
            {
                UpdateSelectedFilter();
            }
        }

        private void UpdateSelectedFilter()
        {
            var filter = viewModel.VideoFilterSelected;

            // Nothing changes while no filter is chosen or the list has no items source yet.
            if (filter != null && FilterList.ItemsSource != null)
            {
                // The first pass clears all flags. The second sets only the first item whose
                // Model.Code equals the chosen filter's: with codes A, B, C and B chosen, only B
                // ends up set.
                foreach (VideoFilterViewModel item in FilterList.ItemsSource)
                {
                    if (item != null)
                        item.Selected = false;
                }

                foreach (VideoFilterViewModel item in FilterList.ItemsSource)
                {
                    if (item != null && item.Model.Code.Equals(filter.Model.Code))
                    {
                        item.Selected = true;
                        break;
                    }
                }
            }
        }

        void OnDeleteClicked(object sender, EventArgs e)
        {
            var result = MessageBox.Show(AppResources.DeleteTextSingular, AppResources.DeleteTitle, MessageBoxButton.OKCancel);
            // The delete command runs only after the user confirms in the message box.
            if (result == MessageBoxResult.OK || result == MessageBoxResult.Yes)
            {
                ExecuteCommand(viewModel.DeleteCommand, null);
            }
        }

        private void ButtonClick(object sender, EventArgs e)
        {
            // Moves to step 2 through the view model's command, with no parameter.
            ExecuteCommand(viewModel.NavigateStep2Command, null);
        }

        #region Filters

        private void FilterList_OnSelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // Records that this tap changed the selection, so FilterList_Tap skips its deselect
            // branch.
            selectionOccurs = true;

            foreach (VideoFilterViewModel item in FilterList.ItemsSource)
            {
                if (item != null)
                    item.Selected = false;
            }

            // A null SelectedItem, as after the reset in Loaded, leaves VideoFilterSelected
            // unchanged.
            if (FilterList.SelectedItem != null)
            {
                viewModel.VideoFilterSelected = FilterList.SelectedItem as VideoFilterViewModel;
            }

            // only one filter is selected at any time.
            foreach (VideoFilterViewModel item in e.AddedItems)
            {
                // The loop stops at the first non-null added item, so at most one item is marked.
                if (item != null)
                {
                    item.Selected = true;
                    break;
                }
            }
        }

        /// <summary>
        /// Deselects when Selected Item is already selected.
        /// </summary>
        void FilterList_Tap(object sender, System.Windows.Input.GestureEventArgs e)
        {
            // When SelectionChanged has already run for this tap, the tap was the selection
            // itself, so only the flag is reset.
            if (selectionOccurs)
            {
                selectionOccurs = false;
                return;
            }

            // Otherwise the tap hit the filter that was already selected: all flags are cleared
            // and the video's Filter is set to an empty string, while VideoFilterSelected itself
            // is not changed here.
            foreach (VideoFilterViewModel item in FilterList.ItemsSource)
            {
                item.Selected = false;
            }

            viewModel.Video.Filter = "";
        }

        #endregion

    }
}
