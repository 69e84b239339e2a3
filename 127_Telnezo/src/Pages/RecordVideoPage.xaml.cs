/*
 * Code-behind for the video recording page. It reads the recorder view model from the data context
 * and builds three app-bar buttons once. It rebuilds the app bar from view-model state on every
 * navigation, and on each IsBusy change while a front camera is available. View-model
 * notifications drive the rest of the UI: the busy state enables or disables the camera toggle,
 * losing CanRecord while busy plays a flash animation, and a new format list resets the selector.
 * The camera buttons flip IsFrontCamera, and the quality button toggles the settings panel.
 */
using System;
using System.Windows.Threading;
using Telnezo.Controls;
using Telnezo.Services.Capture;
using Telnezo.ViewModels;
using GoogleAnalytics;
using Microsoft.Phone.Shell;

namespace Telnezo.Pages
{
    public partial class RecordVideoPage : PageBasedView
    {
        private ApplicationBarIconButton frontCameraAppBarIcon;
        private ApplicationBarIconButton rearCameraAppBarIcon;
        private ApplicationBarIconButton qualityAppBarIcon;
        /// <summary>
        /// Whichever camera button is on the bar right now; RefreshAppBar and OnFrontCameraClick
        /// set it, and the IsBusy handler only reaches it after a refresh with a front camera has
        /// set it.
        /// </summary>
        private ApplicationBarIconButton currentCameraAppBarIcon;
        private VMRecorderPage _viewModel;

        public RecordVideoPage()
            : base()
        {
            InitializeComponent();

            // The page relies on DataContext being a VMRecorderPage once InitializeComponent has
            // run, because the subscription below dereferences it without a check.
            _viewModel = DataContext as VMRecorderPage;
            _viewModel.PropertyChanged += OnViewModelPropertyChanged;
            // Buttons and their click handlers are created once here; RefreshAppBar only re-adds
            // the same instances, so each handler stays attached a single time.
            GenerateAppBar();
        }

        protected override void OnNavigatedTo(System.Windows.Navigation.NavigationEventArgs e)
        {
            AnalyticsEngine.Current.GetTracker(App.AppTrackingId).SendView("Record video page");
            // Rebuilding before the base call makes the bar match the current camera and recording
            // state every time the page is shown.
            RefreshAppBar();
            base.OnNavigatedTo(e);
        }

        /// <summary>
        /// Fixed LandscapeLeft arguments handed to the base class whatever the real orientation is.
        /// </summary>
        Microsoft.Phone.Controls.OrientationChangedEventArgs _overridedOrientation = new Microsoft.Phone.Controls.OrientationChangedEventArgs(Microsoft.Phone.Controls.PageOrientation.LandscapeLeft);
        protected override void OnOrientationChanged(Microsoft.Phone.Controls.OrientationChangedEventArgs e)
        {
            // The visual state name is the orientation enum text, for example "LandscapeRight".
            System.Windows.VisualStateManager.GoToState(this, e.Orientation.ToString(), true);
            // Only LandscapeRight counts as not left; every other orientation, portrait included,
            // sets IsLandscapeLeft to true.
            if (e.Orientation == Microsoft.Phone.Controls.PageOrientation.LandscapeRight)
                _viewModel.IsLandscapeLeft = false;
            else
                _viewModel.IsLandscapeLeft = true;

            // The base class always sees LandscapeLeft, while the visual state and the view model
            // above follow the real orientation.
            base.OnOrientationChanged(_overridedOrientation);
        }

        private void OnViewModelPropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            if (e.PropertyName == "IsBusy")
            {
                // Without a front camera no camera button is shown, so the toggle is left alone.
                if (_viewModel.IsFrontCameraAvailable)
                {
                    // A refresh always leaves the camera button disabled; the next lines re-enable
                    // it only when idle, so switching is possible only while not busy.
                    RefreshAppBar();
                    if (!_viewModel.IsBusy)
                        currentCameraAppBarIcon.IsEnabled = true;
                    else
                        currentCameraAppBarIcon.IsEnabled = false;
                }
            }
            else if (e.PropertyName == "CanRecord")
            {
                // The flash plays only when recording becomes unavailable during a busy period.
                if (_viewModel.IsBusy && _viewModel.CanRecord == false)
                {
                    flashStoryboard.Begin();
                }
            }
            else if (e.PropertyName == "SupportedFormats")
            {
                // Whenever the format list is replaced, the selector jumps back to its first
                // entry.
                formatSelector.SelectedIndex = 0;
            }
        }

