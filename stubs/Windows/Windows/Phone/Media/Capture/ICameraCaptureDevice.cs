// Stand-in for the phone's Windows.Phone.Media.Capture.ICameraCaptureDevice (Windows Runtime): what an open
// camera offers.
using System;
using Windows.Foundation;

namespace Windows.Phone.Media.Capture
{
    public interface ICameraCaptureDevice : IDisposable
    {
        CameraSensorLocation SensorLocation { get; }
        Size CaptureResolution { get; }
        Size PreviewResolution { get; }
        event TypedEventHandler<ICameraCaptureDevice, object> PreviewFrameAvailable;
        IAsyncAction SetCaptureResolutionAsync(Size value);
        IAsyncAction SetPreviewResolutionAsync(Size value);
        object GetProperty(Guid propertyId);
        void SetProperty(Guid propertyId, object value);
        void GetPreviewBufferArgb(int[] pixels);
        void GetPreviewBufferY(byte[] pixels);
        void GetPreviewBufferYCbCr(byte[] pixels);
    }
}
