using System;

namespace Nokia.DeviceHub.BackgroundBLEDevices
{
    /// <summary>
    /// Additional well-known properties used when managing states of device.
    /// </summary>
    internal sealed class ExtendedDeviceProperties
    {
        /// <summary>
        /// Default daylight intensity value
        /// </summary>
        public const int DefaultDayLightIntensityValue = 3;

        /// <summary>
        /// Persistent properties path in the property storage
        /// </summary>
        public static string PhonePropertyPath
        {
            // Storage path under which the persistent properties are kept; every reader and writer
            // must use this same path.
            get
            {
                return @"Software\OEM\Nokia\NokiaAccessories\TaskNotifications";
            }
        }

        /// <summary>
        /// Entry point of background task invoked by connection events.
        /// </summary>
        public static string BLEConnectionTaskEntryPoint
        {
            // Must match the namespace and class name of the registered background task, or the
            // task cannot be started by connection events.
            get { return "Nokia_DeviceHub_BackgroundTasks.BLEConnectionTask"; }
        }

        /// <summary>
        /// Key property describes preferred connection type
        /// </summary>
        public static string ConnectionTypeKey
        {
            // These key strings are stored values, so renaming one leaves earlier stored data
            // under the old key.
            get { return "ConnectionType"; }
        }

        /// <summary>
        /// Key for the device type string, for example MyrskyDeviceType.
        /// </summary>
        public static string DeviceTypeKey
        {
            get { return "DeviceType"; }
        }
        /// <summary>
        /// Value preferring BLE connection in a pair
        /// </summary>
        /// <seealso cref="ConnectionTypeKey" />
        public static string ConnectionTypeValueBLE
        {
            // Compared against the value stored under ConnectionTypeKey.
            get { return "ble"; }
        }


        /// <summary>
        /// Key referring to a boolean value of enabling phone battery notifications
        /// </summary>
        public static string IsPhoneBatteryListenerKey
        {
            // Read as TrueValue or FalseValue rather than a boolean type.
            get { return "IsPhoneBatteryListener"; }
        }

        /// <summary>
        /// Key referring to a string value (JSON) of battery notification status cache
        /// </summary>
        public static string BatteryNotificationStatus
        {
            // The cached status is stored as a JSON string.
            get { return "BatteryNotificationStatus"; }
        }

        /// <summary>
        /// Key referring to a boolean value of enabling application notifications
        /// </summary>
        public static string IsApplicationNotificationListenerKey
        {
            get { return "IsAppNotificationListener"; }
        }

        /// <summary>
        /// Key referring to a boolean value of enabling night mode for a light producing devices
        /// </summary>
        public static string IsNightModeEnabledKey
        {
            // Stored as TrueValue or FalseValue.
            get { return "IsNightModeEnabled"; }
        }

        /// <summary>
        /// Key referring to a string value of night mode time range
        /// </summary>
        public static string NightModeRange
        {
            // Holds a range in the form of DefaultNightModeRange.
            get { return "NightModeRange"; }
        }

        /// <summary>
        /// Key referring to a string value of user set light intensity
        /// </summary>
        public static string UserSetDayLightIntensityKey
        {
            // Kept separate from DayLightIntensityKey, which may also hold the default value.
            get { return "UserSetLightIntensity"; }
        }

        /// <summary>
        /// Key referring to a string value of user set or default daylight intensity
        /// </summary>
        public static string DayLightIntensityKey
        {
            get { return "LightIntensity"; }
        }

        /// <summary>
        /// Key referring to a string value of identifier of application
        /// which is allowed to produce notification events.
        /// </summary>
        public static string NotificationsAppsKey { get { return "NotificationApps"; } }

        /// <summary>
        /// Key referring to arriving sms count
        /// </summary>
        public static string SMSCount { get { return "SMSCount"; } }

        /// <summary>
        /// Key referring to value of battery level
        /// </summary>
        public static string BatteryLevel { get { return "BatteryLevel"; } }

        /// <summary>
        /// Key referring to value of charging status
        /// </summary>
        public static string ChargingStatus { get { return "ChargingStatus"; } }

        /// <summary>
        /// Battery low level
        /// </summary>
        public static int BatteryLowLevel { get { return 30; } }

        /// <summary>
        /// Key referring to color value of color producing device
        /// </summary>
        public static string ColorKey
        {
            get { return "Color"; }
        }

        /// <summary>
        /// Start and end separated by ';'; the end is earlier than the start, so the range runs
        /// past midnight, from 22:00 to 07:00.
        /// </summary>
        public static string DefaultNightModeRange
        {
            get { return "22:00;07:00"; }
        }

        /// <summary>
        /// Same string as FalseValue, so stored "0" reads as no application selected.
        /// </summary>
        public static string NoNotificationAppSelectedId { get { return "0"; } }

        /// <summary>
        /// String representing true in property
        /// </summary>
        public static string TrueValue
        {
            // Properties hold only strings, so flags use "1" and "0".
            get { return "1"; }
        }

        /// <summary>
        ///  String representing false in property
        /// </summary>
        public static string FalseValue
        {
            get { return "0"; }
        }

        /// <summary>
        /// String describing <c>Myrsky</c> device type in properties
        /// </summary>
        public static string MyrskyDeviceType
        {
            // Type value written for devices of the Myrsky family.
            get { return "Myrsky"; }
        }

        /// <summary>
        /// String describing <c>White</c> in color property
        /// </summary>
        public static string ColorValueWhite
        {
            // The color names are stored under ColorKey exactly as spelled, case included.
            get { return "White"; }
        }

        /// <summary>
        /// String describing <c>Green</c> in color property
        /// </summary>
        public static string ColorValueGreen
        {
            get { return "Green"; }
        }

        /// <summary>
        /// String describing <c>Orange</c> in color property
        /// </summary>
        public static string ColorValueOrange
        {
            get { return "Orange"; }
        }

        /// <summary>
        /// Key referring to the login value as a PIN code of a device when needed by pairing process
        /// </summary>
        public static string NoPinKey
        {
            get { return "NoPin"; }
        }

        /// <summary>
        /// String representing <c>1</c> in <c>NoPinKey</c> property
        /// </summary>
        public static string NoPinKeyValue
        {
            // Same string as TrueValue.
            get { return "1"; }
        }

        /// <summary>
        /// Key for accessing tile data: number of devices
        /// </summary>
        public static string AppTileDataKey
        {
            get
            {
                // Tile data key holding the number of connected devices.
                return "AppTileConnectedDevicesCount";
            }
        }

        public static string AppBackgroundTaskSettingsKey
        {
            get
            {
                // Key of the settings shared with the background task.
                return "DeviceHubBackgroundTaskSettings";
            }
        }

    }
}
