// Stand-in for the phone's Windows.Phone.Media.Capture.AudioVideoCaptureDevice (Windows Runtime): the video
// camera. There is none here (see CameraCaptureDevice), unless the setting PHONE_CAMERA_VIDEO names a video file:
// then the back camera (640x480) records that file, written whole into the recording's stream.
using System;
using System.Collections.Generic;
using System.IO;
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

        private static string Scene
        {
            get
            {
                string file = Environment.GetEnvironmentVariable("PHONE_CAMERA_VIDEO");
                return !string.IsNullOrEmpty(file) && File.Exists(file) ? file : null;
            }
        }

        public static IReadOnlyList<CameraSensorLocation> AvailableSensorLocations
        {
            get { return Scene != null ? new[] { CameraSensorLocation.Back } : NoSensors(); }
        }

        public static IReadOnlyList<Size> GetAvailableCaptureResolutions(CameraSensorLocation sensor)
        {
            return Scene != null && sensor == CameraSensorLocation.Back ? new[] { new Size(640, 480) } : NoResolutions();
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
            if (Scene == null || sensor != CameraSensorLocation.Back)
                return Task.FromException<AudioVideoCaptureDevice>(NoCamera(sensor)).AsAsyncOperation();
            AudioVideoCaptureDevice device = new AudioVideoCaptureDevice { SensorLocation = sensor };
            return Task.FromResult(device).AsAsyncOperation();
        }

        public IAsyncAction StartRecordingToStreamAsync(IRandomAccessStream stream)
        {
            string scene = Scene;
            if (scene == null) throw NoCamera(SensorLocation);
            Stream target = stream.AsStreamForWrite();
            using (FileStream source = File.OpenRead(scene)) source.CopyTo(target);
            target.Flush();
            return Task.CompletedTask.AsAsyncAction();
        }

        public IAsyncAction StopRecordingAsync()
        {
            return Task.CompletedTask.AsAsyncAction();
        }
    }
}
