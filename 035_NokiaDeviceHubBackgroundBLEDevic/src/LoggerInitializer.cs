using System.Runtime.InteropServices.WindowsRuntime;
using Windows.Foundation;
using Windows.Foundation.Collections;


namespace Nokia.DeviceHub.BackgroundBLEDevices
{
    /// <summary>
    /// Class for abstracting logger setting into component.
    /// </summary>
    internal sealed class LoggerInitializer : ILoggerBaseClass
    {
        /// <summary>
        /// Sets the logger contained in component
        /// </summary>
        public void SetLogger(Ilog log)
        {
            // Replaces the logger for all later static Logger calls; passing null turns logging
            // off.
            Logger.LoggerInstance = log;
        }
    }
}
