// Replaces ScreenSizeSupport's DisplayInformationEx: facts of the phone's screen. The stand-in phone's screen is the
// 480x800 layout the pages are authored for, shown at its authored physical size, so content needs no extra scale.
namespace ScreenSizeSupport
{
    public class DisplayInformationEx
    {
        private static readonly DisplayInformationEx defaultInstance = new DisplayInformationEx(480.0, 480.0);

        public DisplayInformationEx(double viewPixelsWidth, double authoredPixelsWidth)
        {
            AbsoluteScaleFactorBeforeNormalizing = viewPixelsWidth / authoredPixelsWidth;
        }

        public static DisplayInformationEx Default { get { return defaultInstance; } }

        /// <summary>How much larger than authored the content must be drawn to keep its physical size.</summary>
        public double AbsoluteScaleFactorBeforeNormalizing { get; private set; }
    }
}
