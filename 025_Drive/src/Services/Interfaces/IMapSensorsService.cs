/*
 * Start and Stop contract for map sensor handling, with no exposed state.
 */
namespace Drive.Services.Interfaces
{
    public interface IMapSensorsService
    {
        void Start();
        void Stop();
    }
}
