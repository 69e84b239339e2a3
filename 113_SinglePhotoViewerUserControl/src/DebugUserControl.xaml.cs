/*
 * Shows the app's current, peak and limit memory figures and a count of tracked native objects,
 * refreshed by a dispatcher timer that fires on the UI thread. The constructor builds and wires
 * the timer but leaves it stopped. Init starts the refresh and DeInit stops it, so callers pair
 * the two. Each tick forces a garbage collection before reading the figures.
 */
using Microsoft.Phone.Info;
using SinglePhotoViewerComp;
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Threading;

namespace SinglePhotoViewerUserControl
{
    public partial class DebugUserControl : UserControl
    {
        /// <summary>
        /// Created once in the constructor; Init and DeInit only start and stop this same instance.
        /// </summary>
        private DispatcherTimer m_DebugPrintTimer;

        public DebugUserControl()
        {
            InitializeComponent();

            m_DebugPrintTimer = new DispatcherTimer();
            m_DebugPrintTimer.Interval = new TimeSpan(10000000); // 2.2.12 Update I -> 1 sec, 10m = 1 sec 
            m_DebugPrintTimer.Tick += new EventHandler(m_DebugPrintTimer_Tick);
        }

        public void Init()
        {
            m_DebugPrintTimer.Start();
        }

        public void DeInit()
        {
            m_DebugPrintTimer.Stop();
        }

        private void m_DebugPrintTimer_Tick(object sender, EventArgs e)
        {
            // 1.03 EDP Fix The usage text box updates periodically as a result of explicitly calling garbage collection at regular intervals.
            GC.Collect();
            // The integer division by 100000 drops the low digits before the cast, and the later
            // divide by 10 leaves one decimal in units of a million bytes; e.g. 123,456,789 bytes
            // gives 1234, then "123.4".
            MemoryCurrent.Text = ((double)(DeviceStatus.ApplicationCurrentMemoryUsage / 100000) / 10).ToString();
            MemoryPeak.Text = ((double)(DeviceStatus.ApplicationPeakMemoryUsage / 100000) / 10).ToString();
            MemoryLimit.Text = ((double)(DeviceStatus.ApplicationMemoryUsageLimit / 100000) / 10).ToString();
            NativeObjects.Text = ObjectTracker.getNoOfTrackedObjects().ToString();
        }
    }
}
