// Stand-in for the phone's Windows.UI.Core.DispatchedHandler (Windows Runtime).
namespace Windows.UI.Core
{
    public delegate void DispatchedHandler();
}
