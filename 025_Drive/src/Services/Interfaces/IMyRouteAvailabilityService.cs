/*
 * Contract reporting MyRoute availability as a state, with a change event that carries the new
 * state. It also has enabled, supported and can-start flags and a call to run the check again.
 */
using System;
using Drive.FrameworkExtensions;

namespace Drive.Services.Interfaces
{
    public enum MyRouteAvailabilityState
    {
        /// <summary>
        /// Unavailable is pinned to 0, so default(MyRouteAvailabilityState) is Unavailable, and the
        /// remaining states follow as 1 to 4.
        /// </summary>
        Unavailable = 0,
        StateCheckPending,
        FullyAvailable,
        Available_Offline,
        Available_GPSDisabled
    }

    public interface IMyRouteAvailabilityService
    {
        event EventHandler<EventArgs<MyRouteAvailabilityState>> AvailabilityStateChanged;

        MyRouteAvailabilityState State { get; }

        bool IsEnabled { get; }

        bool IsSupported { get; }

        bool CanStartCommuting { get; }

        void ExecuteAvailabilityCheck();
    }
}
