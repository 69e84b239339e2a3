// Stand-in for the phone's Windows.ApplicationModel.Background.IBackgroundTaskInstance (Windows Runtime).
namespace Windows.ApplicationModel.Background
{
    public interface IBackgroundTaskInstance
    {
        BackgroundTaskRegistration Task { get; }
        uint Progress { get; set; }
        event BackgroundTaskCanceledEventHandler Canceled;
        BackgroundTaskDeferral GetDeferral();
    }
}
