/*
 * Manages a single phone camera for video recording, feeding a live preview through a VideoBrush
 * and writing H.264/AAC video into a per-user local folder. InitializeCapture must run first: it
 * closes any device already open, picks a resolution from the sensor's reported sizes, opens the
 * device, sets encoding quality and creates the brush. StartRecording and StopRecording then share
 * the open device and the file stream held between them, and DisposeCamera releases everything.
 * The State property tracks the lifecycle: Error when no device is open or a recording failed,
 * Stopped when the device is open and idle, and Recording while writing.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using Telnezo.Resources;
using Microsoft.Phone;
using Microsoft.Phone.Controls;
using Microsoft.Phone.Maps.Controls;
using Microsoft.Phone.Shell;
using System.Windows.Media;
using Microsoft.Devices;
using System.Device.Location;
using Microsoft.Phone.Controls.Primitives;
using Telnezo.Common.Models.Users;
using Telnezo.Services.Navigation;
using Telnezo.Services.Navigation.Pages;
using Telnezo.Common.Controllers;
using System.Windows.Threading;
using Telnezo.Common.ServicesDefinition.UserSettings;
using Telnezo.Common.ServicesDefinition.Navigation;
using Telnezo.Common.Constants;
using Telnezo.Services.UserSettings;
using Telnezo.Common.Models.Cards;
using Telnezo.Common.Models.UploadStatusModel;
using Windows.Phone.Media.Capture;
using Telnezo.Common.ServicesDefinition.History;
using Telnezo.Common.Services;
using Telnezo.Common.Services.History;
using System.Threading.Tasks;
using Telnezo.Common.ServicesDefinition.Dispatcher;
using System.IO.IsolatedStorage;
using Windows.Storage;
using Windows.Foundation;
using Size = Windows.Foundation.Size;
using System.Runtime.InteropServices.WindowsRuntime;
using Windows.Storage.Streams;
using Windows.Storage.Pickers;
using ExifLib;

namespace Telnezo.Services.Capture
{
    public partial class CameraCaptureService : ICameraCaptureService
    {
        /// <summary>
        /// These are parsed from string resources when the type is first used, so a non-numeric
        /// resource value makes Int32.Parse throw at that point.
        /// </summary>
        private static readonly int THUMBNAILWIDTH = Int32.Parse(AppResources.ThumbnailWidth);
        private static readonly int THUMBNAILHEIGHT = Int32.Parse(AppResources.ThumbnailHeight);
        private static readonly int THUMBNAILQUALITY = Int32.Parse(AppResources.ThumbnailQuality);

        private static readonly int STARTDELAY = Int32.Parse(AppResources.StartRecordDelay);
        /// <summary>
        /// This is the number of milliseconds that StopRecording and UpdateCaptureSize wait after
        /// finishing their device calls.
        /// </summary>
        private static readonly int STOPDELAY = Int32.Parse(AppResources.StopRecordDelay);

        private readonly IDispatcherService dispatcherService;

        public IList<Size> SupportedFormats { get; private set; }
        /// <summary>
        /// InitializeCapture prefers this size, and falls back to it when the sensor reports no
        /// sizes.
        /// </summary>
        private readonly Size defaultCaptureSize = new Size(640, 480);

        private AudioVideoCaptureDevice captureDevice;

	    private bool isLandscapeLeft;
	    public bool IsLandscapeLeft {
	        get { return isLandscapeLeft; }
	        set { isLandscapeLeft = value; }
	    }

        // The video brush for capturing video.
        private VideoBrush videoBrush;
        public VideoBrush VideoBrush { get { return videoBrush; } }

        private StorageFile currentFile;

        public CameraCaptureService(IDispatcherService dispatcherService)
        {
            this.dispatcherService = dispatcherService;

            // State stays Error until InitializeCapture opens a device.
            State = CameraCaptureState.Error;

            // A second capture device is taken to mean that a front camera exists.
            IsFrontCameraAvailable = CaptureDeviceConfiguration.GetAvailableVideoCaptureDevices().Count > 1;
        }

        public CameraCaptureState State { get; private set; }
        public CameraQuality Quality { get; private set; }

        private Size captureSize;
        public Size CaptureSize
        {
            get { return captureSize; }
            private set
            {
                captureSize = value;
            }
        }

        public bool IsFrontCamera { get; private set; }
        public bool IsFrontCameraAvailable { get; private set; }

        /// <summary>
        /// Every step after opening the device depends on captureDevice being set, so the order
        /// here matters: resolution first, then open, then quality, then the failure handler and
        /// the brush.
        /// </summary>
        public async Task InitializeCapture(bool isFrontCamera)
        {
            // If the capture device has already been initialized, dispose of it. 
            if (captureDevice != null)
            {
                await DisposeCamera();
            }

            IsFrontCamera = isFrontCamera;

            // Get the supported capture resolutions.
            ObtainCaptureResolutions(isFrontCamera);

            CameraSensorLocation location = isFrontCamera ? CameraSensorLocation.Front : CameraSensorLocation.Back;

            // A size set earlier through UpdateCaptureSize is replaced here on every
            // initialisation.
            if (SupportedFormats != null && SupportedFormats.Any())
            {
                // Set the capture resolution to 640x480 or the next larger capture resolution
                CaptureSize = LowestCaptureSizeWithDefaultSize(SupportedFormats.OrderByDescending(s => s.Height), defaultCaptureSize);
            }
            else
            {
                CaptureSize = new Size(640, 480);
            }

            // Open the capture device
            captureDevice = await AudioVideoCaptureDevice.OpenAsync(location, CaptureSize);

            // Set the encoding format for video capture.
            captureDevice.VideoEncodingFormat = CameraCaptureVideoFormat.H264;
            captureDevice.AudioEncodingFormat = CameraCaptureAudioFormat.AAC;

            // Find out the capture quality property and range for this device.
            var minMaxRecordQuality = captureDevice.GetProperty(KnownCameraAudioVideoProperties.H264QuantizationParameter);
            var supportedRange = AudioVideoCaptureDevice.GetSupportedPropertyRange(location, KnownCameraAudioVideoProperties.H264QuantizationParameter);

            // Specify a quantization value (used as a proxy for quality) to use when recording.
            uint quantizationParameter = CalculateQuantizationParameterFromRange(supportedRange);

            captureDevice.SetProperty(KnownCameraAudioVideoProperties.H264QuantizationParameter, quantizationParameter);

            captureDevice.RecordingFailed += OnCaptureFailed;

            videoBrush = new VideoBrush();
            videoBrush.Stretch = Stretch.UniformToFill;
            videoBrush.AlignmentX = AlignmentX.Center;
            videoBrush.AlignmentY = AlignmentY.Center;
            videoBrush.SetSource(captureDevice);

            State = CameraCaptureState.Stopped;
        }

        /// <summary>
        /// This takes the value about one third of the way up the range. For example, Min 20 and
        /// Max 50 give a spread of 30, an end of 10, and a result of 30.
        /// </summary>
        private uint CalculateQuantizationParameterFromRange(CameraCapturePropertyRange range)
        {
            uint spread = (uint)range.Max - (uint)range.Min;
            uint end = (uint)(spread * .3333333333f);
            return (uint)range.Min + end;
        }

        /// <summary>
        /// The tallest size is the fallback. The default is used if it is present, matching both
        /// width and height; otherwise the shortest size at least as tall as the default is taken.
        /// For example, {1280x720, 320x240} gives 1280x720, and {320x240, 176x144} gives 320x240.
        /// </summary>
        private Size LowestCaptureSizeWithDefaultSize(
            IOrderedEnumerable<Size> sizes, Size defaultSize)
        {
            Size size = sizes.First();
            if (sizes.Contains(defaultSize))
            {
                size = defaultSize;
            }
            else
            {
                var orderedSizes = sizes.OrderBy(s => s.Height);
                foreach (var s in orderedSizes)
                {
                    if (s.Height >= defaultSize.Height)
                    {
                        size = s;
                        break;
                    }
                }
            }
            return size;
        }

        /// <summary>
        /// This keeps capture sizes that also appear as preview sizes, so the preview and the
        /// recording share dimensions. A size listed twice among the preview sizes would be added
        /// twice.
        /// </summary>
        private void ObtainCaptureResolutions(bool isFrontCamera)
        {
            SupportedFormats = new List<Size>();
            CameraSensorLocation location = isFrontCamera ? CameraSensorLocation.Front : CameraSensorLocation.Back;

            var captureSizes = AudioVideoCaptureDevice.GetAvailableCaptureResolutions(location);
            var previewSizes = AudioVideoCaptureDevice.GetAvailablePreviewResolutions(location);
            foreach (var captureSize in captureSizes)
            {
                foreach (var previewSize in previewSizes)
                {
                    if (previewSize == captureSize)
                    {
                        SupportedFormats.Add(captureSize);
                    }
                }
            }
            // If we were unable to find capture dimensions that matched an available preview dimension, then just go with
            // the capture dimensions that were reported as being supported.
            if (SupportedFormats.Count < 2)
            {
                SupportedFormats.Clear();
                foreach (var format in captureSizes)
                {
                    SupportedFormats.Add(format);
                }
            }
        }

        public async Task StartRecording(string fileName)
        {
            if (captureDevice != null) 
            {
                IsLandscapeLeft = isLandscapeLeft;
                // The recording is encoded unrotated for landscape-left, and turned 180 degrees
                // for any other orientation.
                int rotate = (IsLandscapeLeft) ? 0 : 180;
                captureDevice.SetProperty(KnownCameraGeneralProperties.EncodeWithOrientation, rotate);

                // Create the video file in the App's storage folder
                var f = await ApplicationData.Current.LocalFolder.CreateFolderAsync(TelnezoClientFactory.CurrentUserCard.Id, CreationCollisionOption.OpenIfExists);

                // ReplaceExisting means that a repeated file name overwrites the earlier
                // recording.
                var currentFile = await f.CreateFileAsync(fileName, CreationCollisionOption.ReplaceExisting);

                this.currentFile = currentFile;

                // Create the captureStream from the createdFile
                IRandomAccessStream captureStream = await this.currentFile.OpenAsync(FileAccessMode.ReadWrite);
                // The stream is kept in a field so that StopRecording can dispose of it after the
                // device stops writing.
                this.captureStream = captureStream;

                captureDevice.PreviewFrameAvailable += OnHandlePreviewCapture;

                // Start recording to the shared file.
                await captureDevice.StartRecordingToStreamAsync(this.captureStream);
                State = CameraCaptureState.Recording;
            }
            State = CameraCaptureState.Recording;
        }

        private IRandomAccessStream captureStream;

        public async Task StopRecording()
        {
            // State is set to Stopped before the asynchronous stop, so callers see Stopped while
            // the device is still finishing.
            State = CameraCaptureState.Stopped;

            if (captureDevice != null)
            {
                await captureDevice.StopRecordingAsync();

                // The stream is disposed only after StopRecordingAsync completes, so the device
                // has finished writing to it first.
                if (captureStream != null) { captureStream.Dispose(); captureStream = null; }
            }

            // The delay runs even when no device is open.
            await Task.Delay(STOPDELAY);
        }

        public async Task DisposeCamera()
        {
            if (captureDevice != null)
            {
                // An active recording is stopped before the device is disposed.
                if ((captureDevice != null) && (State == CameraCaptureState.Recording))
                {
                    await captureDevice.StopRecordingAsync();
                }

                // The handler is detached so that the disposed device no longer reaches
                // OnCaptureFailed.
                captureDevice.RecordingFailed -= OnCaptureFailed;

                // Clearing the brush makes IsVideoBrushNull report true until the next
                // InitializeCapture.
                videoBrush = null;

                captureDevice.Dispose();
                captureDevice = null;

                // After disposal captureDevice is cleared, so later null checks treat it as
                // absent. State Error marks that no device is open.
                State = CameraCaptureState.Error;
            }
        }

        /// <summary>
        /// The size is stored even when no device is open. Any recording is stopped before the
        /// resolution changes.
        /// </summary>
        public async Task UpdateCaptureSize(Size size)
        {
            CaptureSize = size;
            if (captureDevice != null)
            {
                if (State == CameraCaptureState.Recording)
                {
                    await captureDevice.StopRecordingAsync();
                }

                await captureDevice.SetCaptureResolutionAsync(size);
            }

            await Task.Delay(STOPDELAY);
        }

        /// <summary>The viewfinder shows the preview through the video brush; a frame needs nothing more.</summary>
        void OnHandlePreviewCapture(ICameraCaptureDevice sender, object args)
        {
        }

        /// <summary>
        /// The device itself is left open here; only State reports the failure.
        /// </summary>
        void OnCaptureFailed(AudioVideoCaptureDevice sender, CaptureFailedEventArgs args)
        {
            State = CameraCaptureState.Error;
        }

        /// <summary>
        /// This returns true both before InitializeCapture has run and after DisposeCamera.
        /// </summary>
        public bool IsVideoBrushNull()
        {
            bool isNull = false;

            if (VideoBrush == null)
            {
                isNull = true;
            }

            return isNull;
        }
    }
}
