using Drive.Services.Interfaces;

namespace Drive.Services
{
    /// <summary>
    /// Feeds the phone's position to the map engine's sensors while the map is shown.
    /// </summary>
    public class MapSensorsService : IMapSensorsService
    {
        private readonly ISimplePositioningService sensors;

        public MapSensorsService(ISimplePositioningService sensors)
        {
            this.sensors = sensors;
        }

        public bool Running { get; private set; }

        public void Start()
        {
            Running = true;
            sensors.Start();
        }

        public void Stop()
        {
            Running = false;
            sensors.Stop();
        }
    }
}
