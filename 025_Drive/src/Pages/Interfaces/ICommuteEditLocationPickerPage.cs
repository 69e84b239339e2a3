using Drive.Common.Assets.i18n;
using Drive.FrameworkExtensions;
using Microsoft.Phone.Shell;
using System;
using System.Windows;
using System.Windows.Input;

namespace Drive.Pages.Interfaces
{
    /// <summary>
    /// The page CommuteEditLocationPickerPage as its callers see it.
    /// </summary>
    public interface ICommuteEditLocationPickerPage : Drive.FrameworkExtensions.IPage
    {
        event System.EventHandler<GestureEventArgs> FavoritesItemTapped;
        event System.EventHandler<GestureEventArgs> RecentsItemTapped;
        event System.EventHandler<GestureEventArgs> MyPositionItemTapped;
        void DisableMyPositionItem();
        void EnableMyPositionItem();
            event System.EventHandler<GestureEventArgs> SearchItemTapped;
        Controls.ScrollableContainer PageScrollableContainer { get; }
        void DisableRecentsItem();
    }
}
