using System.Diagnostics;

namespace Telnezo.Services.Sound
{
    /// <summary>The recording's start and stop cues; the stand-in phone has no speaker, so each is only traced.</summary>
    public class SoundService : ISoundService
    {
        public void PlayStarRecordingSound()
        {
            Debug.WriteLine("[sound] recording started");
        }

        public void PlayStopRecordingSound()
        {
            Debug.WriteLine("[sound] recording stopped");
        }
    }
}
