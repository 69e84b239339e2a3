using Drive.Common.Assets.i18n;
using Drive.Controls;
using Drive.Controls.Interfaces;
using Drive.Model;
using Drive.Presenters.CommonActions;
using Drive.Services;
using System;
using System.Device.Location;
using System.Windows;

namespace Drive.Pages.Interfaces
{
    /// <summary>
    /// The object MyCarLocationLocatorPage as its callers see it.
    /// </summary>
    public interface IMyCarLocationLocatorPage
    {
        IRichMap Map { get; }
    }
}
