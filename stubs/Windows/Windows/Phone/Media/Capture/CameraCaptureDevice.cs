// Stands in for the phone's cameras (Windows Runtime): there is no camera here, so no sensor location is
// offered, no resolution is listed, and opening one fails as on a phone without that camera.
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Windows.Foundation;

namespace Windows.Phone.Media.Capture
{
    public abstract class CameraCaptureDevice : ICameraCaptureDevice
    {
        private readonly Dictionary<Guid, object> properties = new Dictionary<Guid, object>();

        internal CameraCaptureDevice()
        {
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

        public void GetPreviewBufferY(byte[] pixels)
        {
            Array.Clear(pixels, 0, pixels.Length);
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
