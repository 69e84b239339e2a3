using System;
using System.Collections.Generic;
using System.Threading;
using System.Windows;
using System.Windows.Input;
using System.Windows.Media;
using Microsoft.Phone.Controls;
using GestureListener = Nokia.Beamer.Components.Touch.GestureListener;
using Nokia.Beamer.Components.Camera;
using Nokia.Beamer.Components.Device;
using Nokia.Beamer.Components.Touch;
using Nokia.Beamer.Components.UserControls;
using Windows.Foundation;
using Windows.Phone.Media.Capture;
using Xunit;
using Size = Windows.Foundation.Size;

namespace Tests.NokiaBeamerComponents
{
    public class CaptureDeviceTests
    {
        // A camera the test opens: it keeps what it is told.
        private sealed class OpenCamera : ICameraCaptureDevice
        {
            public readonly Dictionary<Guid, object> Properties = new Dictionary<Guid, object>();
            public int Writes, Disposed;
            public System.Threading.Tasks.TaskCompletionSource<bool> Applying;
            public CameraSensorLocation SensorLocation { get { return CameraSensorLocation.Back; } }
            public Size CaptureResolution { get; set; }
            public Size PreviewResolution { get; set; }
            public event TypedEventHandler<ICameraCaptureDevice, object> PreviewFrameAvailable { add { } remove { } }
            public IAsyncAction SetCaptureResolutionAsync(Size value)
            {
                if (Applying != null) return Applying.Task.ContinueWith(t => { CaptureResolution = value; }, System.Threading.Tasks.TaskContinuationOptions.ExecuteSynchronously).AsAsyncAction();
                CaptureResolution = value; return System.Threading.Tasks.Task.CompletedTask.AsAsyncAction();
            }
            public IAsyncAction SetPreviewResolutionAsync(Size value) { PreviewResolution = value; return System.Threading.Tasks.Task.CompletedTask.AsAsyncAction(); }
            public object GetProperty(Guid id) { object v; Properties.TryGetValue(id, out v); return v; }
            public void SetProperty(Guid id, object value) { Properties[id] = value; Writes++; }
            public void GetPreviewBufferArgb(int[] pixels) { pixels[0] = 7; }
            public void GetPreviewBufferY(byte[] pixels) { pixels[0] = 7; }
            public void GetPreviewBufferYCbCr(byte[] pixels) { pixels[0] = 7; }
            public void Dispose() { Disposed++; }
        }

        private sealed class OpenedDevice : NokiaCaptureDevice
        {
            public OpenedDevice(ICameraCaptureDevice camera)
            {
                m_cameraCaptureDevice = camera;
                CaptureDeviceState = NokiaCaptureDeviceState.Initialized;
            }

            public void Enter(NokiaCaptureDeviceState state) { CaptureDeviceState = state; }
        }

        [Fact]
        public void OnAPhoneWithoutACamera_OpeningFails_AndSettingsAreOnlyKept()
        {
            var device = new NokiaCaptureDevice();
            device.InitializeAsync(CancellationToken.None).Wait();
            Assert.Equal(NokiaCaptureDeviceState.Uninitialized, device.CaptureDeviceState);
            Assert.False(device.ReadyForCapture());

            var changed = new List<string>();
            device.PropertyChanged += (s, e) => changed.Add(e.PropertyName);

            device.AutoFocus = true;
            device.CaptureResolution = new Size(1280, 720);
            Assert.True(device.AutoFocus);
            Assert.Equal(new Size(1280, 720), device.CaptureResolution);
            Assert.Equal(new[] { "AutoFocus", "CaptureResolution" }, changed);
            Assert.Null(device.GetAvailablePreviewResolutionsWithAspectRatio(16.0 / 9));
            var buffer = new byte[4];
            Assert.False(device.GetPreviewBufferY(ref buffer));
        }

        [Fact]
        public void AnOpenCamera_TakesTheSettings_AndGivesItsPreview()
        {
            var camera = new OpenCamera { PreviewResolution = new Size(640, 480) };
            var device = new OpenedDevice(camera);

            device.CaptureResolution = new Size(1280, 720);
            Assert.Equal(new Size(1280, 720), camera.CaptureResolution);
            Assert.Equal(new Size(640, 480), device.PreviewResolution);

            device.AutoFocus = true;
            device.Zoom = 2000f;
            Assert.Equal(true, camera.Properties[NokiaCaptureProperties.EnableAutoFocusGUID]);
            Assert.Equal(2000f, camera.Properties[NokiaCaptureProperties.DigitalZoomGUID]);
            Assert.Same(camera, device.GetVideoBrushSource());

            var y = new byte[4];
            var argb = new int[4];
            Assert.True(device.GetPreviewBufferY(ref y) && device.GetPreviewBufferArgb(ref argb));
            Assert.Equal(7, y[0]);
            Assert.Equal(7, argb[0]);
        }

        [Fact]
        public void ANewCaptureResolution_IsReported_WhileTheCameraStillAppliesIt()
        {
            var camera = new OpenCamera { CaptureResolution = new Size(640, 480), Applying = new System.Threading.Tasks.TaskCompletionSource<bool>() };
            var device = new OpenedDevice(camera);

            device.CaptureResolution = new Size(1280, 720);
            Assert.Equal(new Size(1280, 720), device.CaptureResolution);
            camera.Applying.SetResult(true);
            Assert.Equal(new Size(1280, 720), camera.CaptureResolution);
        }

