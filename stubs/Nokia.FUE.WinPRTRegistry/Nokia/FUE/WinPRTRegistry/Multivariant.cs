// Stands in for the phone's native first-use registry component's variant actions: applying the variant,
// the device reset and the reboot are the device's, so each is recorded for the host to print.
using PhoneHostRuntime;

namespace Nokia.FUE.WinPRTRegistry
{
    public static class Multivariant
    {
        public static void InitiateVariant()
        {
            HostRecords.Add("device", "InitiateVariant");
        }

        /// <summary>0 when the reset was started.</summary>
        public static int InitiateReset()
        {
            HostRecords.Add("device", "InitiateReset");
            return 0;
        }

        public static void InitiateReboot()
        {
            HostRecords.Add("device", "InitiateReboot");
        }
    }
}
