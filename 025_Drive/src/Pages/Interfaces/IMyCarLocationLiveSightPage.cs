using Drive.Entities;
using Drive.FrameworkExtensions;
using Drive.Services;
using Microsoft.Phone;
using Nokia.Maps.OneWorld;
using System;
using System.ComponentModel;
using System.Device.Location;
using System.Windows;

namespace Drive.Pages.Interfaces
{
    /// <summary>
    /// The page MyCarLocationLiveSightPage as its callers see it.
    /// </summary>
    public interface IMyCarLocationLiveSightPage : Drive.FrameworkExtensions.IPage
    {
        MapControl Map { get; }
    }
}
