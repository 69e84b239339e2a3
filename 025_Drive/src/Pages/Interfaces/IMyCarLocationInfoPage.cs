using Drive.Common.Assets.i18n;
using Drive.Entities;
using Drive.FrameworkExtensions;
using Microsoft.Phone.Controls;
using Microsoft.Phone.Shell;
using System;
using System.Windows;

namespace Drive.Pages.Interfaces
{
    /// <summary>
    /// The page MyCarLocationInfoPage as its callers see it.
    /// </summary>
    public interface IMyCarLocationInfoPage : Drive.FrameworkExtensions.IPage
    {
        event RoutedEventHandler OkButtonClick;
        bool IsDontShowAgainChecked { get; set; }
    }
}