        [Fact]
        public void SettingsMadeBeforeTheCameraOpens_AreAppliedWhenItOpens()
        {
            string picture = System.IO.Path.Combine(System.IO.Path.GetTempPath(), "beamer-camera-" + Guid.NewGuid().ToString("N") + ".png");
            using (var file = System.IO.File.Create(picture))
                new StbImageWriteSharp.ImageWriter().WritePng(new byte[16], 4, 4, StbImageWriteSharp.ColorComponents.Grey, file);
            Environment.SetEnvironmentVariable("PHONE_CAMERA", picture);
            try
            {
                var device = new NokiaCaptureDevice();
                device.AutoFocus = true;
                device.Zoom = 2000f;
                device.InitializeAsync(CancellationToken.None).Wait();

                Assert.Equal(NokiaCaptureDeviceState.Initialized, device.CaptureDeviceState);
                var camera = (ICameraCaptureDevice)device.GetVideoBrushSource();
                Assert.Equal(true, camera.GetProperty(NokiaCaptureProperties.EnableAutoFocusGUID));
                Assert.Equal(2000f, camera.GetProperty(NokiaCaptureProperties.DigitalZoomGUID));
                device.Dispose();
            }
            finally
            {
                Environment.SetEnvironmentVariable("PHONE_CAMERA", null);
                System.IO.File.Delete(picture);
            }
        }

        [Fact]
        public void Writes_AreSkippedForEqualValues_AndSwitchingSensorsClosesTheCamera()
        {
            var camera = new OpenCamera();
            var device = new OpenedDevice(camera);
            camera.Properties[NokiaCaptureProperties.EnableAutoFocusGUID] = true;
            device.AutoFocus = true;
            Assert.Equal(0, camera.Writes);

            device.Enter(NokiaCaptureDeviceState.Capturing);
            device.AutoFocus = false;
            device.Zoom = 1500f;
            Assert.Equal(1, camera.Writes);
            Assert.Equal(1500f, camera.Properties[NokiaCaptureProperties.DigitalZoomGUID]);

            device.Enter(NokiaCaptureDeviceState.Initialized);
            device.SensorLocation = CameraSensorLocation.Front;
            Assert.Equal(1, camera.Disposed);
            Assert.Equal(NokiaCaptureDeviceState.Uninitialized, device.CaptureDeviceState);
            Assert.Null(device.CaptureResolution);
            Assert.Null(device.GetVideoBrushSource());
        }
    }

    public class GestureListenerTests
    {
        [Fact]
        public void OneFinger_Drags_AndAPinchEndsTheDrag()
        {
            var listener = new GestureListener();
            var seen = new List<string>();
            listener.OnDragStarted += (s, e) => seen.Add("started");
            listener.OnDragDelta += (s, e) => seen.Add("delta");
            listener.OnDragCompleted += (s, e) => seen.Add("completed");
            listener.OnGestureCompleted += (s, e) => seen.Add("gesture");
            var pinch = new ManipulationDeltaEventArgs { PinchManipulation = new PinchManipulation(new PinchContactPoints(), new PinchContactPoints()) };

            listener.ManipulationDelta(this, new ManipulationDeltaEventArgs());
            listener.ManipulationDelta(this, new ManipulationDeltaEventArgs());
            listener.ManipulationDelta(this, pinch);
            listener.ManipulationDelta(this, new ManipulationDeltaEventArgs());
            listener.ManipulationCompleted(this, new ManipulationCompletedEventArgs());
            Assert.Equal(new[] { "started", "delta", "completed", "gesture" }, seen);

            seen.Clear();
            listener.ManipulationDelta(this, new ManipulationDeltaEventArgs());
            listener.ManipulationCompleted(this, new ManipulationCompletedEventArgs());
            Assert.Equal(new[] { "started", "completed", "gesture" }, seen);
        }
    }

    [Collection("PhoneHost")]
    public class ViewFinderTests
    {
        [Fact]
        public void TheViewFinder_KeepsThePreviewsAspect_OnThePortraitScreen()
        {
            new Application { RootVisual = new PhoneApplicationFrame() };
            Assert.True(Screen.IsPortrait);
            Assert.Equal(new System.Windows.Size(800, 480), Screen.DisplayResolution);
            Assert.Equal(Screen.AspectRatioEnum.AR_15_9, Screen.AspectRatio);

            var finder = new BaseViewFinder();
            finder.SetViewFinderAspectRatio(new Size(1280, 720));
            Assert.Equal(new[] { 450.0, 800 }, new[] { finder.viewFinderRectangle.Width, finder.viewFinderRectangle.Height });
            finder.SetViewFinderAspectRatio(new Size(640, 480));
            Assert.Equal(new[] { 480.0, 640 }, new[] { finder.viewFinderRectangle.Width, finder.viewFinderRectangle.Height });

            var camera = new object();
            finder.SetVideoBrushSource(camera, true);
            finder.SetVideoBrushSource(new object());
            Assert.Same(camera, ((VideoBrush)finder.viewFinderRectangle.Fill).VideoSource);
            Assert.Equal(180, ((PlaneProjection)finder.viewFinderRectangle.Projection).RotationY);

            finder.OnOrientationChanged(new OrientationChangedEventArgs(PageOrientation.LandscapeLeft));
            Assert.Equal(new[] { 640.0, 480 }, new[] { finder.viewFinderRectangle.Width, finder.viewFinderRectangle.Height });
        }
    }
}
