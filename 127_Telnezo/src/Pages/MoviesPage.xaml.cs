/*
 * Movies page that connects list selection and a search button to the MoviesPageViewModel taken
 * from the DataContext. Picking an item in either list runs the movie detail command with that
 * item and then clears the selection. View model change notifications scroll the matching list
 * back to its first item.
 */
using System;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using GoogleAnalytics;
using Microsoft.Phone.Controls;
using Microsoft.Phone.Shell;
using Telnezo.Common.Enums;
using Telnezo.Common.ViewModels;
using Telnezo.Resources;
using Telnezo.ViewModels;
using Microsoft.Phone.Maps.Controls;
using Microsoft.Phone.Maps.Toolkit;
using Microsoft.Phone.Maps.Services;

namespace Telnezo.Pages
{
    public partial class MoviesPage : PageBasedView
    {
        /// <summary>
        /// Fixed in the constructor and used by the featured list and the search button. The feed
        /// list reads the DataContext again instead.
        /// </summary>
        MoviesPageViewModel _viewModel;
        MapItemsControl _mapItems;

        public MoviesPage()
        {
            InitializeComponent();
            _viewModel = this.DataContext as MoviesPageViewModel;
            // Because the view model is taken with "as" and then subscribed to, a DataContext of
            // another type throws a NullReferenceException here.
            _viewModel.PropertyChanged += new PropertyChangedEventHandler(viewModel_PropertyChanged);

            CreateAppBarIcons();
        }

        void viewModel_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName == "NearMovies")
            {
                if (_viewModel.IsBusy)
                    return;
            }
            else if (e.PropertyName == "MyFeedMovies")
            {
                // A new MyFeedMovies value scrolls that list back to its top, so the refreshed
                // items are shown from the start.
                MyFeedListBox.ScrollToFirst();
            }
            else if (e.PropertyName == "FeaturedMovies")
            {
                FeaturedListBox.ScrollToFirst();
            }
        }

        protected override void OnNavigatedTo(System.Windows.Navigation.NavigationEventArgs e)
        {
            AnalyticsEngine.Current.GetTracker(App.AppTrackingId).SendView("Movies page");

            base.OnNavigatedTo(e);
        }

        private void FeaturedListBox_OnSelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            VideoInfoViewModel movie = this.FeaturedListBox.SelectedItem as VideoInfoViewModel;

            if (movie != null)
            {
                // Runs the same detail command as the feed list, using the cached view model
                // instead of re-reading the DataContext.
                this.ExecuteCommand(this._viewModel.MovieDetailCommand, movie);
                // Clearing the selection lets the same movie be picked again. Setting it to null
                // raises SelectionChanged once more, and the null check above ignores that second
                // call.
                this.FeaturedListBox.SelectedItem = null;
            }
        }

        private void MyFeedListBox_OnSelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            VideoInfoViewModel video = this.MyFeedListBox.SelectedItem as VideoInfoViewModel;

            if (video != null)
            {
                MoviesPageViewModel viewModel = this.DataContext as MoviesPageViewModel;

                if (viewModel != null)
                {
                    this.ExecuteCommand(viewModel.MovieDetailCommand, video);
                    this.MyFeedListBox.SelectedItem = null;
                }

            }
        }

        private void CreateAppBarIcons()
        {
            var searchButton = new ApplicationBarIconButton
                                    {
                                        IconUri = new Uri("/Assets/AppBar/baricon-search.png", UriKind.Relative),
                                        Text = AppResources.SearchText
                                    };
            searchButton.Click += OnSearchClicked;

            // Clear runs before Add, so the bar holds just this search button even if the XAML
            // declared other buttons.
            ApplicationBar.IsVisible = true;
            ApplicationBar.Buttons.Clear();
            ApplicationBar.Buttons.Add(searchButton);
        }

        private void OnSearchClicked(object sender, EventArgs e)
        {
            this.ExecuteCommand(_viewModel.SearchCommand, null);
        }
    }
}
