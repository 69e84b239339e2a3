/*
 * Contract reporting whether day or night applies as a three-state value. It also has a change
 * event and start and stop calls for a periodic check.
 */
using System;

namespace Drive.Services.Interfaces
{
    public interface IDaylightInfoService
    {
        event System.EventHandler<System.EventArgs> HasDaylightChanged;

        // True: day, False: night, null: unknown
        bool? UsingDaylight
        {
            get;
        }

        void StartPeriodicDaylightCheck();
        void StopPeriodicDaylightCheck();
    }
}
