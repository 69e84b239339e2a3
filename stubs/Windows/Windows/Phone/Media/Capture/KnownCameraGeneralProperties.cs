// Stand-in for the phone's Windows.Phone.Media.Capture.KnownCameraGeneralProperties (Windows Runtime).
using System;

namespace Windows.Phone.Media.Capture
{
    public static class KnownCameraGeneralProperties
    {
        public static Guid AutoFocusRange { get { return CameraPropertyId.Of("AutoFocusRange"); } }
        public static Guid EncodeWithOrientation { get { return CameraPropertyId.Of("EncodeWithOrientation"); } }
    }
}
