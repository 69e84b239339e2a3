using Drive.Common.Assets.i18n;
using Drive.Entities;
using Drive.Presenters;
using Drive.Services;
using System;
using System.Windows;
using System.Windows.Controls;

namespace Drive.Pages.Interfaces
{
    /// <summary>
    /// The object MyCarLocationSharePage as its callers see it.
    /// </summary>
    public interface IMyCarLocationSharePage
    {
        event RoutedEventHandler ViaEmailClick;
        event RoutedEventHandler ViaSmsClick;
    }
}
