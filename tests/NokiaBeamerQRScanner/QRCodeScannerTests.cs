using System;
using Nokia.Beamer.QRScanner;
using Xunit;

namespace Tests.NokiaBeamerQRScanner
{
    public class QRCodeScannerTests
    {
        private const int Width = 320, Height = 240;

        // A YCbCr preview frame: the Y plane shows the code (black on white), then the chroma bytes.
        private static byte[] PreviewFrameShowing(string text)
        {
            var matrix = new ZXing.QrCode.QRCodeWriter().encode(text, ZXing.BarcodeFormat.QR_CODE, 200, 200);
            var frame = new byte[Width * Height * 3 / 2];
            for (int y = 0; y < Height; y++)
                for (int x = 0; x < Width; x++)
                {
                    int cx = x - 60, cy = y - 20;
                    bool black = cx >= 0 && cy >= 0 && cx < 200 && cy < 200 && matrix[cx, cy];
                    frame[y * Width + x] = black ? (byte)0 : (byte)255;
                }
            return frame;
        }

        [Fact]
        public void ScanningAFrameWithACode_RaisesItsText()
        {
            using (var scanner = new QRCodeScanner(Width, Height))
            {
                string found = null;
                scanner.QRCodeDetected += (s, e) => found = e.QRCode;
                byte[] frame = PreviewFrameShowing("beam:1234567");
                scanner.ScanPreviewBuffer(ref frame);
                Assert.Equal("beam:1234567", found);
            }
        }

        [Fact]
        public void AFrameWithoutACode_RaisesNothing_AndAShortFrameIsRefused()
        {
            var scanner = new QRCodeScanner(Width, Height);
            int raised = 0;
            scanner.QRCodeDetected += (s, e) => raised++;
            byte[] blank = new byte[Width * Height];
            scanner.ScanPreviewBuffer(ref blank);
            Assert.Equal(0, raised);

            byte[] shortFrame = new byte[Width * Height - 1];
            Assert.Throws<ArgumentException>(() => scanner.ScanPreviewBuffer(ref shortFrame));
        }
    }
}
