// Stands in for the phone's native VoiceActivationRuntime.RecordingCompletedEventArgs: a take has ended.
namespace VoiceActivationRuntime
{
    public sealed class RecordingCompletedEventArgs
    {
        public RecordingCompletedEventArgs(RecordingStatus status)
        {
            Status = status;
        }

        public RecordingStatus Status { get; private set; }
    }
}
