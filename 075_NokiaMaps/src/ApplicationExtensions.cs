using System.Windows;
using System.Windows.Threading;
using Microsoft.Phone.Controls;

namespace Nokia.Maps
{
    /// <summary>The application's frame and shown page; work run on the UI thread.</summary>
    public static class ApplicationExtensions
    {
        public static PhoneApplicationFrame GetRootFrame(this Application application)
        {
            var app = application as App;
            return app != null ? app.RootFrame : application.RootVisual as PhoneApplicationFrame;
        }

        public static PhoneApplicationPage GetCurrentPage(this Application application)
        {
            PhoneApplicationFrame frame = GetRootFrame(application);
            return frame != null ? frame.Content as PhoneApplicationPage : null;
        }

        /// <summary>Runs the action at once on the UI thread, else queues it there.</summary>
        public static void EnsureSync(this Dispatcher dispatcher, System.Action action)
        {
            if (dispatcher.CheckAccess())
            {
                action();
            }
            else
            {
                dispatcher.BeginInvoke(action);
            }
        }
    }
}
