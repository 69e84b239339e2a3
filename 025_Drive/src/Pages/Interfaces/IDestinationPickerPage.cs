using Drive.Controls;
using Drive.FrameworkExtensions;
using System;
using System.Windows;
using System.Windows.Input;

namespace Drive.Pages.Interfaces
{
    /// <summary>
    /// The page DestinationPickerPage as its callers see it.
    /// </summary>
    public interface IDestinationPickerPage : Drive.FrameworkExtensions.IPage
    {
        event EventHandler<EventArgs> FavoritesItemTapped;
        event EventHandler<EventArgs> RecentsItemTapped;
        event EventHandler<EventArgs> FromMapItemTapped;
            event EventHandler<EventArgs> SearchItemTapped;
        void DisableRecentsItem();
        ScrollableContainer PageScrollableContainer { get; }
    }
}
