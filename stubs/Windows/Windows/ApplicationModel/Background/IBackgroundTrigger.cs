// Stand-in for the phone's Windows.ApplicationModel.Background.IBackgroundTrigger (Windows Runtime).
namespace Windows.ApplicationModel.Background
{
    public interface IBackgroundTrigger
    {
    }
}
