// Stand-in for the phone's Windows.ApplicationModel.Background.BackgroundTaskProgressEventHandler (Windows Runtime).
namespace Windows.ApplicationModel.Background
{
    public delegate void BackgroundTaskProgressEventHandler(BackgroundTaskRegistration sender, BackgroundTaskProgressEventArgs args);
}
