// Stands in for the phone's native VoiceActivationRuntime.RecordingStatus: how a take or its check ended.
namespace VoiceActivationRuntime
{
    public enum RecordingStatus
    {
        Success = 0,
        Failure = 1
    }
}
