// Stands in for the phone's cameras (Windows Runtime): there is no camera here, so no sensor location is
// offered, no resolution is listed, and opening one fails as on a phone without that camera; unless
// PHONE_CAMERA names a picture (PNG, JPEG or BMP): then the back camera sees that picture, in grey, at 640x480.
using System;
using System.Collections.Generic;
using System.IO;
using System.Threading.Tasks;
using Windows.Foundation;

namespace Windows.Phone.Media.Capture
{
    public abstract class CameraCaptureDevice : ICameraCaptureDevice
    {
        private readonly Dictionary<Guid, object> properties = new Dictionary<Guid, object>();

        private readonly byte[] picture;
        private readonly int pictureWidth, pictureHeight;

        internal CameraCaptureDevice()
        {
        }

        internal CameraCaptureDevice(CameraSensorLocation sensor, Size resolution)
        {
            SensorLocation = sensor;
            CaptureResolution = PreviewResolution = resolution;
            StbImageSharp.ImageResult image = StbImageSharp.ImageResult.FromMemory(File.ReadAllBytes(Picture), StbImageSharp.ColorComponents.Grey);
            picture = image.Data;
            pictureWidth = image.Width;
            pictureHeight = image.Height;
        }

        /// <summary>The picture that the back camera sees (PHONE_CAMERA), or null.</summary>
        internal static string Picture
        {
            get
            {
                string path = Environment.GetEnvironmentVariable("PHONE_CAMERA");
                return !string.IsNullOrEmpty(path) && File.Exists(path) ? path : null;
            }
        }

        internal static bool Sees(CameraSensorLocation sensor)
        {
            return sensor == CameraSensorLocation.Back && Picture != null;
        }

        public CameraSensorLocation SensorLocation { get; protected set; }
        public Size CaptureResolution { get; private set; }
        public Size PreviewResolution { get; private set; }

        public event TypedEventHandler<ICameraCaptureDevice, object> PreviewFrameAvailable;

        public IAsyncAction SetCaptureResolutionAsync(Size value)
        {
            CaptureResolution = value;
            return Task.CompletedTask.AsAsyncAction();
        }

        public IAsyncAction SetPreviewResolutionAsync(Size value)
        {
            PreviewResolution = value;
            return Task.CompletedTask.AsAsyncAction();
        }

        public object GetProperty(Guid propertyId)
        {
            object value;
            properties.TryGetValue(propertyId, out value);
            return value;
        }

        public void SetProperty(Guid propertyId, object value)
        {
            properties[propertyId] = value;
        }

        public void GetPreviewBufferArgb(int[] pixels)
        {
            Array.Clear(pixels, 0, pixels.Length);
        }

        /// <summary>The preview's luminance, a byte a pixel: the picture as large as the preview holds it, in its own
        /// shape (a camera does not stretch what it sees), centred on white.</summary>
        public void GetPreviewBufferY(byte[] pixels)
        {
            Array.Clear(pixels, 0, pixels.Length);
            if (picture == null) return;
            int width = (int)PreviewResolution.Width, height = (int)PreviewResolution.Height;
            double scale = Math.Min((double)width / pictureWidth, (double)height / pictureHeight);
            int shownWidth = (int)(pictureWidth * scale), shownHeight = (int)(pictureHeight * scale);
            int left = (width - shownWidth) / 2, top = (height - shownHeight) / 2;
            for (int y = 0; y < height; y++)
                for (int x = 0; x < width && y * width + x < pixels.Length; x++)
                    pixels[y * width + x] = x < left || x >= left + shownWidth || y < top || y >= top + shownHeight ? (byte)255
                        : picture[(y - top) * pictureHeight / shownHeight * pictureWidth + (x - left) * pictureWidth / shownWidth];
        }

        public void GetPreviewBufferYCbCr(byte[] pixels)
        {
            Array.Clear(pixels, 0, pixels.Length);
        }

        public void Dispose()
        {
        }

        internal static IReadOnlyList<CameraSensorLocation> NoSensors()
        {
            return new CameraSensorLocation[0];
        }

        internal static IReadOnlyList<Size> NoResolutions()
        {
            return new Size[0];
        }

        internal static Exception NoCamera(CameraSensorLocation sensor)
        {
            return new ArgumentException("No camera is at the " + sensor + " location.", "sensor");
        }
    }
}
