using Drive.Common.Assets.i18n;
using Drive.Controls;
using Drive.FrameworkExtensions;
using Drive.Presenters.Pages;
using Drive.Presenters.Pages.Interfaces;
using Drive.Utils;
using Microsoft.Phone.Controls;
using System;
using System.Windows;

namespace Drive.Pages.Interfaces
{
    /// <summary>
    /// The page CopyrightsPage as its callers see it.
    /// </summary>
    public interface ICopyrightsPage : Drive.FrameworkExtensions.IPage
    {
        ScrollableContainer PageScrollableContainer { get; }
        void ShowGoOnlineDialog(Action action);
    }
}
