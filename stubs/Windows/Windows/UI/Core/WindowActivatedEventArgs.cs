// Stand-in for the phone's Windows.UI.Core.WindowActivatedEventArgs (Windows Runtime).
namespace Windows.UI.Core
{
    public sealed class WindowActivatedEventArgs
    {
        internal WindowActivatedEventArgs(CoreWindowActivationState state)
        {
            WindowActivationState = state;
        }

        public CoreWindowActivationState WindowActivationState { get; private set; }

        public bool Handled { get; set; }
    }
}
