/*
 * Drives a voice reinstallation screen that starts as a yes/no prompt and then switches to a
 * download view. The button handlers raise events to listeners, and InstallState swaps which
 * container is visible. UpdateDownloadProgress shows an indeterminate bar while progress is not
 * positive and a determinate bar once it is. UpdateCompleted navigates to the default page.
 */
using System;
using System.Windows;

using Microsoft.Phone.Controls;
using Microsoft.Phone.Shell;

using Drive.FrameworkExtensions;
using Drive.Pages.Interfaces.FTU;
using Drive.Common.Assets.i18n;

namespace Drive.Pages.FTU
{
  public partial class VoiceReinstallationPage : ApplicationPage, IVoiceReinstallationPage
  {
    public event EventHandler<EventArgs> YesButtonClick;
    public event EventHandler<EventArgs> NoButtonClick;

    private bool ShowPrepearingInstallationProgressBar
    {
      // The getter reads only the indeterminate bar; the setter always shows one bar and collapses
      // the other.
      get { return IndeterminateInstallVoiceProgressBar.Visibility == Visibility.Visible; }
      set
      {
        IndeterminateInstallVoiceProgressBar.Visibility = value ? Visibility.Visible : Visibility.Collapsed;
        InstallVoiceProgressBar.Visibility = value ? Visibility.Collapsed : Visibility.Visible;
      }
    }

    public string InstallVoiceCountText
    {
      get { return InstallVoiceCount.Text; }
      set { InstallVoiceCount.Text = value; }
    } 

    public VoiceReinstallationPage()
    {
      InitializeComponent();
    }

    public bool InstallState
    {
      // True means the download view is showing. The setter always toggles both containers
      // together, so only one of them is visible.
      get { return InitialContainer.Visibility == Visibility.Collapsed;  }
      set
      {
        if (value)
        {
          InitialContainer.Visibility = Visibility.Collapsed;
          VoiceInstallContainer.Visibility = Visibility.Visible;
        }
        else
        {
          InitialContainer.Visibility = Visibility.Visible;
          VoiceInstallContainer.Visibility = Visibility.Collapsed;
        }
      }
    }

    public void UpdateDownloadProgress(double progress, string subtitle, string overallProcessText)
    {
      // For example, 0 or a negative value shows the preparing text with the indeterminate bar and
      // ignores the caller's subtitle. A value of 0.4 sets the determinate bar to 0.4 and shows
      // the subtitle.
      if (progress > 0)
      {
        ShowPrepearingInstallationProgressBar = false;
        InstallVoiceProgressBar.Value = progress;
        InstallVoiceSubtitleText.Text = subtitle;
      }
      else
      {
        ShowPrepearingInstallationProgressBar = true;
        InstallVoiceSubtitleText.Text = StringResources.wp_drive_PreparingDownload;
      }
      UpdatingVoicesCount.Text = overallProcessText;
    }

    public void UpdateCompleted()
    {
      NavigationHelper.NavigateToDefault(this.Uri);
    }

    public void ShowDialog(Dialog dialog)
    {
      dialog.Show(this);
    }

    private void OnYesButtonClicked(object sender, RoutedEventArgs e)
    {
      // Each click sends a new EventArgs; with no subscribers the click does nothing.
      if (YesButtonClick != null) YesButtonClick(this, new EventArgs());
    }

    private void OnNoButtonClicked(object sender, RoutedEventArgs e)
    {
      if (NoButtonClick != null) NoButtonClick(this, new EventArgs());
    }
  }
}
