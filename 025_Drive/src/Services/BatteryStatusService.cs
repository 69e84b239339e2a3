using System;
using Drive.Services.Interfaces;
using Microsoft.Phone.Info;
using Windows.Phone.Devices.Power;

namespace Drive.Services
{
    /// <summary>
    /// The battery's charge and the power source, from the phone; the status steps are 10, 25, 75 and 95 percent.
    /// </summary>
    public class BatteryStatusService : IBatteryStatusService
    {
        public event EventHandler BatteryStatusChanged;
        public event EventHandler<object> RemainingChargePercentChanged;
        public event EventHandler PowerSourceChanged;

        private BatteryStatus status;

        public BatteryStatus Status { get { return status; } }
        public int RemainingChargePercent { get { return Battery.GetDefault().RemainingChargePercent; } }
        public PowerSource PowerSource { get { return DeviceStatus.PowerSource; } }

        public void Start()
        {
            Battery.GetDefault().RemainingChargePercentChanged += OnChargeChanged;
            DeviceStatus.PowerSourceChanged += OnPowerSourceChanged;
            status = StatusOf(RemainingChargePercent);
        }

        public void Stop()
        {
            Battery.GetDefault().RemainingChargePercentChanged -= OnChargeChanged;
            DeviceStatus.PowerSourceChanged -= OnPowerSourceChanged;
        }

        private void OnChargeChanged(object sender, object e)
        {
            if (RemainingChargePercentChanged != null) RemainingChargePercentChanged(this, e);
            var now = StatusOf(RemainingChargePercent);
            if (now != status)
            {
                status = now;
                if (BatteryStatusChanged != null) BatteryStatusChanged(this, EventArgs.Empty);
            }
        }

        private void OnPowerSourceChanged(object sender, EventArgs e)
        {
            if (PowerSourceChanged != null) PowerSourceChanged(this, e);
        }

        private static BatteryStatus StatusOf(int percent)
        {
            return percent < 10 ? BatteryStatus.Critical : percent < 25 ? BatteryStatus.Low : percent < 75 ? BatteryStatus.Normal : percent < 95 ? BatteryStatus.Plenty : BatteryStatus.Full;
        }
    }
}
