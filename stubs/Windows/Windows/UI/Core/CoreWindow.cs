// Stand-in for the phone's Windows.UI.Core.CoreWindow (Windows Runtime): the app's window, one per UI thread.
// Its bounds are the phone screen's fixed plain size (480 x 800 view pixels); it is never deactivated here.
using System.Threading;
using Windows.Foundation;

namespace Windows.UI.Core
{
    public sealed class CoreWindow
    {
        private static readonly ThreadLocal<CoreWindow> current = new ThreadLocal<CoreWindow>(() => new CoreWindow());
        private readonly CoreDispatcher dispatcher = new CoreDispatcher();

        private CoreWindow()
        {
        }

        public static CoreWindow GetForCurrentThread()
        {
            return current.Value;
        }

        public Rect Bounds
        {
            get { return new Rect(0, 0, 480, 800); }
        }

        public CoreDispatcher Dispatcher
        {
            get { return dispatcher; }
        }

        public event TypedEventHandler<CoreWindow, WindowActivatedEventArgs> Activated;

        // The host raises this when the app's window gains or loses the foreground.
        public void RaiseActivated(CoreWindowActivationState state)
        {
            TypedEventHandler<CoreWindow, WindowActivatedEventArgs> handler = Activated;
            if (handler != null) handler(this, new WindowActivatedEventArgs(state));
        }
    }
}
