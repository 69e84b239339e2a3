using Drive.Controls.Toolkit;
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;

namespace Drive.Controls.Interfaces
{
    /// <summary>
    /// The control CommuteListBoxItem as its callers see it.
    /// </summary>
    public interface ICommuteListBoxItem
    {
        event EventHandler<RoutedEventArgs> EditClick;
        event EventHandler<RoutedEventArgs> DeleteClick;
        event EventHandler<RoutedEventArgs> MenuOpened;
        string CommuteTitle { get; set; }
        string CommuteSubtitle { get; set; }
        uint CommuteId { get; set; }
        Visibility StartsFromCurrentPositionVisibility { get; set; }
        bool IsContexMenuOpen { get; set; }
            event RoutedEventHandler Click;
        event EventHandler<GestureEventArgs> Tap;
    }
}
