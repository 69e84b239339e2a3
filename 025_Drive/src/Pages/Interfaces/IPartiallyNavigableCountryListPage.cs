using Drive.FrameworkExtensions;
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace Drive.Pages.Interfaces
{
    /// <summary>
    /// The page PartiallyNavigableCountryListPage as its callers see it.
    /// </summary>
    public interface IPartiallyNavigableCountryListPage : Drive.FrameworkExtensions.IPage
    {
        void SetCountryList(IEnumerable<string> countryList);
    }
}
