// Stand-in for the phone's Windows.Phone.System.Power.PowerManager (Windows Runtime): battery saver, a fixed
// plain fact here (off); it never changes, so the change event is never raised.
using global::System;

namespace Windows.Phone.System.Power
{
    public static class PowerManager
    {
        public static PowerSavingMode PowerSavingMode
        {
            get { return PowerSavingMode.Off; }
        }

        public static event EventHandler<object> PowerSavingModeChanged
        {
            add { }
            remove { }
        }
    }
}
