/*
 * Declares a timer raising Tick at a settable Interval, controlled by Start and Stop.
 */
using System;

namespace Telnezo.Services.Timer
{
    public interface ITimerService
    {
        event EventHandler Tick;

        TimeSpan Interval { get; set; }

        void Stop();

        void Start();
    }
}
