// Stands in for the phone's native VoiceActivationRuntime.RecordingVerifiedEventArgs: a take's check, with the
// recognizer's confidence (0-100) that it holds the phrase.
namespace VoiceActivationRuntime
{
    public sealed class RecordingVerifiedEventArgs
    {
        public RecordingVerifiedEventArgs(RecordingStatus status, int confidenceLevel)
        {
            Status = status;
            ConfidenceLevel = confidenceLevel;
        }

        public RecordingStatus Status { get; private set; }

        public int ConfidenceLevel { get; private set; }
    }
}
