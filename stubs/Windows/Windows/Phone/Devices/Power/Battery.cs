// Stand-in for the phone's Windows.Phone.Devices.Power.Battery (Windows Runtime): the phone's battery, a fixed
// plain fact here (fully charged); it never changes, so the change event is never raised.
using System;

namespace Windows.Phone.Devices.Power
{
    public sealed class Battery
    {
        private static readonly Battery Default = new Battery();

        private Battery()
        {
        }

        public static Battery GetDefault()
        {
            return Default;
        }

        public int RemainingChargePercent
        {
            get { return 100; }
        }

        public event EventHandler<object> RemainingChargePercentChanged
        {
            add { }
            remove { }
        }
    }
}
