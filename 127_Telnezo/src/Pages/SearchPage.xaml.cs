/*
 * Search page. Pressing Enter in the search box runs SearchCommand with the box's text. Choosing a
 * result passes the video either to its MovieDetailCommand or to the view model's SelectedItem.
 * The page listens to the view model: it moves focus off the text box once a search becomes busy,
 * and scrolls the result list back to the top whenever SearchResults is replaced. The search box
 * takes focus after the page has loaded.
 */
using Microsoft.Phone.Shell;
using GoogleAnalytics;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Navigation;
using Microsoft.Phone.Controls;
using Telnezo.ViewModels;

namespace Telnezo.Pages
{
    public partial class SearchPage : PageBasedView
    {
        private SearchPageViewModel viewModel;

        public SearchPage()
        {
            InitializeComponent();

            viewModel = DataContext as SearchPageViewModel;
            viewModel.PropertyChanged += OnPropertyChanged;

            // Focus is set in Loaded rather than in the constructor, so the text box is already
            // part of the page when it is asked to take focus.
            Loaded += (e, a) => SearchTermsTextBox.Focus();
        }

        private void OnPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName == "IsBusy")
            {
                if (viewModel.IsBusy)
                {
                    // Moving focus to the page takes it away from the text box, which closes the
                    // on-screen keyboard while results load.
                    Focus();
                }
            }
            else if (e.PropertyName == "SearchResults")
            {
                // New results always start at the top instead of keeping the previous scroll
                // position.
                VideoListBox.ScrollToFirst();
            }
        }

        private void MovieSelectionChanged(object sender, System.Windows.Controls.SelectionChangedEventArgs e)
        {
            var box = sender as Controls.InfiniteLongListSelector;

            if (box.SelectedItem != null)
            {
                var video = box.SelectedItem as VideoInfoViewModel;

                // The page itself is passed as the command parameter.
                if (video.MovieDetailCommand.CanExecute(this))
                {
                    video.MovieDetailCommand.Execute(this);
                }

                // Clearing the selection lets the same result be chosen again later and raise this
                // handler again.
                box.SelectedItem = null;
            }
        }

        private void OnSearchKeyDown(object sender, System.Windows.Input.KeyEventArgs e)
        {
            if (e.Key == System.Windows.Input.Key.Enter)
            {
                // Focus moves before the search runs, so the keyboard is already closed when the
                // command starts.
                this.Focus();
                ExecuteCommand(viewModel.SearchCommand, SearchTermsTextBox.Text);
            }
        }

        private void OnItemTapped(object sender, Microsoft.Phone.Controls.GestureEventArgs e)
        {
            // The tapped element's DataContext is the bound result; if it is not a
            // VideoInfoViewModel, SelectedItem is set to null.
            viewModel.SelectedItem = (sender as FrameworkElement).DataContext as VideoInfoViewModel;            
        }

        protected override void OnNavigatedTo(System.Windows.Navigation.NavigationEventArgs e)
        {
            AnalyticsEngine.Current.GetTracker(App.AppTrackingId).SendView("Search page");
            base.OnNavigatedTo(e);
        }
    }
}
