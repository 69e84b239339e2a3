/*
 * Lets a Windows Runtime host plug in its own Ilog: activate LoggerBase with no arguments, then
 * call SetLogger to replace the static Logger.LoggerInstance.
 */
using System.Runtime.InteropServices.WindowsRuntime;
using Windows.Foundation;
using Windows.Foundation.Collections;
using Windows.Foundation.Metadata;

namespace Nokia.DeviceHub.BackgroundBLEDevices
{
    [VersionAttribute(0x1000000)]
    [Activatable(0x1000000)]
    [ThreadingAttribute(ThreadingModel.Both)]
    [MarshalingBehaviorAttribute(MarshalingType.Agile)]
    sealed public class LoggerBase : ILoggerBaseClass
    {
        public LoggerBase() { }

        /// <summary>
        /// Each call overwrites the previous logger, and the target is static, so every LoggerBase
        /// instance shares it; a null argument is stored as given.
        /// </summary>
        public void SetLogger(Ilog log) { Logger.LoggerInstance = log; }

        public override string ToString() { return GetType().FullName; }
    }
}
