// Stands in for the phone's native LumiaStandbyScreen.LockScreenSettings: what the lock screen shows (its
// background app, detailed status, quick status slots).
using System;

namespace LumiaStandbyScreen
{
    public sealed class LockScreenSettings
    {
        public Guid BackgroundProvider { get; set; }
        public bool DetailedStatusSet { get; set; }
        public bool[] QuickStatusSet { get; set; } = new bool[0];
    }
}
