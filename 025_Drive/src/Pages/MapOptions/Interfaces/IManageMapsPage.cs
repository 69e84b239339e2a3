using Drive.FrameworkExtensions;
using Microsoft.Phone.Controls;
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Navigation;

namespace Drive.Pages.MapOptions.Interfaces
{
    /// <summary>
    /// The page ManageMapsPage as its callers see it.
    /// </summary>
    public interface IManageMapsPage : Drive.FrameworkExtensions.IPage
    {
        event RoutedEventHandler UpdateMapsButtonClick;
            event RoutedEventHandler DownloadMapsButtonClick;
        string PageTitle { set; }
    }
}
