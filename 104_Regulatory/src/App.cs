using System.Windows;
using Microsoft.Phone.Controls;
using Nokia.Analytics;

namespace Regulatory
{
    /// <summary>
    /// What the part's pages share while they are shown in the frame of the app that opened them
    /// (the dialer's launcher or the part itself): the view model, the current screen's name for
    /// analytics, and the root frame.
    /// </summary>
    public static class App
    {
        private static MainViewModel viewModel;

        public static MainViewModel ViewModel
        {
            get { return viewModel ?? (viewModel = new MainViewModel()); }
        }

        public static string CurrentScreen { get; set; }

        public static PhoneApplicationFrame RootFrame
        {
            get { return Application.Current.RootVisual as PhoneApplicationFrame; }
        }

        /// <summary>
        /// Logs a user action on the current screen.
        /// </summary>
        public static void AnalyticsUserLog(string eventName)
        {
            AnalyticsHandle.Instance("Regulatory", "Regulatory", "1.0").Logging.LogUserActivity(CurrentScreen, eventName);
        }
    }
}
