using Drive.Common.Assets.i18n;
using Drive.Controls;
using Drive.Controls.Toolkit;
using Drive.FrameworkExtensions;
using Drive.Utils;
using Microsoft.Phone.Controls;
using Microsoft.Phone.Shell;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Navigation;

namespace Drive.Pages.Interfaces
{
    /// <summary>
    /// The page VoiceDownloadPage as its callers see it.
    /// </summary>
    public interface IVoiceDownloadPage : Drive.FrameworkExtensions.IPage
    {
        ScrollableContainer PageScrollableContainer { get; }
        bool IsNotInstalledVoicesListEmpty();
        void ShowDialog(Dialog dialog);
        void ShowGoOnlineDialog(String message, Action action);
        void InstallationStarted(int voiceId);
        void InstallationCancelled(int voiceId);
        void UpdateItemProgress(int voiceId, int progress);
        void UpdateItemSubtitle(int voiceId, String subtitle);
        void ShowLoadingScreen();
        void HideLoadingScreen();
        void UpdateScrolButtons();
        void ClearVoiceList();
        void AddVoiceItem(NotInstalledVoiceItem uiElement);
        void RemoveVoiceItem(NotInstalledVoiceItem uiElement);
        void ScrollToVoiceItem(int voiceId);
        NotInstalledVoiceItem GetVoiceItemById(int voiceId);
        void ResetUI();
            NavigationContext PageNavigationContext { get; }
    }
}
