/*
 * Sends notification settings to a BLE light device by writing single bytes to characteristics of
 * one GATT service, then sets its light intensity for night or day. NotifyDevice stores the device
 * for the read and write helpers and writes each notification as an on/off byte. In night mode it
 * reads the current intensity and writes 0 if the light is on; in day mode it restores a saved
 * intensity or a default level of 3. Each device read or write failure is caught and logged, so
 * one failed write does not stop the rest.
 */
using System;
using System.Linq;
using System.Threading.Tasks;

namespace Nokia.DeviceHub.BackgroundBLEDevices
{
    class MyrskyNotifier : INotifier
    {
        private INotificationDevice devInfo;
        /// <summary>
        /// Assigned by NotifyDevice and used by SetMyrskyValue and GetMyrskyvalue, so those helpers
        /// only work after NotifyDevice has run.
        /// </summary>
        private IBLEDevice dev;

        public async Task NotifyDevice(IBLEDevice device, INotificationDevice deviceInfo)
        {
            dev = device;
            devInfo = deviceInfo;

            // Set when a DoubleBlink notification is switched off (value 0); in day mode with a
            // saved nonzero intensity, this skips the intensity write entirely.
            bool forceColourChange = false;

            foreach (var not in deviceInfo.Notifications)
            {
                if (not.Type == NotificationKind.DoubleBlink && not.ValueToSet == 0)
                {
                    forceColourChange = true;
                }
                // Each write is awaited before the next, so notifications reach the device in list
                // order.
                await SetNotification(not.Type, not.ValueToSet);
            }

            if (deviceInfo.IsNightMode)
            {
                // A failed or empty read returns 0, which is treated as night mode already being
                // on, so nothing is written.
                int value = await GetLightIntensity();

                if (value > 0)
                {
                    Logger.Info(String.Format("Nightmode time! Switching nightmode on from current mode: {0}", value));
                    await DisableNotifications();
                }
                else
                {
                    Logger.Info("Nightmode is already on");
                }
            }
            else
            {
                IDeviceProperty savedIntensity = deviceInfo.Properties.GetProperty(ExtendedDeviceProperties.UserSetDayLightIntensityKey);
                int value = 0;
                // TryParse leaves value at 0 on failure, so a missing, non-numeric or zero
                // property all fall back to the default level 3; a saved "5" instead writes 5.
                if (savedIntensity == null || !int.TryParse(savedIntensity.Value, out value) || value == 0)
                {
                    Logger.Info("Light intensity was not saved");
                    await EnableNotifications();
                }
                else if (!forceColourChange)
                {
                    Logger.Info("settings previously saved light intensity " + value);

                    await EnableNotifications(value);
                }

            }
        }

        async Task SetNotification(NotificationKind type, int value)
        {
            // Any nonzero value becomes 1; for example, 7 gives 1 and 0 gives 0.
            byte newvalue = (byte)((value == 0) ? 0 : 1);

            try
            {
                // Every kind other than BatteryLow is written to the double-blink characteristic.
                if (type == NotificationKind.BatteryLow)
                {
                    Logger.Info("Myrsky battery low setting to " + newvalue);
                    await SetMyrskyValue(newvalue, ExtendedGattCharacteristicUuids.MyrskyBatteryLow);
                }
                else
                {
                    Logger.Info("Myrsky notification setting to " + newvalue);
                    await SetMyrskyValue(newvalue, ExtendedGattCharacteristicUuids.MyrskyDoubleBlink);
                }                
            }
            catch
            {
                Logger.Info("Exception at SetNotification");
            }
        }

        private async Task DisableNotifications()
        {
            Logger.Info("Myrsky disabling notifications");
            
            try
            {
                Logger.Info("Myrsky settin light intensity to " + 0);
                await SetMyrskyValue(0, ExtendedGattCharacteristicUuids.MyrskyLightIntensity);                
            }
            catch
            {
                Logger.Info("Exception at DisableNotifications");   
            }

        }

        private async Task EnableNotifications(int level = 3)
        {
            Logger.Info("Myrsky enabling notifications");

            // Levels above 255 wrap when cast to a byte; for example, 260 gives 4.
            byte setLevel = (level == 0) ? (byte)0 : (byte)level;

            try
            {
                Logger.Info("Myrsky setting light intensity to " + setLevel);
                await SetMyrskyValue(setLevel, ExtendedGattCharacteristicUuids.MyrskyLightIntensity);                
            }
            catch
            {
                Logger.Info("Exception at EnableNotifications");   
            }
        }

        private async Task<int> GetLightIntensity()
        {
            try
            {
                byte value = await GetMyrskyvalue(ExtendedGattCharacteristicUuids.MyrskyLightIntensity);
                return value;
            }
            catch
            {
                Logger.Info("Exception at GetLightIntensity");    
                return 0;
            }
        }

        async Task SetMyrskyValue(byte value, Guid characteristic)
        {
            await dev.WriteByteAsync(value, ExtendedGattServiceUuids.MyrskyService, characteristic);
        }

        async Task<byte> GetMyrskyvalue(Guid characteristic)
        {
            // Only the first byte of the value is used, and a null or empty read yields 0.
            byte[] bytes = await dev.ReadBytesAsync(ExtendedGattServiceUuids.MyrskyService, characteristic);

            if (bytes != null && bytes.Length > 0)
            {
                return bytes[0];
            }

            return 0;
        }

    }
}
