using System.Device.Location;
using System.Windows.Input;
using Newtonsoft.Json.Linq;
using Telnezo.Api.Model;
using Telnezo.Common.ServicesDefinition.Navigation;
using Telnezo.Common.ViewModels.Base;

namespace Telnezo.Model
{
    /// <summary>A movie on the map: where it was filmed, and its details page on a tap.</summary>
    public class MoviePushpin
    {
        public MoviePushpin(Cut cut, INavigationService navService)
        {
            CutId = cut.Id;
            var location = cut.Location as JObject;
            Coordinates = location != null ? new GeoCoordinate(location.Value<double>("lat"), location.Value<double>("lng")) : new GeoCoordinate();
            SelectCommand = new DelegateCommand(() => navService.NavigateToMovieDetailPage(CutId));
        }

        public string CutId { get; private set; }

        public GeoCoordinate Coordinates { get; private set; }

        public ICommand SelectCommand { get; private set; }
    }
}
