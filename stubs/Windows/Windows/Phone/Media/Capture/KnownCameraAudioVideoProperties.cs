// Stand-in for the phone's Windows.Phone.Media.Capture.KnownCameraAudioVideoProperties (Windows Runtime).
using System;

namespace Windows.Phone.Media.Capture
{
    public static class KnownCameraAudioVideoProperties
    {
        public static Guid H264QuantizationParameter { get { return CameraPropertyId.Of("H264QuantizationParameter"); } }
    }
}
