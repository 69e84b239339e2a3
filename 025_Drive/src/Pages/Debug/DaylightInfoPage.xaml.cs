/*
 * Holds a latitude and longitude on a debug page. On navigation, empty fields are filled from the
 * presenter; on recalculation, empty fields are filled with zero. Both paths then parse the two
 * fields into numbers.
 */
using Drive.FrameworkExtensions;
using Drive.Pages.Debug.Interfaces;
using Drive.Presenters.Pages;
using Drive.Presenters.Pages.Interfaces;
using Microsoft.Phone.Controls;
using Microsoft.Phone.Shell;
using System.Device.Location;
using System.Windows;
using System.Windows.Navigation;

namespace Drive.Pages.Debug
{
  public partial class DaylightInfoPage : ApplicationPage, IDaylightInfoPage
  {
    private IDaylightInfoPagePresenter presenter;

    public DaylightInfoPage()
    {
      InitializeComponent();

      presenter = new DaylightInfoPagePresenter(this);
    }

    protected override void OnNavigatedTo(NavigationEventArgs e)
    {
      base.OnNavigatedTo(e);

      // Only empty or whitespace fields are filled, so values typed before leaving the page
      // survive coming back to it.
      if (string.IsNullOrWhiteSpace(Latitude.Text)) Latitude.Text = presenter.Latitude;
      if (string.IsNullOrWhiteSpace(Longitude.Text)) Longitude.Text = presenter.Longitude;

      UpdateDaylightInfo();
    }

    private void OnReCalculateClicked(object sender, RoutedEventArgs e)
    {
      // Here blank fields become "0.0" rather than the presenter's values, so a cleared field is
      // recalculated at zero.
      if (string.IsNullOrWhiteSpace(Latitude.Text)) Latitude.Text = "0.0";
      if (string.IsNullOrWhiteSpace(Longitude.Text)) Longitude.Text = "0.0";

      UpdateDaylightInfo();
    }

    private void UpdateDaylightInfo()
    {
      // Text that is not a number reads as zero; parsing follows the current culture's decimal
      // separator.
      double latitude, longitude;
      double.TryParse(Latitude.Text, out latitude);
      double.TryParse(Longitude.Text, out longitude);
    }
  }
}
