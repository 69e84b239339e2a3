/*
 * Second upload step, with a comment box, a location AutoCompleteBox and an app-bar button that
 * runs the view model's UploadCommand. The page listens to the view model. Once a location search
 * has finished with at least one result, it tells the AutoCompleteBox that population is complete
 * and opens its drop-down. The comment box takes focus when the page loads.
 */
using Microsoft.Phone.Shell;
using GoogleAnalytics;
using System;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using Telnezo.ViewModels;
using Telnezo.Resources;

namespace Telnezo.Pages
{
    public partial class UploadMovieStep2Page : PageBasedView
    {
        UploadVideoPageViewModel viewModel;
        ApplicationBarIconButton acceptAppButton;

        bool commentErasedFlag;

        public UploadMovieStep2Page()
        {
            InitializeComponent();

            viewModel = DataContext as UploadVideoPageViewModel;
            // Create the button and subscribe to the Click event    
            acceptAppButton = new ApplicationBarIconButton()
            {
                IconUri = new Uri("/Assets/AppBar/check.png", UriKind.Relative),
                Text = AppResources.UploadText
            };

            acceptAppButton.Click += OnAcceptClick;

            ApplicationBar.Buttons.Add(acceptAppButton);

            // This subscription is how finished location searches reach the AutoCompleteBox.
            viewModel.PropertyChanged += OnPropertyChanged;

            ApplicationBar.IsVisible = true;

            Loaded += UploadMovieStep2Page_Loaded;
        }

        void UploadMovieStep2Page_Loaded(object sender, RoutedEventArgs e)
        {
            // Focus goes to the comment box on load, so the user can start typing at once.
            commentTextBox.Focus();
        }

        protected override void OnNavigatedTo(System.Windows.Navigation.NavigationEventArgs e)
        {
            AnalyticsEngine.Current.GetTracker(App.AppTrackingId).SendView("Upload movie step 2 of 3");
            base.OnNavigatedTo(e);
        }

        protected override void OnNavigatedFrom(System.Windows.Navigation.NavigationEventArgs e)
        {
            base.OnNavigatedFrom(e);

            // The named control is checked for null before its drop-down is opened on leaving.
            if (autoCompleteBoxTest != null)
            {
                autoCompleteBoxTest.IsDropDownOpen = true;
            }
        }

        private void OnPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName == "Video")
            {
                return;
            }

            // All four conditions must hold: the completed flag is what changed, searching has
            // stopped, the search completed, and LocationItems has at least one entry. An empty
            // result leaves the drop-down closed.
            if (e.PropertyName == "IsSearchingLocationCompleted"
                && !viewModel.IsSearchingLocation && viewModel.IsSearchingLocationCompleted
                && viewModel.LocationItems.Any())
            {
                try
                {
                    // PopulateComplete ends the box's pending population so the new items show.
                    // Any exception from these two calls is caught and ignored.
                    autoCompleteBoxTest.PopulateComplete();
                    autoCompleteBoxTest.IsDropDownOpen = true;
                }
                catch { }
            }
        }

        void OnAcceptClick(object sender, EventArgs e)
        {
            // The upload runs through the base page's ExecuteCommand with no parameter.
            ExecuteCommand(viewModel.UploadCommand, null);
        }
    }
}
