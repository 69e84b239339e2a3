// Stands in for the native NativeLoggingProxy.CNativeDeviceProxy component: the native logger asks the
// managed handler registered on GetInfo for a device fact (null when no handler is registered).
namespace NativeLoggingProxy
{
    public delegate string GetInfoHandler(DEVICE_INFO key);

    public static class CNativeDeviceProxy
    {
        public static event GetInfoHandler GetInfo;

        /// <summary>The native side's request for one device fact.</summary>
        public static string RequestInfo(DEVICE_INFO key)
        {
            GetInfoHandler handler = GetInfo;
            return handler != null ? handler(key) : null;
        }
    }
}
