using Drive.Common.Assets.i18n;
using Drive.FrameworkExtensions;
using Drive.Utils;
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Ink;
using System.Windows.Media;
using System.Windows.Media.Animation;

namespace Drive.Pages.Interfaces
{
    /// <summary>
    /// The page NavigationLicensePage as its callers see it.
    /// </summary>
    public interface INavigationLicensePage : Drive.FrameworkExtensions.IPage
    {
        event EventHandler LinkClick;
        bool IsUpgradePossible { set; }
        void SetCountryList(IEnumerable<string> licensedCountries);
        void SetupDescription(bool isGlobalLicense);
            event System.Windows.RoutedEventHandler UpgradeButtonClick;
        bool IsGlobalLicense { set; }
    }
}
