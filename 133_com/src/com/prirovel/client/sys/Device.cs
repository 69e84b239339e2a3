/*
 * Device facts and actions exposed to the client: app and hardware identity, battery and signal
 * readings, protected identifiers and permission prompts, the network list, vibration, storage
 * paths, memory figures and upgrade. Numeric arguments and results use the codes in Device_Fields,
 * and upgrade reports back through a Callback instead of returning a value.
 */
namespace com.prirovel.client.sys
{
    public interface Device
    {
        string AppName { get; }
        string AppVersion { get; }
        string Hardware { get; }
        string Firmware { get; }
        string Manufacturer { get; }
        string AppId { get; }
        int BatteryLevel { get; }
        int SignalStrength { get; }
        bool SilentModeOn { get; }
        bool AirplaneModeOn { get; }
        int isBatteryCharging();
        bool openBrowser(string url, NetOptions options);
        string showKeyboard(bool show);
        /// <summary>
        /// Single-field form: field is a DEVICE_ code. outPrompted is an array so that the
        /// implementation can write a flag back to the caller.
        /// </summary>
        string getProtectedData(int field, int level, bool[] outPrompted);
        /// <summary>
        /// Batch form that takes PERMISSIONS_ codes alongside a parallel prompted array.
        /// </summary>
        bool[] getProtectedData(int[] permissions, bool[] prompted, int level);
        NetworkInfo[] networks();
        void vibrate(int duration);
        string getPath(int drive);
        void upgrade(bool doUpgrade, Callback callback, string url);
        long getTotalMemory();
        long getAvailMemory();
    }

    public struct Device_Fields
    {
        /// <summary>
        /// Battery and signal readings run from 0 to 100, and -1 means the value is unknown.
        /// Charging state is a separate 0 or 1.
        /// </summary>
        public const int BATTERY_UNKNOWN = -1;
        public const int BATTERY_LEVEL_MIN = 0;
        public const int BATTERY_LEVEL_MAX = 100;
        public const int BATTERY_STATUS_NOT_CHARGING = 0;
        public const int BATTERY_STATUS_CHARGING = 1;
        public const int SIGNAL_UNKNOWN = -1;
        public const int SIGNAL_MIN = 0;
        public const int SIGNAL_MAX = 100;
        /// <summary>
        /// Field codes run from 0 to 12, and value 9 is not assigned.
        /// </summary>
        public const int DEVICE_MDN = 0;
        public const int DEVICE_NAI = 1;
        public const int DEVICE_ESN = 2;
        public const int DEVICE_MEID = 3;
        public const int DEVICE_IMSI = 4;
        public const int DEVICE_IMEI = 5;
        public const int DEVICE_PIN = 6;
        public const int DEVICE_PERMISSIONS = 7;
        public const int DEVICE_ENABLE_WIFI = 8;
        public const int DEVICE_SD = 10;
        public const int DEVICE_INTERNAL = 11;
        public const int DEVICE_SERIAL = 12;
        /// <summary>
        /// NETWORK_ACTIVE (1) and NETWORK_ALL (0) distinguish the active network from all networks.
        /// </summary>
        public const int NETWORK_ACTIVE = 1;
        public const int NETWORK_ALL = 0;
        /// <summary>
        /// Permission codes run from 20 to 41 with gaps at 25 and 27, so they cannot be used
        /// directly as array positions.
        /// </summary>
        public const int PERMISSIONS_APPLICATION_MANGEMENT = 20;
        public const int PERMISSIONS_BLUETOOTH = 21;
        public const int PERMISSIONS_BROWSER_FILTER = 22;
        public const int PERMISSIONS_CROSS_APPLICATION_COMMUNICATION = 23;
        public const int PERMISSIONS_DEVICE_SETTINGS = 24;
        public const int PERMISSIONS_EMAIL = 26;
        public const int PERMISSIONS_FILE_API = 28;
        public const int PERMISSIONS_IDLE_TIMER = 29;
        public const int PERMISSIONS_INPUT_SIMULATION = 30;
        public const int PERMISSIONS_INTERNET = 31;
        public const int PERMISSIONS_LOCATION_DATA = 32;
        public const int PERMISSIONS_MEDIA = 33;
        public const int PERMISSIONS_ORGRANIZER_DATA = 34;
        public const int PERMISSIONS_PHONE = 35;
        public const int PERMISSIONS_RECORDING = 36;
        public const int PERMISSIONS_SECURITY_DATA = 37;
        public const int PERMISSIONS_SERVER_NETWORK = 38;
        public const int PERMISSIONS_THEMES = 39;
        public const int PERMISSIONS_USB = 40;
        public const int PERMISSIONS_WIFI = 41;
    }
}
