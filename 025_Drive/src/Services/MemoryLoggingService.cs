using System;
using System.IO;
using System.IO.IsolatedStorage;
using System.Windows.Threading;

namespace Drive.Services
{
    /// <summary>
    /// Writes the app's memory use to MemoryLog.txt in isolated storage every ten seconds, when the
    /// memory logging feature is on.
    /// </summary>
    public static class MemoryLoggingService
    {
        private static DispatcherTimer timer;

        public static void StartMemoryLogging()
        {
            if (timer != null) return;
            timer = new DispatcherTimer { Interval = TimeSpan.FromSeconds(10) };
            timer.Tick += (s, e) => Log();
            timer.Start();
        }

        private static void Log()
        {
            using (var store = IsolatedStorageFile.GetUserStoreForApplication())
            using (var writer = new StreamWriter(store.OpenFile("MemoryLog.txt", FileMode.Append, FileAccess.Write)))
                writer.WriteLine("{0:HH:mm:ss} {1}", DateTime.Now, Microsoft.Phone.Info.DeviceStatus.ApplicationCurrentMemoryUsage);
        }
    }
}
