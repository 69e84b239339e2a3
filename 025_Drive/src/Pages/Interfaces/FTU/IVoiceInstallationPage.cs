using Drive.Common.Assets.i18n;
using Drive.FrameworkExtensions;
using Drive.Utils;
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Ink;
using System.Windows.Media.Animation;

namespace Drive.Pages.Interfaces.FTU
{
    /// <summary>
    /// The page VoiceInstallationPage as its callers see it.
    /// </summary>
    public interface IVoiceInstallationPage : Drive.FrameworkExtensions.IPage
    {
        event EventHandler<EventArgs> LeftButtonClick;
        event EventHandler<EventArgs> RightButtonClick;
        event EventHandler<EventArgs> RetryInstallation;
        event EventHandler<EventArgs> ManageMapsClick;
        string PageTitleText { set; }
        string SelectVoiceButtonTitleText { set; }
        string SelectVoiceButtonSubTitleText { set; }
        bool ShowNoneTTSMessage { set; }
        bool SelectionMode { get; set; }
        string SelectVoiceButtonSizeText { get; set; }
        void SetPageState(VoiceInstallationPageState newState);
        void EnableDownloadButton(bool enable);
        void ShowNoConnectionDialog();
        void ShowInstalationErrorDialog();
        void ShowMemoryFullErrorDialog();
        void UpdateDownloadProgress(double progress, string subtitle);
            event EventHandler<EventArgs> SelectVoiceButtonClick;
        VoiceInstallationPageState CurrentState { get; }
    }
}
