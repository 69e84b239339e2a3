using System.Windows.Navigation;
using Microsoft.Phone.Controls;
using Windows.Devices.Geolocation;

namespace Alrovia.UI.Application
{
    /// <summary>
    /// The framework's page: a page's content is loaded in OnLoadContent, which runs on each navigation to it.
    /// </summary>
    public class AlroviaPhonePage : PhoneApplicationPage
    {
        protected Geolocator LocationProvider { get; private set; }

        protected override void OnNavigatedTo(NavigationEventArgs e)
        {
            base.OnNavigatedTo(e);
            OnLoadContent(e);
        }

        public virtual void OnLoadContent(NavigationEventArgs e)
        {
        }

        protected void CreateLocationProvider()
        {
            if (LocationProvider == null)
            {
                LocationProvider = new Geolocator();
            }
        }

        // The application keeps the last position the provider reports.
        protected void UpdateLocationToSDK()
        {
            LocationProvider.PositionChanged += (sender, args) => AlroviaApplication.Current.Position = args.Position;
        }
    }
}
