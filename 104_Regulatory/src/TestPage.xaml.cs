/*
 * Debug page that polls a memory log file once a second and shows the latest samples, the minimum
 * and maximum seen, and a limit value. Reads are guarded by a named mutex. Three buttons trigger
 * test launches through ServiceAgentManager.
 */
using Microsoft.Phone.Controls;
using Microsoft.Phone.DeviceManufacturers;
using System;
using System.Collections.ObjectModel;
using System.IO.IsolatedStorage;
using System.Linq;
using System.Threading;
using System.Windows;
using System.Windows.Threading;

namespace Regulatory
{
    public partial class TestPage : PhoneApplicationPage
    {
        /// <summary>
        /// The minimum starts at the largest value and the maximum at zero, so the first sample
        /// sets both displays.
        /// </summary>
        private ulong MinMemBytes = ulong.MaxValue, MaxMemBytes = 0;
        private ObservableCollection<ulong> MemoryCollection;

        public TestPage()
        {
            InitializeComponent();

            this.MemoryCollection = new ObservableCollection<ulong>();
            this.MemoryList.ItemsSource = MemoryCollection;

            // A DispatcherTimer ticks on the UI thread, so the handler can update the list and
            // text blocks directly.
            var memoryTimer = new DispatcherTimer();
            memoryTimer.Tick += new EventHandler(memoryTimer_Tick);
            memoryTimer.Interval = new TimeSpan(0, 0, 1);
            memoryTimer.Start();
        }

        void memoryTimer_Tick(object sender, EventArgs e)
        {
            // A mutex named MEMORY_LOGGING serializes access to memlog.txt with any other code
            // holding a mutex by that name. It is released in the finally block even if reading
            // throws.
            Mutex mutex = new Mutex(false, "MEMORY_LOGGING");
            mutex.WaitOne();

            IsolatedStorageFileStream iso = null;
            try
            {
                IsolatedStorageFile isolatedStorage = IsolatedStorageFile.GetUserStoreForApplication();
                // Nothing is shown or changed until the log file exists.
                if (isolatedStorage.FileExists("memlog.txt"))
                {
                    iso = new IsolatedStorageFileStream("memlog.txt", System.IO.FileMode.OpenOrCreate, isolatedStorage);
                    using (System.IO.StreamReader reader = new System.IO.StreamReader(iso))
                    {
                        // The reader now owns the stream and disposes it. The finally block only
                        // closes iso if the reader was never constructed.
                        iso = null;
                        string line;
                        while ((line = reader.ReadLine()) != null)
                        {
                            string[] splitted = line.Split(' ');
                            if (splitted.Count() == 2)
                            {
                                ulong mem;
                                if (ulong.TryParse(splitted[0], out mem))
                                {
                                    MinMaxMem(mem);
                                    // Removing index 9 before inserting caps the list at ten
                                    // entries.
                                    if (MemoryCollection.Count > 9)
                                        MemoryCollection.RemoveAt(9);
                                    MemoryCollection.Insert(0, mem);
                                }
                                ulong mem2;
                                if (ulong.TryParse(splitted[1], out mem2))
                                {
                                    // Only the last parsable limit in the file stays displayed.
                                    MemLimit.Text = mem2.ToString();
                                }
                            }
                        };
                    }
                }
            }
            finally
            {
                if(iso != null)
                    iso.Close();

                mutex.ReleaseMutex();
            }

        }

        private void StartOBAs_Click(object sender, RoutedEventArgs e)
        {
            ServiceAgentManager.LaunchOnBootForTest();
        }

        private void StartOBAs2_Click(object sender, RoutedEventArgs e)
        {
            ServiceAgentManager.LaunchOnRestartAfterUpdateForTest();
        }

        private void StartOBAs3_Click(object sender, RoutedEventArgs e)
        {
            ServiceAgentManager.LaunchOnRestartAfterUnexpectedTerminationForTest();
        }

        /// <summary>
        /// Extremes persist across ticks and only ever widen, since each re-read of the file feeds
        /// the same values again.
        /// </summary>
        private void MinMaxMem(ulong mem)
        {
            if (MaxMemBytes < mem)
            {
                MaxMemBytes = mem;
                MaxMem.Text = mem.ToString();
            }
            if (MinMemBytes > mem)
            {
                MinMemBytes = mem;
                MinMem.Text = mem.ToString();
            }

        }
    }
}
