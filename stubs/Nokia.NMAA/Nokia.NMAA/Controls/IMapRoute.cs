// Stands in for the native engine Nokia.NMAA's map control: a route as the map draws it.
namespace Nokia.NMAA.Controls
{
    public interface IMapRoute
    {
        IRoute Route { get; }
    }

    public class MapRoute : IMapRoute
    {
        public MapRoute(IRoute route)
        {
            Route = route;
        }

        public IRoute Route { get; private set; }
    }
}
