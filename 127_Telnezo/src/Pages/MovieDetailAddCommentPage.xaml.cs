/*
 * Lets the user write a comment on a movie. The view model comes from the DataContext set in XAML,
 * so it exists only after InitializeComponent. An app-bar button runs the view model's
 * AddCommentCommand. Every edit copies the text box contents into the view model's Message. While
 * the view model reports IsBusy, both the button and the text box are disabled.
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
    public partial class MovieDetailAddCommentPage : PageBasedView
    {
        ApplicationBarIconButton addCommentAppButton;

        private MovieDetailAddCommentPageViewModel viewModel;
            
        public MovieDetailAddCommentPage()
        {
            InitializeComponent();

            // Create the button and subscribe to the Click event   
            addCommentAppButton = new ApplicationBarIconButton()
            {
                IconUri = new Uri("/Assets/AppBar/appbar-addcomment.png", UriKind.Relative),
                Text = AppResources.AddCommentPageMessageBoxTitle
            };

            addCommentAppButton.Click += OnUploadClicked;

            ApplicationBar.Buttons.Add(addCommentAppButton);

            viewModel = DataContext as MovieDetailAddCommentPageViewModel;
            // This subscription links the button's and text box's enabled state to the view model
            // for as long as the page lives.
            viewModel.PropertyChanged += viewModel_PropertyChanged;
        }

        void viewModel_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // Only IsBusy matters here, so the user cannot change the text or tap again while a
            // comment request is running.
            if (e.PropertyName == "IsBusy")
            {
                addCommentAppButton.IsEnabled = !viewModel.IsBusy;
                MessageTextBox.IsEnabled = !viewModel.IsBusy;
            }
        }

        void OnUploadClicked(object sender, EventArgs e)
        {
            if (viewModel != null)
            {
                // CanExecute is checked first, so the command runs only when the view model allows
                // it.
                if (viewModel.AddCommentCommand.CanExecute(null))
                {
                    viewModel.AddCommentCommand.Execute(null);
                }
            }
        }

        private void PhoneTextBox_TextChanged_1(object sender, TextChangedEventArgs e)
        {
            if (viewModel != null)
            {
                // Message is updated on each keystroke, so the command always reads the current
                // text when the button is tapped.
                viewModel.Message = MessageTextBox.Text;
            }
        }

        protected override void OnNavigatedTo(System.Windows.Navigation.NavigationEventArgs e)
        {
            // The page view is sent to the analytics tracker before the base class handles
            // navigation.
            AnalyticsEngine.Current.GetTracker(App.AppTrackingId).SendView("Movie comments page");
            base.OnNavigatedTo(e);;
        }
    }
}
