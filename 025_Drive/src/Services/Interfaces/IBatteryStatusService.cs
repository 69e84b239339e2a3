/*
 * Battery monitoring contract exposing a coarse BatteryStatus level, the exact charge percent and
 * the power source. Each value has its own change event, and Start and Stop control the service.
 */
using System;
using Microsoft.Phone.Info;

namespace Drive.Services.Interfaces
{
    /// <summary>
    /// The levels are declared from Critical up to Full, so their default numeric values run from 0
    /// to 4 in that order.
    /// </summary>
    public enum BatteryStatus {
        Critical,
        Low,
        Normal,
        Plenty,
        Full
    }

    public interface IBatteryStatusService
    {
        event EventHandler BatteryStatusChanged;
        event EventHandler<object> RemainingChargePercentChanged;
        event EventHandler PowerSourceChanged;

        BatteryStatus Status { get; }
        
        int RemainingChargePercent { get; }

        PowerSource PowerSource { get; }

        void Start();
        void Stop();
    }
}
