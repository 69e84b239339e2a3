/*
 * Page for contributors that offers a camera button. The constructor builds the application bar
 * before reading the view model from DataContext. Each arrival on the page records an analytics
 * view.
 */
using System;
using System.Windows.Navigation;
using GoogleAnalytics;
using Microsoft.Phone.Controls;
using Microsoft.Phone.Shell;
using Telnezo.Resources;
using Telnezo.ViewModels;

namespace Telnezo.Pages
{
    public partial class ContributorsPage : PageBasedView
    {
        private ApplicationBarIconButton cameraButton;

        /// <summary>
        /// Set in the constructor, although OnCameraClick reads DataContext itself.
        /// </summary>
        private ContributorsPageViewModel viewModel;

        #region Constructor

        public ContributorsPage()
        {
            this.InitializeComponent();
            this.GenerateAppBar();
            this.viewModel = DataContext as ContributorsPageViewModel;
        }

        #endregion

        #region Private methods
        
        #region NavigationMethods

        protected override void OnNavigatedTo(NavigationEventArgs e)
        {
            // The view is recorded before the base navigation handling runs, on every arrival,
            // including a return through back navigation.
            AnalyticsEngine.Current.GetTracker(App.AppTrackingId).SendView("Contributors page");
            base.OnNavigatedTo(e);
        }

        #endregion


        #region ApplicationBar

        private void GenerateAppBar()
        {
            cameraButton = new ApplicationBarIconButton
            {
                IconUri = new Uri("/Assets/AppBar/barIcon-photoCamera.png", UriKind.Relative),
                Text = AppResources.NewVideoText
            };
            this.cameraButton.Click += OnCameraClick;
            // The button stays on the bar for the page's whole life; its click reaches the view
            // model's CameraCommand through OnCameraClick.
            this.ApplicationBar.Buttons.Add(cameraButton);
        }

        /// <summary>
        /// Casts DataContext to the ContributorsPageViewModel this page keeps and runs
        /// its camera command.
        /// </summary>
        private void OnCameraClick(object sender, EventArgs e)
        {
            var viewmodel = (ContributorsPageViewModel)this.DataContext;
            this.ExecuteCommand(viewmodel.CameraCommand);
        }

        #endregion

        #endregion
    }
}