        /// <summary>
        /// Creates the buttons without adding them to the bar. Both camera buttons share
        /// OnFrontCameraClick and differ only in their icon.
        /// </summary>
        private void GenerateAppBar()
        {
            frontCameraAppBarIcon = new ApplicationBarIconButton { IconUri = new Uri("/Assets/AppBar/switchCameraPressed.png", UriKind.Relative), Text = Telnezo.Resources.AppResources.FrontCameraText };
            frontCameraAppBarIcon.Click += OnFrontCameraClick;

            rearCameraAppBarIcon = new ApplicationBarIconButton { IconUri = new Uri("/Assets/AppBar/switchCamera.png", UriKind.Relative), Text = Telnezo.Resources.AppResources.FrontCameraText };
            rearCameraAppBarIcon.Click += OnFrontCameraClick;

            qualityAppBarIcon = new ApplicationBarIconButton { IconUri = new Uri("/Assets/AppBar/barIcon-Q.png", UriKind.Relative), Text = Telnezo.Resources.AppResources.QualityText };
            qualityAppBarIcon.Click += OnQualityClick;
        }

        private void RefreshAppBar()
        {
            // Clearing first lets each call re-add buttons without duplicates; while recording,
            // the bar stays empty.
            ApplicationBar.Buttons.Clear();
            if (_viewModel.State != CameraCaptureState.Recording)
            {

                ApplicationBar.Buttons.Add(qualityAppBarIcon);

                if (_viewModel.IsFrontCameraAvailable)
                {
                    if (_viewModel.IsFrontCamera)
                    {
                        ApplicationBar.Buttons.Add(frontCameraAppBarIcon);
                        currentCameraAppBarIcon = frontCameraAppBarIcon;
                    }
                    else
                    {
                        ApplicationBar.Buttons.Add(rearCameraAppBarIcon);
                        rearCameraAppBarIcon.IsEnabled = _viewModel.IsFrontCameraAvailable;
                        currentCameraAppBarIcon = rearCameraAppBarIcon;
                    }
                    // Every refresh ends with the camera button disabled; the IsBusy handler turns
                    // it back on when not busy.
                    currentCameraAppBarIcon.IsEnabled = false;
                }
            }
        }

        private void OnQualityClick(object sender, EventArgs e)
        {
            // Ignored while busy. Otherwise it syncs the selector to the chosen format, then opens
            // or closes the settings panel by flipping SettingsEnabled.
            if (!_viewModel.IsBusy)
            {
                ensureSelectedFormatIsDisplayed();
                formatSelector.SelectedItem = _viewModel.SelectedFormat;
                _viewModel.SettingsEnabled = !_viewModel.SettingsEnabled;
            }
        }

        private void ensureSelectedFormatIsDisplayed()
        {
            // IndexOf gives -1 when the selected format is not in the list, which leaves the
            // selector with nothing selected.
            formatSelector.SelectedIndex = _viewModel.SupportedFormats.IndexOf(_viewModel.SelectedFormat);
        }

        private void OnFrontCameraClick(object sender, EventArgs e)
        {
            // The clicked button becomes the current one and stays disabled until the IsBusy
            // handler re-enables it.
            currentCameraAppBarIcon = (ApplicationBarIconButton)sender;
            currentCameraAppBarIcon.IsEnabled = false;

            _viewModel.IsFrontCamera = !_viewModel.IsFrontCamera;
        }

        private void OnFormatSelectionChanged(object sender, System.Windows.Controls.SelectionChangedEventArgs e)
        {
            if (!_viewModel.IsBusy)
            {
                var viewFormat = formatSelector.SelectedItem as VideoFormatViewModel;
                // Only a non-null format that differs from the current one is written back, so a
                // programmatic reselection of the same format does not set it again.
                if (viewFormat != null && _viewModel.SelectedFormat != viewFormat)
                {
                    _viewModel.SelectedFormat = viewFormat;
                }
            }
        }
    }
}
