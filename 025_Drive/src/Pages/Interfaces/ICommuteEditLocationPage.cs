using Drive.Controls;
using Drive.Entities;
using Drive.FrameworkExtensions;
using System;
using System.Windows;
using System.Windows.Input;

namespace Drive.Pages.Interfaces
{
    /// <summary>
    /// The page CommuteEditLocationPage as its callers see it.
    /// </summary>
    public interface ICommuteEditLocationPage : Drive.FrameworkExtensions.IPage
    {
        event RoutedEventHandler OkButtonClick;
        event RoutedEventHandler LocationButtonClick;
        bool LocationButtonEnabled { get; set; }
        void UpdateItems(Destination destination, bool isStartPoint, bool isCurrentPosition = false);
            event System.EventHandler<KeyEventArgs> NameTextBoxKeyUp;
        string NameText { get; set; }
        void CloseSoftwareKeyboard();
    }
}
