/*
 * Start and Stop contract for logging positions from a given map matcher observer.
 */
using Nokia.NMAA;

namespace Drive.Services.Interfaces
{
    public interface IPositioningLoggingService
    {
        void Start(IMapMatcherObserver mapMatcher);
        void Stop();
    }
}
