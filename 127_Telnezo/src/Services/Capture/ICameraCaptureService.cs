/*
 * Declares the camera capture contract: read-only state, quality and preview VideoBrush, supported
 * and current capture sizes, orientation and front-camera flags, and asynchronous methods to
 * initialize, resize, record to a named file, stop and dispose.
 */
using System.Collections.Generic;
using System.Windows.Media;
using Windows.Foundation;
using System.Threading.Tasks;

namespace Telnezo.Services.Capture
{
    public enum CameraCaptureState { Error, Stopped, Recording }
    public enum CameraQuality { HighQuality, LowQuality }

    public interface ICameraCaptureService
    {
        CameraCaptureState State { get; }

        VideoBrush VideoBrush { get; }

        CameraQuality Quality { get; }

        IList<Size> SupportedFormats { get; }

        Size CaptureSize { get; }

        bool IsLandscapeLeft { get; set; }

        bool IsFrontCamera { get; }

        bool IsFrontCameraAvailable { get; }

        Task UpdateCaptureSize(Size size);

        /// <summary>
        /// isFrontCamera defaults to false, so a call with no argument asks for the non-front
        /// camera.
        /// </summary>
        Task InitializeCapture(bool isFrontCamera = false);

        Task StartRecording(string fileName);

        Task StopRecording();

        Task DisposeCamera();

        bool IsVideoBrushNull();

    }
}
