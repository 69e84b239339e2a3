using Drive.Common;
using Drive.Entities;
using Drive.FrameworkExtensions;
using Microsoft.Phone.Controls;
using Microsoft.Phone.Tasks;
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media.Imaging;

namespace Drive.Pages.Interfaces
{
    /// <summary>
    /// The page MyCarLocationDetailsPage as its callers see it.
    /// </summary>
    public interface IMyCarLocationDetailsPage : Drive.FrameworkExtensions.IPage
    {
        event RoutedEventHandler CarNoteLostFocus;
        event RoutedEventHandler CarNoteGotFocus;
        event RoutedEventHandler CarNoteClearButtonClicked;
        event EventHandler<System.Windows.Input.GestureEventArgs> CarImageOnTap;
        event RoutedEventHandler CarImageClearButtonClicked;
        string CarNote { get; }
        MyCarLocationModel Model { set; }
        void SetCarImage(BitmapImage img);
        void ClearCarImage();
        bool HasCarImage();
    }
}
