// Stands in for the native NativeLoggingProxy.DEVICE_INFO: the device facts the native logger asks for.
namespace NativeLoggingProxy
{
    public enum DEVICE_INFO
    {
        DEVINFO_FIRMVERSION,
        DEVINFO_HARDVERSION,
        DEVINFO_MANUFACTURER,
        DEVINFO_MODEL,
        DEVINFO_PRODTYPE,
        DEVINFO_OS_MAJOR,
        DEVINFO_OS_MINOR,
        DEVINFO_DEVICE_ID,
        DEVINFO_APP_VERSION
    }
}
