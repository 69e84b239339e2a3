using System.Windows;

namespace ixvono
{
    /// <summary>
    /// Static holder for a single overlay popup and the timer that refreshes it; the popup is
    /// created on first enable and reused afterwards.
    /// </summary>
    public class Counter
    {
        // See http://stackoverflow.com/questions/5550220/how-to-get-memory-consumption-of-windows-phone-7-application-with-its-sku-and-ot      
        public static bool EnableMemoryCounter 
        {
            get
            {
                return _popup != null && _popup.IsOpen;
            }
            set
            {
                if(_popup == null)
                {
                    CreatePopup();
                }
                // Opening the popup before starting the timer means the first callback always
                // finds the display attached.
                _popup.IsOpen = value;
                if(value)
                {
                    // A due time of 0 fires an update at once, so values show immediately instead
                    // of after one interval.
                    _timer.Change(0,_timerInterval);     
                }
                else
                {
                    // A period of -1 disables repeating; the due time of 0 still runs one final
                    // update.
                    _timer.Change(0,-1); 
                }
            }
        }           

        /// <summary>
        /// Update the current intervals
        /// </summary>
        /// <param name="seconds"></param>
        public static void SetTimerInterval(int seconds)
        {
            // Stored in milliseconds, e.g. 5 seconds becomes 5000; it takes effect now only if the
            // counter is on, otherwise at the next enable.
            _timerInterval = seconds * 1000;
            if(EnableMemoryCounter)
            {
                _timer.Change(0,_timerInterval);    
            }
        }
        
        /// <summary>
        /// Update the values on the UI thread.
        /// Microsoft.Phone.Info.Device only contains values in MB yet the original thought
        /// was to provide values with a precise of kilobytes for testing so the values
        /// are calculated directly from the DeviceExtendedProperties.
        /// </summary>
        /// <param name="state"></param>
        private static void UpdateCounter(object state)
        {
            // The timer calls back on a pool thread, so the controls are only touched through the
            // popup's dispatcher.
            _popup.Dispatcher.BeginInvoke(() =>
                {   
                    // Property values are bytes; dividing by 1024 gives whole kilobytes, e.g.
                    // 2097152 becomes 2048.
                    _counterDisplay.TotalMemory = (long)Microsoft.Phone.Info.DeviceExtendedProperties.GetValue("DeviceTotalMemory")/1024;
                    _counterDisplay.PeakMemory = (long)Microsoft.Phone.Info.DeviceExtendedProperties.GetValue("ApplicationPeakMemoryUsage")/1024;
                    _counterDisplay.CurrentMemory = (long)Microsoft.Phone.Info.DeviceExtendedProperties.GetValue("ApplicationCurrentMemoryUsage")/1024;           
                });
        }

        /// <summary>
        /// Create the popup.
        /// </summary>
        private static void CreatePopup()
        {
            _popup = new System.Windows.Controls.Primitives.Popup();
            _counterDisplay = new CounterDisplay();
            _popup.Child = _counterDisplay;    
        }
        
        private static System.Windows.Controls.Primitives.Popup _popup;      
        private static CounterDisplay _counterDisplay;
        /// <summary>
        /// Created without a due time, so it stays idle until the counter is first enabled.
        /// </summary>
        private static System.Threading.Timer _timer = new System.Threading.Timer(UpdateCounter);  
        private static int _timerInterval = 2000;    // timer interval in milliseconds
    }
}
