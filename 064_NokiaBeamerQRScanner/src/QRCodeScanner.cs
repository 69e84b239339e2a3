/*
 * Decodes QR codes from camera preview frames: the constructor builds one luminance source and
 * reader, and each ScanPreviewBuffer call copies a frame into that shared source, binarizes,
 * decodes and raises QRCodeDetected with the text. Dispose drops both objects, so scanning must
 * stop first.
 */
using System;
using System.Collections.Generic;
using com.google.zxing;
using com.google.zxing.qrcode;
using com.google.zxing.common;

namespace Nokia.Beamer.QRScanner
{
    public sealed class QRCodeScanner : IDisposable
    {
        private PhotoCameraLuminanceSource m_Luminance;
        private QRCodeReader m_Reader;
        public event QRScannerEventHandler QRCodeDetected;
        public QRCodeScanner(int width, int height)
        {
            Initialize(width, height);
        }

        private void Initialize(int width, int height)
        {
            // Creates the pair only when neither exists, so a repeated call keeps the existing
            // ones.
            if(m_Luminance == null && m_Reader == null)
            {
                m_Luminance = new PhotoCameraLuminanceSource(width,height);
                m_Reader = new QRCodeReader();
            }
        }

        public void ScanPreviewBuffer(ref byte[] previewBuffer)
        {
            try
            {
                // Copies the first Width*Height bytes; at 640x480 that is 307200, and a shorter
                // buffer makes BlockCopy throw uncaught.
                Buffer.BlockCopy(previewBuffer, 0, m_Luminance.PreviewBufferY, 0, m_Luminance.Width * m_Luminance.Height);
                var binarizer = new HybridBinarizer(m_Luminance);
                var binBitmap = new BinaryBitmap(binarizer);
                Dictionary<Object, Object> hints = new Dictionary<Object, Object>()
                {
                    {DecodeHintType.POSSIBLE_FORMATS, new List<Object>(){BarcodeFormat.QR_CODE} },
                    {DecodeHintType.ALLOWED_LENGTHS, new int[]{7} },
                    {DecodeHintType.ASSUME_CODE_39_CHECK_DIGIT, true}
                };
                // Frames without a readable code throw ReaderException, swallowed below, so they
                // raise no event.
                Result result = m_Reader.decode(binBitmap, hints);
				
				if(result != null && QRCodeDetected != null)
				{
					QRCodeDetected(this, new QRScannerEventArgs(result.Text));
				}
			}
			catch(ReaderException){}
        }

        public void Dispose()
        {
            m_Luminance = null;
            m_Reader = null;
        }
    }

    public class QRScannerEventArgs : EventArgs
    {
        /// <summary>
        /// Set only by the constructor.
        /// </summary>
        public string QRCode { get; private set; }
        public QRScannerEventArgs(string qrCode): base()
        {
            QRCode = qrCode;
        }
    }

    public delegate void QRScannerEventHandler(object sender, QRScannerEventArgs e);
}
