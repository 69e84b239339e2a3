// Stand-in for the phone's Windows.ApplicationModel.Core.CoreApplication (Windows Runtime): the app's
// life-cycle events; the host raises them when it suspends or ends the app.
using Windows.ApplicationModel;

namespace Windows.ApplicationModel.Core
{
    public static class CoreApplication
    {
        public static event global::System.EventHandler<object> Exiting;
        public static event global::System.EventHandler<SuspendingEventArgs> Suspending;

        public static void RaiseSuspending()
        {
            global::System.EventHandler<SuspendingEventArgs> handler = Suspending;
            if (handler != null) handler(null, new SuspendingEventArgs());
        }

        public static void RaiseExiting()
        {
            global::System.EventHandler<object> handler = Exiting;
            if (handler != null) handler(null, null);
        }
    }
}
