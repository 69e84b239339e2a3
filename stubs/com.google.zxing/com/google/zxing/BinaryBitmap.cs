// Stands in for the old com.google.zxing.BinaryBitmap: hands on to ZXing.Net's BinaryBitmap.
namespace com.google.zxing
{
    public sealed class BinaryBitmap
    {
        public BinaryBitmap(common.HybridBinarizer binarizer)
        {
            Inner = new ZXing.BinaryBitmap(binarizer.Inner);
        }

        internal ZXing.BinaryBitmap Inner { get; private set; }

        public int Width
        {
            get { return Inner.Width; }
        }

        public int Height
        {
            get { return Inner.Height; }
        }
    }
}
