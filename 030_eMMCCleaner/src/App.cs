using System.ComponentModel;
using System.Windows;
using Microsoft.Phone.Controls;
using Nokia.Analytics;

namespace eMMCCleaner
{
    /// <summary>
    /// The storage check app: its frame, the analytics proxy that NACUtils logs through, and the storage daemon's
    /// client, whose first summary is read at start so that the pages can show it.
    /// </summary>
    public class App : Application
    {
        public static AnalyticsHandleAsyncProxy AnalyticsProxy { get; private set; }

        public PhoneApplicationFrame RootFrame { get; private set; }

        public App()
        {
            AnalyticsProxy = new AnalyticsHandleAsyncProxy();
            Utils.RPCeMMCCleaner = new RPCeMMCCleaner.WindowsPhoneRuntimeComponent();
            RootFrame = new PhoneApplicationFrame();
            RootVisual = RootFrame;

            BackgroundWorker summaryWorker = new BackgroundWorker();
            summaryWorker.DoWork += delegate { MemorySummary.SummaryRefresh(RefreshType.Maps); };
            summaryWorker.RunWorkerAsync();
        }
    }
}
