using System;
using com.google.zxing;

namespace Nokia.Beamer.QRScanner
{
    /// <summary>
    /// The greyscale image the QR reader scans: the Y (luminance) plane of a camera preview frame,
    /// which QRCodeScanner copies into PreviewBufferY before each scan.
    /// </summary>
    public class PhotoCameraLuminanceSource : LuminanceSource
    {
        public PhotoCameraLuminanceSource(int width, int height)
            : base(width, height)
        {
            PreviewBufferY = new byte[width * height];
        }

        public byte[] PreviewBufferY { get; private set; }

        public override byte[] Matrix
        {
            get { return PreviewBufferY; }
        }

        public override byte[] getRow(int y, byte[] row)
        {
            if (row == null || row.Length < Width)
            {
                row = new byte[Width];
            }
            Array.Copy(PreviewBufferY, y * Width, row, 0, Width);
            return row;
        }
    }
}
