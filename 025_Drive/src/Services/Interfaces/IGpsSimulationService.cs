/*
 * Contract for replaying GPS logs. Callers choose one of AvailableLogs as File or set PlayAll,
 * adjust IterationCount, Loop and SpeedUp, and control playback with Initialize, Play and Stop.
 * Running reports whether playback is in progress.
 */
namespace Drive.Services.Interfaces
{
    public interface IGpsSimulationService
    {
        string[] AvailableLogs { get; }

        string File { get; set; }

        void Initialize();

        int IterationCount { get; set; }

        bool Loop { get; set; }

        void Play();
        
        bool PlayAll { get; set; }

        bool Running { get; }

        int SpeedUp { get; set; }

        void Stop();
    }
}
