// Stands in for the old com.google.zxing.common.HybridBinarizer: hands on to ZXing.Net's HybridBinarizer.
namespace com.google.zxing.common
{
    public sealed class HybridBinarizer
    {
        public HybridBinarizer(ZXing.LuminanceSource source)
        {
            Inner = new ZXing.Common.HybridBinarizer(source);
        }

        internal ZXing.Common.HybridBinarizer Inner { get; private set; }
    }
}
