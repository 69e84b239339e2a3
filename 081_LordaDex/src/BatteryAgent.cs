/*
 * Mirrors the phone's battery charge percentage and power-saving mode into BatRegistry while
 * running. Start returns early unless BatRegistry.IsBatteryAgentEnabled() is true. Otherwise it
 * subscribes to both change events and writes the current values at once, so the registry holds
 * data before any event arrives. Stop removes both handlers inside a try whose catch discards any
 * error.
 */
using System;
using Windows.Phone.Devices.Power;
using NokiaFrameworkOBAWinPRT;
using Windows.Phone.System.Power;

namespace LordaDex
{
    class BatteryAgent
    {
        public static void Start()
        {
            Log("LordaDex.BatteryAgent.Start");
            if (!BatRegistry.IsBatteryAgentEnabled())
                return;
            Battery battery = Battery.GetDefault();
            battery.RemainingChargePercentChanged += bat_RemainingChargePercentChanged;
            UpdateChargeStatus();

            PowerManager.PowerSavingModeChanged += PowerManager_PowerSavingModeChanged;
            UpdatePowerSaveMode();
        }

        public static void Stop()
        {
            try
            {
                Battery battery = Battery.GetDefault();
                battery.RemainingChargePercentChanged -= bat_RemainingChargePercentChanged;

                PowerManager.PowerSavingModeChanged -= PowerManager_PowerSavingModeChanged;

                Log("LordaDex.BatteryAgent.Stop");
            }
            catch
            {
            }
        }

        static void PowerManager_PowerSavingModeChanged(object sender, object e)
        {
            UpdatePowerSaveMode();
        }

        static void bat_RemainingChargePercentChanged(object sender, object e)
        {
            UpdateChargeStatus();
        }

        static public void UpdateChargeStatus()
        {
            Battery battery = Battery.GetDefault();
            // RemainingChargePercent is a percentage from 0 to 100, stored as is.
            int bat = battery.RemainingChargePercent;
            BatRegistry.SetChargeStatus(bat);
            Log("LordaDex.BatteryAgent, charge: " + bat);
        }

        static public void UpdatePowerSaveMode()
        {
            PowerSavingMode mode = PowerManager.PowerSavingMode;
            // The PowerSavingMode enum is stored as its integer value, while the log line uses its
            // name.
            BatRegistry.SetPowerSaveMode((int)mode);
            Log("LordaDex.BatteryAgent, power save: " + mode.ToString());
        }

        static void Log(String msg)
        {
            BatRegistry.Log(msg);
        }
    }
}
