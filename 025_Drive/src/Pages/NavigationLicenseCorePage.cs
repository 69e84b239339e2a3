/*
 * Shows the core navigation license page, keeping its ScrollableContainer orientation in step with
 * the page orientation, and opens the licensed country list page when the show-countries link is
 * tapped.
 */
using System.Windows;
using Drive.Controls;
using Drive.FrameworkExtensions;
using Drive.Utils;
using Microsoft.Phone.Controls;
using Microsoft.Phone.Shell;

namespace Drive.Pages
{
    public partial class NavigationLicenseCorePage : ApplicationPage
    {
        public NavigationLicenseCorePage()
        {
            InitializeComponent();
            OrientationChanged += OnOrientationChanged;
        }

        private void OnOrientationChanged(object sender, OrientationChangedEventArgs e)
        {
            ScrollableContainer.Orientation = e.Orientation;
        }

        private void OnShowCountriesTap(object sender, RoutedEventArgs e)
        {
            NavigationHelper.Navigate("/Pages/NavigationLicenseCountryListPage.xaml");
        }
    }
}
