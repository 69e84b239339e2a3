using Drive.Controls;
using Drive.FrameworkExtensions;
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Ink;
using System.Windows.Media.Animation;

namespace Drive.Pages.Interfaces
{
    /// <summary>
    /// The page VoiceListPage as its callers see it.
    /// </summary>
    public interface IVoiceListPage : Drive.FrameworkExtensions.IPage
    {
        InstalledVoiceItem SelectedVoiceListItem { get; set; }
        ScrollableContainer PageScrollableContainer { get; }
        event EventHandler<EventArgs> DownloadNewButtonClick;
        void ClearVoiceList();
        void AddVoiceItem(InstalledVoiceItem voiceListItem);
        void ShowDialog(Dialog dialog);
        void ShowUpdatingListMessage();
        void HideUpdatingListMessage();
        void ScrollToVoiceItem(InstalledVoiceItem voiceItem);
    }
}
