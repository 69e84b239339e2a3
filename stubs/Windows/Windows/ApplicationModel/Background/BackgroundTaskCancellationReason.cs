// Stand-in for the phone's Windows.ApplicationModel.Background.BackgroundTaskCancellationReason (Windows Runtime).
namespace Windows.ApplicationModel.Background
{
    public enum BackgroundTaskCancellationReason
    {
        Abort = 0,
        Terminating = 1,
        LoggingOff = 2,
        ServicingUpdate = 3,
    }
}
