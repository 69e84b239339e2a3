// Stands in for the accessory framework's BatRegistry: the battery agent's switch and the values it records. The
// battery agent is off on this phone.
using System.Diagnostics;

namespace NokiaFrameworkOBAWinPRT
{
    public static class BatRegistry
    {
        public static bool IsBatteryAgentEnabled()
        {
            return false;
        }

        public static void SetChargeStatus(int percent)
        {
        }

        public static void SetPowerSaveMode(int mode)
        {
        }

        public static void Log(string message)
        {
            Trace.WriteLine("[Info] " + message);
        }
    }
}
