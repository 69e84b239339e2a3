/*
 * Lists the country names that the license service reports as licensed, one large text block per
 * country, and keeps the scroll container's orientation matched to the page. The list is built
 * once in the constructor, so a licensing change made while this page instance exists is not
 * shown.
 */
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using Drive.Controls;
using Drive.FrameworkExtensions;
using Drive.Utils;
using Microsoft.Phone.Controls;

namespace Drive.Pages
{
    public partial class NavigationLicenseCountryList : ApplicationPage
    {
        public NavigationLicenseCountryList()
        {
            InitializeComponent();
            OrientationChanged += OnOrientationChanged;
            PopulateCountries();
        }

        private void PopulateCountries()
        {
            var countries = LicenseHelper.GetLicensedCountries(ApplicationContext.Services.LicenseService);
            // Codes are mapped to names before sorting, so the order is alphabetical by the
            // displayed name rather than by the code.
            var countryList = countries
                .Select(x => CountryHelper.GetCountryByCountryCode(x))
                .OrderBy(x => x);

            foreach (var countryName in countryList)
            {
                var textBlock = new TextBlock
                {
                    Margin = new Thickness(20, 5, 5, 15),
                    FontSize = 32,
                    FontFamily = new FontFamily("Segoe WP SemiLight"),
                    Text = countryName
                };
                ItemsPanel.Children.Add(textBlock);
            }
        }

        private void OnOrientationChanged(object sender, OrientationChangedEventArgs e)
        {
            ScrollableContainer.Orientation = e.Orientation;
        }
    }
}
