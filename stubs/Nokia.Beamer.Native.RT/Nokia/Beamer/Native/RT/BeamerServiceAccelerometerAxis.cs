// Stand-in for the phone's native Nokia.Beamer.Native.RT.BeamerServiceAccelerometerAxis: the axis a shake threshold is for.
namespace Nokia.Beamer.Native.RT
{
    public enum BeamerServiceAccelerometerAxis
    {
        WHOLE
    }
}
