// Stand-in for the phone's Windows.Phone.System.Power.PowerSavingMode (Windows Runtime).
namespace Windows.Phone.System.Power
{
    public enum PowerSavingMode
    {
        Off = 0,
        On = 1,
    }
}
