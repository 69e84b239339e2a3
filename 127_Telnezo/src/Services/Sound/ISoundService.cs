/*
 * Declares two sound cues: one for starting and one for stopping recording.
 */
namespace Telnezo.Services.Sound
{
    public interface ISoundService
    {
        void PlayStarRecordingSound();

        void PlayStopRecordingSound();
    }
}
