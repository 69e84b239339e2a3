// Stand-in for the phone's Windows.ApplicationModel.Background.IBackgroundTask (Windows Runtime).
namespace Windows.ApplicationModel.Background
{
    public interface IBackgroundTask
    {
        void Run(IBackgroundTaskInstance taskInstance);
    }
}
