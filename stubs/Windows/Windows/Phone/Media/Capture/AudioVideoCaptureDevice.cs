// Stand-in for the phone's Windows.Phone.Media.Capture.AudioVideoCaptureDevice (Windows Runtime): the video
// camera. There is none here (see CameraCaptureDevice).
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Windows.Foundation;
using Windows.Storage.Streams;

namespace Windows.Phone.Media.Capture
{
    public sealed class AudioVideoCaptureDevice : CameraCaptureDevice
    {
        private AudioVideoCaptureDevice()
        {
        }

        public CameraCaptureVideoFormat VideoEncodingFormat { get; set; }
        public CameraCaptureAudioFormat AudioEncodingFormat { get; set; }

        public event TypedEventHandler<AudioVideoCaptureDevice, CaptureFailedEventArgs> RecordingFailed;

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

        public static CameraCapturePropertyRange GetSupportedPropertyRange(CameraSensorLocation sensor, Guid propertyId)
        {
            throw NoCamera(sensor);
        }

        public static IAsyncOperation<AudioVideoCaptureDevice> OpenAsync(CameraSensorLocation sensor, Size initialResolution)
        {
            return Task.FromException<AudioVideoCaptureDevice>(NoCamera(sensor)).AsAsyncOperation();
        }

        public IAsyncAction StartRecordingToStreamAsync(IRandomAccessStream stream)
        {
            throw NoCamera(SensorLocation);
        }

        public IAsyncAction StopRecordingAsync()
        {
            return Task.CompletedTask.AsAsyncAction();
        }
    }
}
