// Stands in for the old com.google.zxing.LuminanceSource: the base of a greyscale image source, which is
// ZXing.Net's LuminanceSource, so the package's binarizers read it directly.
namespace com.google.zxing
{
    public abstract class LuminanceSource : ZXing.LuminanceSource
    {
        protected LuminanceSource(int width, int height)
            : base(width, height)
        {
        }
    }
}
