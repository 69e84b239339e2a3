using Drive.FrameworkExtensions;
using Drive.Presenters.Pages;
using Drive.Presenters.Pages.Interfaces;
using Microsoft.Phone.Controls;
using Microsoft.Phone.Shell;
using System;
using System.Device.Location;
using System.Windows;
using System.Windows.Navigation;

namespace Drive.Pages.Debug.Interfaces
{
    /// <summary>
    /// The page DaylightInfoPage as its callers see it.
    /// </summary>
    public interface IDaylightInfoPage : Drive.FrameworkExtensions.IPage
    {
    }
}
