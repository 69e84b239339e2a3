using System.Windows;
using Microsoft.Phone.Controls;

namespace SenseSettings
{
    /// <summary>
    /// The sense settings app: its frame, the screen the user is on, and the analytics log of what the user does
    /// (written at info level, as Logging.LogAnalytics does).
    /// </summary>
    public class App : Application
    {
        public const string MainPageScreen = "MainPage";

        public static string CurrentScreen { get; set; }

        public PhoneApplicationFrame RootFrame { get; private set; }

        public App()
        {
            RootFrame = new PhoneApplicationFrame();
            RootVisual = RootFrame;
        }

        public static void AnalyticsUserLog(string info)
        {
            Logging.LogAnalytics(CurrentScreen + ": " + info);
        }
    }
}
