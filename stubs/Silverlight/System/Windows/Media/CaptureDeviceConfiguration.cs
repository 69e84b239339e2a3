// Stands in for the phone's System.Windows.Media.CaptureDeviceConfiguration (Silverlight): the machine has no camera
// or microphone, so there are no capture devices.
using System.Collections.Generic;
using System.Collections.ObjectModel;

namespace System.Windows.Media
{
    public static class CaptureDeviceConfiguration
    {
        public static bool AllowedDeviceAccess { get { return true; } }

        public static bool RequestDeviceAccess() { return true; }

        public static ReadOnlyCollection<VideoCaptureDevice> GetAvailableVideoCaptureDevices() { return new ReadOnlyCollection<VideoCaptureDevice>(new List<VideoCaptureDevice>()); }

        public static ReadOnlyCollection<AudioCaptureDevice> GetAvailableAudioCaptureDevices() { return new ReadOnlyCollection<AudioCaptureDevice>(new List<AudioCaptureDevice>()); }

        public static VideoCaptureDevice GetDefaultVideoCaptureDevice() { return null; }

        public static AudioCaptureDevice GetDefaultAudioCaptureDevice() { return null; }
    }
}
