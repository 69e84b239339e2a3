/*
 * Detail page for a recorded video before upload. It builds privacy, delete and upload buttons and
 * keeps the app bar hidden until the view model reports a Video. The privacy button shows the
 * level a click would switch to, not the current level: PrivacyTarget holds the opposite of the
 * video's level. Clicking it applies that target and then recomputes the opposite. Delete asks for
 * confirmation first, upload runs UploadLaterCommand, and both go through the base page's
 * ExecuteCommand.
 */
using System.Windows.Controls;
using Microsoft.Phone.Shell;
using System;
using System.Windows;
using Telnezo.ViewModels;
using GoogleAnalytics;
using Telnezo.Api;

namespace Telnezo.Pages
{
    public partial class UploadMovieDetailPage : PageBasedView
    {
        UploadVideoPageViewModel viewModel;
        ApplicationBarIconButton uploadAppButton;
        ApplicationBarIconButton deleteAppButton;
        ApplicationBarIconButton privacyAppButton;
        
        private static readonly Uri URIICONPRIVACYALL = new Uri("/Assets/AppBar/barIcon-PrivacyAll.png", UriKind.Relative);
        private static readonly Uri URIICONPRIVACYCONTRIBUTORS = new Uri("/Assets/AppBar/barIcon-PrivacyContributors.png", UriKind.Relative);

        /// <summary>
        /// Level the next privacy click will apply, not the video's current level.
        /// </summary>
        private Api.PrivacyLevel privacyTarget;
        
        public UploadMovieDetailPage()
        {
            InitializeComponent();

            viewModel = DataContext as UploadVideoPageViewModel;
            uploadAppButton = new ApplicationBarIconButton { IconUri = new Uri("/Assets/AppBar/barIcon-Upload.png", UriKind.Relative), Text = Telnezo.Resources.AppResources.UploadText };
            deleteAppButton = new ApplicationBarIconButton { IconUri = new Uri("/Assets/AppBar/delete.png", UriKind.Relative), Text = Telnezo.Resources.AppResources.DeleteText };
            // Starting icon only; it is replaced as soon as PrivacyTarget is first set.
            privacyAppButton = new ApplicationBarIconButton { IconUri = URIICONPRIVACYCONTRIBUTORS, Text = Telnezo.Resources.AppResources.PrivacyText};
            uploadAppButton.Click += OnUploadClicked;
            deleteAppButton.Click += OnDeleteClicked;
            privacyAppButton.Click += OnPrivacyClicked;

            ApplicationBar.Buttons.Add(privacyAppButton);
            ApplicationBar.Buttons.Add(deleteAppButton);
            ApplicationBar.Buttons.Add(uploadAppButton);

            viewModel.PropertyChanged += OnPropertyChanged;
            // Hidden until the Video notification shows it, so no button can act on a missing
            // video.
            ApplicationBar.IsVisible = false;
        }

        /// <summary>
        /// The setter keeps the icon in step with the target: Public shows the all icon, and any
        /// other level shows the contributors icon.
        /// </summary>
        private Api.PrivacyLevel PrivacyTarget
        {
            get
            {
                return privacyTarget;
            }
            set
            {
                privacyTarget = value;
                if (value == PrivacyLevel.Public)
                    privacyAppButton.IconUri = URIICONPRIVACYALL;
                else
                    privacyAppButton.IconUri = URIICONPRIVACYCONTRIBUTORS;
            }
        }
        /// <summary>
        /// Public maps to Private, and any other level maps to Public.
        /// </summary>
        private Api.PrivacyLevel GetOppositePrivacy(Api.PrivacyLevel privacy)
        {
            if (privacy == Api.PrivacyLevel.Public)
                return Api.PrivacyLevel.Private;
            else
                return Api.PrivacyLevel.Public;
        }

        protected override void OnNavigatedTo(System.Windows.Navigation.NavigationEventArgs e)
        {
            AnalyticsEngine.Current.GetTracker(App.AppTrackingId).SendView("Upload movie details page");
            base.OnNavigatedTo(e);
        }

        private void OnPrivacyClicked(object sender, EventArgs e)
        {
            // Example: the video is Private, so the target is Public; a click makes the video
            // Public, the target becomes Private, and the icon switches to contributors.
            viewModel.Video.PrivacyLevel = PrivacyTarget;
            PrivacyTarget = GetOppositePrivacy(viewModel.Video.PrivacyLevel);
        }

        void OnPropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            if (e.PropertyName == "Video")
            {
                ApplicationBar.IsVisible = true;
                // Each new Video resets the target to the opposite of that video's level.
                PrivacyTarget = GetOppositePrivacy(viewModel.Video.PrivacyLevel);
            }
        }

        private void OnDeleteClicked(object sender, EventArgs e)
        {
            var result = MessageBox.Show(Telnezo.Resources.AppResources.DeleteTextSingular, 
                Telnezo.Resources.AppResources.DeleteTitle, MessageBoxButton.OKCancel);

            if (result == MessageBoxResult.OK || result == MessageBoxResult.Yes)
            {
                ExecuteCommand(viewModel.DeleteCommand);
            }
        }

        private void OnUploadClicked(object sender, EventArgs e)
        {
            ExecuteCommand(viewModel.UploadLaterCommand);
        }
    }
}
