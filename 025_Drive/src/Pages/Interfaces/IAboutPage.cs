using Drive.Common.Assets.i18n;
using Drive.Controls;
using Drive.FrameworkExtensions;
using Drive.Utils;
using Microsoft.Phone.Controls;
using System;
using System.Windows;

namespace Drive.Pages.Interfaces
{
    /// <summary>
    /// The page AboutPage as its callers see it.
    /// </summary>
    public interface IAboutPage : Drive.FrameworkExtensions.IPage
    {
        event EventHandler<System.Windows.Input.GestureEventArgs> SupportTapped;
        event EventHandler<System.Windows.Input.GestureEventArgs> ImprovementTapped;
        event EventHandler<System.Windows.Input.GestureEventArgs> TermsAndPrivacyTapped;
        event EventHandler<System.Windows.Input.GestureEventArgs> CreditsTapped;
        ScrollableContainer PageScrollableContainer { get; }
        void SetVersionText(string version);
        void SetMapVersionText(string mapVersion);
        void SetImprovementItemVisibility(Visibility visiblity);
        void SetCreditsItemVisibility(Visibility visiblity);
        void ShowGoOnlineDialog(Action proceedAction);
    }
}
