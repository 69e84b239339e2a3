// Stand-in for the phone's Windows.Phone.Media.Capture.PhotoCaptureDevice (Windows Runtime): the still camera.
// There is none here (see CameraCaptureDevice).
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Windows.Foundation;

namespace Windows.Phone.Media.Capture
{
    public sealed class PhotoCaptureDevice : CameraCaptureDevice
    {
        private PhotoCaptureDevice()
        {
        }

        public static IReadOnlyList<CameraSensorLocation> AvailableSensorLocations
        {
            get { return NoSensors(); }
        }

        public static IReadOnlyList<Size> GetAvailableCaptureResolutions(CameraSensorLocation sensor)
        {
            return NoResolutions();
        }

        public static IReadOnlyList<Size> GetAvailablePreviewResolutions(CameraSensorLocation sensor)
        {
            return NoResolutions();
        }

        public static IReadOnlyList<object> GetSupportedPropertyValues(CameraSensorLocation sensor, Guid propertyId)
        {
            return new object[0];
        }

        public static CameraCapturePropertyRange GetSupportedPropertyRange(CameraSensorLocation sensor, Guid propertyId)
        {
            throw NoCamera(sensor);
        }

        public static IAsyncOperation<PhotoCaptureDevice> OpenAsync(CameraSensorLocation sensor, Size initialResolution)
        {
            return Task.FromException<PhotoCaptureDevice>(NoCamera(sensor)).AsAsyncOperation();
        }
    }
}
