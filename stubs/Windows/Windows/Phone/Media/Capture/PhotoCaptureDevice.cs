// Stand-in for the phone's Windows.Phone.Media.Capture.PhotoCaptureDevice (Windows Runtime): the still camera.
// There is none here, unless PHONE_CAMERA names the picture that the back camera sees (see CameraCaptureDevice).
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Windows.Foundation;

namespace Windows.Phone.Media.Capture
{
    public sealed class PhotoCaptureDevice : CameraCaptureDevice
    {
        private static readonly Size[] PictureResolutions = { new Size(640, 480) };

        private PhotoCaptureDevice(CameraSensorLocation sensor, Size resolution)
            : base(sensor, resolution)
        {
        }

        public static IReadOnlyList<CameraSensorLocation> AvailableSensorLocations
        {
            get { return Picture != null ? new[] { CameraSensorLocation.Back } : NoSensors(); }
        }

        public static IReadOnlyList<Size> GetAvailableCaptureResolutions(CameraSensorLocation sensor)
        {
            return Sees(sensor) ? PictureResolutions : NoResolutions();
        }

        public static IReadOnlyList<Size> GetAvailablePreviewResolutions(CameraSensorLocation sensor)
        {
            return Sees(sensor) ? PictureResolutions : NoResolutions();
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
            if (Sees(sensor)) return Task.FromResult(new PhotoCaptureDevice(sensor, PictureResolutions[0])).AsAsyncOperation();
            return Task.FromException<PhotoCaptureDevice>(NoCamera(sensor)).AsAsyncOperation();
        }
    }
}
