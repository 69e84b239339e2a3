// Stands in for the old com.google.zxing.BarcodeFormat: the formats, as ZXing.Net's BarcodeFormat values.
namespace com.google.zxing
{
    public static class BarcodeFormat
    {
        public static readonly ZXing.BarcodeFormat QR_CODE = ZXing.BarcodeFormat.QR_CODE;
    }
}
