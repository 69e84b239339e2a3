// Stand-in for the phone's Windows.UI.Core.CoreWindowActivationState (Windows Runtime).
namespace Windows.UI.Core
{
    public enum CoreWindowActivationState
    {
        CodeActivated = 0,
        Deactivated = 1,
        PointerActivated = 2
    }
}
