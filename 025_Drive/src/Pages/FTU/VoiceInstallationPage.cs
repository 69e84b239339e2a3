/*
 * Runs the first-run voice installation screen: setters write caller-supplied text into paired
 * XAML elements, SetPageState switches which containers and buttons are visible, and the dialog
 * methods show error prompts. User taps and dialog choices are not handled here; they are raised
 * as events for subscribers to the IVoiceInstallationPage interface to act on. Download progress
 * is pushed in through UpdateDownloadProgress and reset to zero on every state change.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Ink;
using System.Windows.Media.Animation;
using Drive.Common.Assets.i18n;
using Drive.FrameworkExtensions;
using Drive.Pages.Interfaces.FTU;
using Drive.Utils;

namespace Drive.Pages.FTU
{
    public partial class VoiceInstallationPage : ApplicationPage, IVoiceInstallationPage
    {
        #region Events

        public event EventHandler<EventArgs> SelectVoiceButtonClick;
        public event EventHandler<EventArgs> LeftButtonClick;
        public event EventHandler<EventArgs> RightButtonClick;
        public event EventHandler<EventArgs> RetryInstallation;
        public event EventHandler<EventArgs> ManageMapsClick;

        #endregion

        /// <summary>
        /// Changed only through SetPageState, which first copies the outgoing value into
        /// previousState.
        /// </summary>
        public VoiceInstallationPageState CurrentState { get; private set; }

        private VoiceInstallationPageState previousState;

        /// <summary>
        /// Write-only; the same title goes to both the initial and the completed container, so it
        /// stays correct whichever container SetPageState shows.
        /// </summary>
        public string PageTitleText
        {
            set
            {
                this.pageTitle.Text = value;
                this.PageTitleCompletedTextBlock.Text = value;
            }
        }

        /// <summary>
        /// Fills both the selected-voice title and the install-in-progress title, so the text
        /// survives the switch into the Download layout.
        /// </summary>
        public string SelectVoiceButtonTitleText
        {
            set
            {
                this.SelectedVoiceTitle.Text = value;
                this.InstallVoiceTitle.Text = value;
            }
        }
        public string SelectVoiceButtonSubTitleText
        {
            set
            {
                this.SelectedVoiceSubTitle.Text = value;
            }
        }

        public bool ShowNoneTTSMessage
        {
            set
            {
                this.MessageTextBlock.Text = value ? StringResources.wp_drive_voice_error_11 : StringResources.wp_drive_ftu_voice_3;
            }
        }

        /// <summary>
        /// The getter reads VoiceInstallContainer's visibility rather than a stored flag, so it
        /// also reflects SetPageState: Download makes it true, Initial makes it false, and
        /// Completed or Skipped leave it unchanged.
        /// </summary>
        public bool SelectionMode
        {
            get
            {
                return this.VoiceInstallContainer.Visibility == Visibility.Visible;
            }
            set
            {
                this.VoiceInstallContainer.Visibility = value ? Visibility.Visible : Visibility.Collapsed;
                this.SelectVoiceButton.Visibility = value ? Visibility.Collapsed : Visibility.Visible;
            }
        }

        public string SelectVoiceButtonSizeText
        {
            get
            {
                return this.InstallVoiceSize.Text;
            }
            set
            {
                this.InstallVoiceSize.Text = value;
            }
        }

        public VoiceInstallationPage()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Completed and Skipped share one layout and do not touch SelectVoiceButton,
        /// VoiceInstallContainer or SelectionContainer, so those keep whatever the earlier state
        /// set. A value not listed in the switch changes no visibility, but still resets the
        /// progress below.
        /// </summary>
        public void SetPageState(VoiceInstallationPageState newState)
        {
            previousState = CurrentState;
            CurrentState = newState;

            switch (newState)
            {
                case VoiceInstallationPageState.Initial:
                    this.SelectVoiceButton.Visibility = Visibility.Visible;
                    this.VoiceInstallContainer.Visibility = Visibility.Collapsed;
                    this.InitialContainer.Visibility = Visibility.Visible;
                    this.SelectionContainer.Visibility = Visibility.Visible;
                    this.CompletedContainer.Visibility = Visibility.Collapsed;
                    this.RightButton.Visibility = System.Windows.Visibility.Visible;
                    this.LeftButton.Content = StringResources.wp7_drive_mycommute_ftu_eyecatcher_btn;
                    break;
                case VoiceInstallationPageState.Download:
                    this.SelectVoiceButton.Visibility = Visibility.Collapsed;
                    this.VoiceInstallContainer.Visibility = Visibility.Visible;
                    this.SelectionContainer.Visibility = Visibility.Collapsed;
                    this.InitialContainer.Visibility = Visibility.Visible;
                    this.CompletedContainer.Visibility = Visibility.Collapsed;
                    this.RightButton.Visibility = System.Windows.Visibility.Collapsed;
                    this.LeftButton.Content = StringResources.wp7_drive_ftu_cancel_btn;
                    break;
                case VoiceInstallationPageState.Completed:
                case VoiceInstallationPageState.Skipped:
                    this.InitialContainer.Visibility = Visibility.Collapsed;
                    this.CompletedContainer.Visibility = Visibility.Visible;
                    this.RightButton.Visibility = System.Windows.Visibility.Collapsed;
                    // The left button label on the finished screen depends on whether the route
                    // feature is supported, checked each time this state is entered.
                    this.LeftButton.Content = ApplicationContext.Services.MyRouteAvailability.IsSupported
                        ? StringResources.wp7_drive_mycommute_ftu_eyecatcher_btn
                        : StringResources.wp_drive_ftu_voice_8;
                    break;
            }

            // Every state change, including Completed, restarts the bar at 0 and formats the
            // downloading subtitle with 0.0, so a new Download never shows a stale percentage.
            this.InstallVoiceProgressBar.Value = 0;
            this.InstallVoiceSubtitleText.Text = String.Format(StringResources.wp7_drive_downloading_persentage_voice_not, 0.0);
        }

        public void EnableDownloadButton(bool enable)
        {
            this.RightButton.IsEnabled = enable;
        }

        public void ShowNoConnectionDialog()
        {
            var dialog = new Dialog
                {
                    FirstButtonText = StringResources.wp7_drive_ok_btn_short,
                    Message = StringResources.wp7_drive_voice_download_network_lost_err
                };

            dialog.Show(this);
        }

        /// <summary>
        /// Yes raises RetryInstallation and returns; No raises LeftButtonClick, the same event as
        /// tapping the left button. With no RetryInstallation subscriber, Yes falls through to the
        /// SecondButton check, fails it and raises nothing; any other close reason also raises
        /// nothing.
        /// </summary>
        public void ShowInstalationErrorDialog()
        {
            var dialog = new Dialog
            {
                FirstButtonText = StringResources.wp7_drive_yes_btn_short,
                SecondButtonText = StringResources.wp7_drive_no_btn_short,
                Message = StringResources.wp7_drive_voice_installation_err,
                CloseCallback = (closeReason) =>
                {
                    if (closeReason == CloseReason.FirstButton)
                    {
                        if (RetryInstallation != null)
                        {
                            RetryInstallation(this, new EventArgs());
                            return;
                        }
                    }

                    if (closeReason == CloseReason.SecondButton)
                    {
                        if (LeftButtonClick != null)
                        {
                            LeftButtonClick(this, new EventArgs());
                        }
                    }
                }
            };

            dialog.Show(this);
        }

        /// <summary>
        /// Any close reason, including dismissal, raises LeftButtonClick, so listeners treat a
        /// full-memory error like a tap on the left button.
        /// </summary>
        public void ShowMemoryFullErrorDialog()
        {
            var dialog = new Dialog
            {
                FirstButtonText = StringResources.wp7_drive_ok_btn,
                Message = StringResources.wp7_drive_voice_download_mem_full_err,
                CloseCallback = (closeReason) =>
                {
                    if (LeftButtonClick != null)
                    {
                        LeftButtonClick(this, new EventArgs());
                    }
                }                
            };

            dialog.Show(this);
        }

        /// <summary>
        /// Unlike SetPageState, the subtitle here is used as given, so the caller is responsible
        /// for formatting the percentage text.
        /// </summary>
        public void UpdateDownloadProgress(double progress, string subtitle)
        {
            this.InstallVoiceProgressBar.Value = progress;
            this.InstallVoiceSubtitleText.Text = subtitle;
        }

        /// <summary>
        /// Each click handler re-raises its event with this page as sender and fresh EventArgs, and
        /// does nothing when no one has subscribed.
        /// </summary>
        private void OnSelectVoiceButtonClicked(object sender, RoutedEventArgs e)
        {
            if (SelectVoiceButtonClick != null)
            {
                SelectVoiceButtonClick(this, new EventArgs());
            }
        }

        private void OnRightButtonClicked(object sender, RoutedEventArgs e)
        {
            if (RightButtonClick != null)
            {
                RightButtonClick(this, new EventArgs());
            }
        }

        private void OnLeftButtonClicked(object sender, RoutedEventArgs e)
        {
            if (LeftButtonClick != null)
            {
                LeftButtonClick(this, new EventArgs());
            }
        }

        /// <summary>
        /// Unlike the other handlers, this passes the original RoutedEventArgs on to subscribers.
        /// </summary>
        private void OnManageMapsTapped(object sender, RoutedEventArgs e)
        {
            if (ManageMapsClick != null)
            {
                ManageMapsClick(this, e);
            }
        }
    }
}
