/*
 * Contract for simulating positions along an IRoute, with a flag reporting whether it is running.
 */
using Nokia.NMAA;

namespace Drive.Services.Interfaces
{
    public interface IRoutePositioningSimulator
    {
        bool IsRunning { get; }

        void Start( IRoute route );

        void Stop();
    }
}
