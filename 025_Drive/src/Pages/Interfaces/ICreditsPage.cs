using Drive.Common.Assets.i18n;
using Drive.Controls;
using Drive.FrameworkExtensions;
using Drive.Presenters.Pages;
using Drive.Presenters.Pages.Interfaces;
using Microsoft.Phone.Controls;
using System;
using System.Windows;

namespace Drive.Pages.Interfaces
{
    /// <summary>
    /// The page CreditsPage as its callers see it.
    /// </summary>
    public interface ICreditsPage : Drive.FrameworkExtensions.IPage
    {
        ScrollableContainer PageScrollableContainer { get; }
    }
}
