using Drive.FrameworkExtensions;
using Microsoft.Phone.Controls;
using System;
using System.Windows;

namespace Drive.Pages.Interfaces.FTU
{
    /// <summary>
    /// The page LicensePage as its callers see it.
    /// </summary>
    public interface ILicensePage : Drive.FrameworkExtensions.IPage
    {
        string PageTitleText { set; }
        string LicenseDescriptionText { set; }
        string FeatureListText { set; }
        string GlobalNavigationInfoText { set; }
        event RoutedEventHandler ContinueButtonClick;
    }
}
