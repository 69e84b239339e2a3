// Stands in for the old com.google.zxing.qrcode.QRCodeReader: hands on to ZXing.Net's QRCodeReader, turning the
// old object-keyed hints into the package's. Gives null when the image holds no QR code.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace com.google.zxing.qrcode
{
    public sealed class QRCodeReader
    {
        private readonly ZXing.QrCode.QRCodeReader _reader = new ZXing.QrCode.QRCodeReader();

        public Result decode(BinaryBitmap image)
        {
            return decode(image, null);
        }

        public Result decode(BinaryBitmap image, IDictionary<object, object> hints)
        {
            var converted = new Dictionary<ZXing.DecodeHintType, object>();
            if (hints != null)
            {
                foreach (var hint in hints.Where(h => h.Key is ZXing.DecodeHintType))
                {
                    var key = (ZXing.DecodeHintType)hint.Key;
                    converted[key] = key == ZXing.DecodeHintType.POSSIBLE_FORMATS && hint.Value is IEnumerable
                        ? ((IEnumerable)hint.Value).Cast<ZXing.BarcodeFormat>().ToList()
                        : hint.Value;
                }
            }
            var result = _reader.decode(image.Inner, converted);
            return result == null ? null : new Result(result);
        }

        public void reset()
        {
            _reader.reset();
        }
    }
}
