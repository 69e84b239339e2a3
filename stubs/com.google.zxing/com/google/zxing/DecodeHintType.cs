// Stands in for the old com.google.zxing.DecodeHintType: the hint keys, as ZXing.Net's DecodeHintType values.
namespace com.google.zxing
{
    public static class DecodeHintType
    {
        public static readonly ZXing.DecodeHintType POSSIBLE_FORMATS = ZXing.DecodeHintType.POSSIBLE_FORMATS;
        public static readonly ZXing.DecodeHintType ALLOWED_LENGTHS = ZXing.DecodeHintType.ALLOWED_LENGTHS;
        public static readonly ZXing.DecodeHintType ASSUME_CODE_39_CHECK_DIGIT = ZXing.DecodeHintType.ASSUME_CODE_39_CHECK_DIGIT;
    }
}
