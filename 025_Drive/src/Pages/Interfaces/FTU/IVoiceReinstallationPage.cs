using Drive.Common.Assets.i18n;
using Drive.FrameworkExtensions;
using Microsoft.Phone.Controls;
using Microsoft.Phone.Shell;
using System;
using System.Windows;

namespace Drive.Pages.Interfaces.FTU
{
    /// <summary>
    /// The page VoiceReinstallationPage as its callers see it.
    /// </summary>
    public interface IVoiceReinstallationPage : Drive.FrameworkExtensions.IPage
    {
        event EventHandler<EventArgs> YesButtonClick;
        event EventHandler<EventArgs> NoButtonClick;
        string InstallVoiceCountText { get; set; }
        bool InstallState { get; set; }
        void UpdateDownloadProgress(double progress, string subtitle, string overallProcessText);
        void UpdateCompleted();
        void ShowDialog(Dialog dialog);
    }
}
