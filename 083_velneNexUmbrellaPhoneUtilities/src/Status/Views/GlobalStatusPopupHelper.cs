/*
 * Opens a single global-status popup over the phone frame. Show stores the frame and defers the
 * work to the dispatcher, and InnerShow creates the popup only once, so later calls change the
 * stored frame but create nothing new.
 */
using System.Reactive.Concurrency;

using Microsoft.Practices.ServiceLocation;
using Microsoft.Phone.Controls;

using velneNex.Umbrella;
using velneNex.Umbrella.Concurrency;
using System.Windows.Controls.Primitives;

namespace velneNex.Umbrella.Phone.Utilities.Status.Views
{
    public static class GlobalStatusPopupHelper
    {
        private static Popup _popup;
        private static PhoneApplicationFrame _rootFrame;

        public static void Show(PhoneApplicationFrame rootFrame)
        {
            _rootFrame = rootFrame;

            var schedulers = ServiceLocator.Current.GetInstance<ISchedulers>();
            schedulers.Dispatcher.Schedule(InnerShow);
        }

        private static void InnerShow()
        {
            if (_popup != null)
                return;

            _popup = new Popup { Child = new GlobalStatus(_rootFrame), IsOpen = true };
        }
    }
}
