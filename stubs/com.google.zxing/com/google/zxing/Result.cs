// Stands in for the old com.google.zxing.Result: the decoded text and format of ZXing.Net's Result.
namespace com.google.zxing
{
    public sealed class Result
    {
        internal Result(ZXing.Result result)
        {
            Text = result.Text;
            BarcodeFormat = result.BarcodeFormat;
        }

        public string Text { get; private set; }

        public ZXing.BarcodeFormat BarcodeFormat { get; private set; }
    }
}
