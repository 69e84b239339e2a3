using Drive.Common.Assets.i18n;
using Drive.Controls;
using Drive.FrameworkExtensions;
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Ink;
using System.Windows.Media.Animation;

namespace Drive.Pages.Interfaces.FTU
{
    /// <summary>
    /// The page VoiceSelectionPage as its callers see it.
    /// </summary>
    public interface IVoiceSelectionPage : Drive.FrameworkExtensions.IPage
    {
        void AddItemToVoiceList(NotInstalledVoiceItem voiceItem);
        int GetItemInxed(NotInstalledVoiceItem selectedVoiceItem);
        void ScrollToVoiceItem(NotInstalledVoiceItem voiceItem);
            event EventHandler<EventArgs> PageLoaded;
        ScrollableContainer PageScrollableContainer { get; }
    }
}
