/*
 * Wraps one Windows Phone photo capture device behind bindable properties for sensor, capture and
 * preview resolution, auto-focus range, auto-focus and zoom. Each setter pushes its value to the
 * open device when ReadyForCapture is true, and otherwise only stores it in a field.
 * InitializeAsync then opens the device with the stored capture resolution and reapplies the
 * stored preview resolution and camera properties. Every lifecycle step goes through
 * CaptureDeviceState, whose change event is marshalled to the UI dispatcher. Changing
 * SensorLocation closes the device and clears both resolutions, so InitializeAsync has to run
 * again before capturing.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Threading.Tasks;
using System.Threading;
using System.Runtime.CompilerServices;
using System.Windows;
using Windows.Foundation;
using Size = Windows.Foundation.Size;
using Windows.Phone.Media.Capture;

namespace Nokia.Beamer.Components.Camera
{
    /// <summary>
    /// Wraps one camera device. Settings made while the device is closed are cached, and they are
    /// applied to the device when InitializeAsync opens it.
    /// </summary>
    public class NokiaCaptureDevice : INotifyPropertyChanged
    {
        /// <summary>
        /// Relative tolerance: a resolution matches when the requested aspect ratio divided by its
        /// own aspect ratio lies within 1% of 1.
        /// </summary>
        private const double ASPECT_RATIO_TOLERANCE = 0.01;

        #region INotifyPropertyChanged implementations

        public event PropertyChangedEventHandler PropertyChanged;
        /// <summary>
        /// Raises the event on the calling thread; only the CaptureDeviceState setter switches to
        /// the dispatcher first. Every caller in this class passes the property name explicitly.
        /// </summary>
        public void NotifyPropertyChanged([CallerMemberName] string propertyName = null)
        {
            if (PropertyChanged != null)
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
        }
        #endregion INotifyPropertyChanged


        #region Member variable

        /// <summary>
        /// Holds the opened device, or null while closed; Dispose sets it back to null, and every
        /// device call in this class checks for null or for ReadyForCapture first.
        /// </summary>
        protected ICameraCaptureDevice m_cameraCaptureDevice;
        private NokiaCaptureDeviceState m_captureDeviceState = NokiaCaptureDeviceState.Uninitialized;

        #endregion Member variable


        #region Device's capture states

        public NokiaCaptureDeviceState CaptureDeviceState
        {
            get { return m_captureDeviceState; }
            protected internal set
            {
                // Assigning the current state again raises no event.
                if (m_captureDeviceState != value)
                {
                    m_captureDeviceState = value;

                    // The field is updated at once on any thread, but the event is queued to the
                    // UI thread when the state changes off it, so UI bound to the state can
                    // update.
                    var dispatcher = Deployment.Current.Dispatcher;
                    if (dispatcher.CheckAccess())
                    {
                        // Good news, there's no need to use dispatcher and delegate
                        NotifyPropertyChanged("CaptureDeviceState");
                    }
                    else
                    {
                        // We're not in UI thread. Handle the appropriate UI update
                        // use dispatcher to do UI thread operation
                        dispatcher.BeginInvoke(() => NotifyPropertyChanged("CaptureDeviceState"));
                    }
                }
            }
        }

        #endregion Device's capture states


        #region SensorLocation setting and getting
        private CameraSensorLocation m_sensorLocation;

        public CameraSensorLocation SensorLocation
        {
            get { return m_sensorLocation; }
            set
            {
                if (m_sensorLocation != value)
                {
                    // Switching sensors closes the current device, and Dispose leaves the state
                    // Uninitialized.
                    m_sensorLocation = value;
                    NotifyPropertyChanged("SensorLocation");
                    Dispose();
                    // The old resolutions came from the previous sensor's lists. With the device
                    // closed these assignments only clear the fields, so the next InitializeAsync
                    // picks the largest capture resolution again.
                    CaptureResolution = null;
                    PreviewResolution = null;
                }
            }
        }

        public CameraSensorLocation[] GetAvailableSensorLocations()
        {
            return (PhotoCaptureDevice.AvailableSensorLocations).ToArray<CameraSensorLocation>();
        }
        #endregion SensorLocation setting and getting

        #region Capture resolution setting and getting

        private Size? m_captureResolution = null;

        public Size? CaptureResolution
        {
            get
            {
                return m_captureResolution;
            }
            set
            {
                if (m_captureResolution != value)
                {
                    // While ready, value must not be null, because value.Value throws
                    // InvalidOperationException on null.
                    if (ReadyForCapture())
                    {
                        SetCaptureResolution(value.Value);
                        // SetCaptureResolution is not awaited, so the requested value is cached
                        // rather than what the device reports when the call returns.
                        m_captureResolution = value;
                        // Reassigning through the setter while ready calls SetPreviewResolution
                        // with the device's own value, which is skipped because it already
                        // matches, and then re-reads the device.
                        PreviewResolution = m_cameraCaptureDevice.PreviewResolution;
                    }
                    else
                    {
                        m_captureResolution = value;
                    }

                    NotifyPropertyChanged("CaptureResolution");
                }
            }
        }

        public Size[] GetAvailableCaptureResolutions()
        {
            // Sorted by pixel area, largest first, so 3264x2448 comes before 640x480, and First()
            // in InitializeAsync picks the largest size.
            return (PhotoCaptureDevice.GetAvailableCaptureResolutions(this.SensorLocation).OrderByDescending<Size, double>(r => (r.Height * r.Width))).ToArray<Size>();
        }

        public Size[] GetAvailableCaptureResolutionsWithAspectRatio(double aspectRatio)
        {
            return FilterResolutionsMatchingAspectRatio(GetAvailableCaptureResolutions(), aspectRatio);
        }

        /// <summary>
        /// Keeps the input order, which is largest first. It returns null, not an empty array, when
        /// the input is empty or nothing matches, so callers must check for null.
        /// </summary>
        private Size[] FilterResolutionsMatchingAspectRatio(Size[] list, double aspectRatio)
        {
            var matchResolutions = new List<Size>();

            for (int i = 0; i < list.Count(); i++)
            {
                var resolution = list[i];
                var currentAspectRatio = resolution.Width / resolution.Height;

                // Example: with 16/9 ≈ 1.778 requested, 1280x720 gives 1.778, so the test is |1 -
                // 1| = 0 and it is kept. 640x480 gives 1.333, so the test is |1.333 - 1| = 0.333,
                // which is above 0.01, and it is dropped.
                if (Math.Abs((aspectRatio / currentAspectRatio) - 1) <= ASPECT_RATIO_TOLERANCE)
                {
                    matchResolutions.Add(resolution);
                }
            }

            if (matchResolutions.Count > 0)
                return matchResolutions.ToArray();
            else
                return null;
        }
        #endregion Capture resolution setting and getting

        #region Preview resolution setting and getting

        private Size? m_previewResolution = null;

        /// <summary>
        /// An async void method, so the property setter carries on before the device has applied
        /// the new size. The call is skipped when the device is closed or already at that size, and
        /// any exception is caught and discarded.
        /// </summary>
        protected async void SetCaptureResolution(Size resolution)
        {
            try
            {
                if (m_cameraCaptureDevice != null && m_cameraCaptureDevice.CaptureResolution != resolution)
                {
                    await m_cameraCaptureDevice.SetCaptureResolutionAsync(resolution);
                }
            }
            catch
            {
            }
        }

        public Size? PreviewResolution
        {
            get
            {
                return m_previewResolution;
            }
            set
            {
                if (m_previewResolution != value)
                {
                    if (ReadyForCapture())
                    {
                        SetPreviewResolution(value.Value);
                        // The stored value comes from what the device reports at this moment, not
                        // from the value that was assigned.
                        m_previewResolution = m_cameraCaptureDevice.PreviewResolution;
                    }
                    else
                    {
                        m_previewResolution = value;
                    }

                    NotifyPropertyChanged("PreviewResolution");
                }
            }
        }

        public Size[] GetAvailablePreviewResolutions()
        {
            return (PhotoCaptureDevice.GetAvailablePreviewResolutions(this.SensorLocation).OrderByDescending<Size, double>(r => (r.Height * r.Width))).ToArray<Size>();
        }

        public Size[] GetAvailablePreviewResolutionsWithAspectRatio(double aspectRatio)
        {
            return FilterResolutionsMatchingAspectRatio(GetAvailablePreviewResolutions(), aspectRatio);
        }

        /// <summary>
        /// Same pattern as SetCaptureResolution: not awaitable by the caller, skipped when the size
        /// already matches, exceptions discarded.
        /// </summary>
        protected async void SetPreviewResolution(Size resolution)
        {
            try
            {
                if (m_cameraCaptureDevice != null && m_cameraCaptureDevice.PreviewResolution != resolution)
                {
                    await m_cameraCaptureDevice.SetPreviewResolutionAsync(resolution);
                }
            }
            catch
            {
            }
        }

        #endregion Preview resolution setting and getting

        #region AutoFocusRange setting and getting

        private AutoFocusRange? m_autoFocusRange = null;

        public AutoFocusRange? AutoFocusRange
        {
            get
            {
                return m_autoFocusRange;
            }
            set
            {
                if (m_autoFocusRange != value)
                {
                    if (ReadyForCapture())
                    {
                        // When not ready, the value is kept in the field until InitializeAsync
                        // opens the device.
                        SetProperty(KnownCameraGeneralProperties.AutoFocusRange, value);
                    }
                    // The field is updated whether or not the device was ready, so InitializeAsync
                    // can reapply it later.
                    m_autoFocusRange = value;
                    NotifyPropertyChanged("AutoFocusRange");
                }

            }
        }

        public AutoFocusRange[] GetAvailableAutoFocusRanges()
        {
            // GetSupportedPropertyValues turns each raw value into an int, and each int is cast to
            // the enum here. The query is static per sensor, so it works with the device closed.
            return (from item in GetSupportedPropertyValues(KnownCameraGeneralProperties.AutoFocusRange) select (AutoFocusRange)item).ToArray<AutoFocusRange>();
        }
        #endregion AutoFocusRange setting and getting

        #region Support methods with initialization
        /// <summary>
        /// True only when a device is open and the state is Initialized or Standby; Uninitialized,
        /// Initializing, Busy and Capturing all return false.
        /// </summary>
        public virtual bool ReadyForCapture()
        {
            return ((m_cameraCaptureDevice != null) &&
                (CaptureDeviceState == NokiaCaptureDeviceState.Initialized ||
                 CaptureDeviceState == NokiaCaptureDeviceState.Standby));
        }

        /// <summary>
        /// The state briefly becomes Busy while an open device is disposed. The finally block
        /// always ends in Uninitialized, even when no device was open or Dispose threw.
        /// </summary>
        public virtual void Dispose()
        {
            try
            {
                if (m_cameraCaptureDevice != null)
                {
                    CaptureDeviceState = NokiaCaptureDeviceState.Busy;
                    m_cameraCaptureDevice.Dispose();
                    m_cameraCaptureDevice = null;
                }
                else
                {
                    CaptureDeviceState = NokiaCaptureDeviceState.Uninitialized;
                }
            }

            catch { }
            finally { CaptureDeviceState = NokiaCaptureDeviceState.Uninitialized; }
        }

        /// <summary>
        /// Blocks the calling thread until OpenAsync completes. CaptureResolution must already hold
        /// a value, which InitializeAsync guarantees. If opening fails the exception is discarded
        /// and the device field stays null. The token is not consulted here.
        /// </summary>
        protected void InitializeDevice(CancellationToken cancelToken)
        {
            var deviceAwaiter = PhotoCaptureDevice.OpenAsync(this.SensorLocation, this.CaptureResolution.Value).AsTask();
            try
            {
                deviceAwaiter.Wait();
                this.m_cameraCaptureDevice = deviceAwaiter.Result;
            }
            catch (Exception) { }
        }

        /// <summary>
        /// Returns silently if cancelled beforehand or if the state is anything but Uninitialized,
        /// so a second call while opening or open does nothing. A cancellation noticed after
        /// opening disposes the new device.
        /// </summary>
        public async Task InitializeAsync(CancellationToken cancelToken)
        {
            if (cancelToken.IsCancellationRequested)
                return;

            try
            {
                if (CaptureDeviceState != NokiaCaptureDeviceState.Uninitialized)
                {
                    // camera device is busy
                    return;
                }

                // While the state is Initializing, ReadyForCapture is false, so every setter
                // called below only stores values and does not touch the device.
                CaptureDeviceState = NokiaCaptureDeviceState.Initializing;

                //Initialize device with default resolution
                if (CaptureResolution == null)
                {
                    // Defaults to the largest supported size. An empty list makes First throw, and
                    // the outer catch then resets the state to Uninitialized.
                    CaptureResolution = GetAvailableCaptureResolutions().First<Size>();
                }

                InitializeDevice(cancelToken);

                if (cancelToken.IsCancellationRequested)
                {
                    Dispose();
                    return;
                }

                if (PreviewResolution != null && this.m_cameraCaptureDevice != null)
                {
                    try
                    {
                        // A preview size stored while closed is applied here and awaited, unlike
                        // in the property setter.
                        await this.m_cameraCaptureDevice.SetPreviewResolutionAsync(PreviewResolution.Value);
                    }
                    catch
                    {
                    }
                }

                if (this.m_cameraCaptureDevice != null)
                {
                    // These fields are replaced with what the device actually uses, since the
                    // requested sizes may not have taken effect.
                    CaptureResolution = this.m_cameraCaptureDevice.CaptureResolution;
                    PreviewResolution = this.m_cameraCaptureDevice.PreviewResolution;
                    // The settings cached while the device was closed are applied to it now.
                    if (AutoFocusRange != null) SetProperty(KnownCameraGeneralProperties.AutoFocusRange, AutoFocusRange);
                    if (AutoFocus != null) SetProperty(NokiaCaptureProperties.EnableAutoFocusGUID, AutoFocus);
                    if (Zoom != null) SetProperty(NokiaCaptureProperties.DigitalZoomGUID, Zoom);
                    // Initialized is set last, so the device reports ready only after all stored
                    // settings have been reapplied.
                    CaptureDeviceState = NokiaCaptureDeviceState.Initialized;
                }
                else
                {
                    // Opening failed, so the state returns to Uninitialized and a later call can
                    // try again.
                    CaptureDeviceState = NokiaCaptureDeviceState.Uninitialized;
                }
            }
            catch (Exception)
            {
                CaptureDeviceState = NokiaCaptureDeviceState.Uninitialized;
            }
        }
        #endregion Support methods with initialization

        #region AutoFocus Setting and getting

        private bool? m_autoFocus = null;
        public bool? AutoFocus
        {
            get
            {
                return m_autoFocus;
            }
            set
            {
                if (m_autoFocus != value)
                {
                    if (ReadyForCapture())
                    {
                        SetProperty(NokiaCaptureProperties.EnableAutoFocusGUID, value);
                    }
                    m_autoFocus = value;
                    NotifyPropertyChanged("AutoFocus");
                }
            }
        }

        #endregion AutoFocus Setting and getting


        #region Zoom ratio setting and getting

        private float? m_zoom = null;

        public float? Zoom
        {
            get
            {
                return m_zoom;
            }
            set
            {
                if (m_zoom != value)
                {
                    // Zoom alone is also pushed while Capturing, so it can change during a
                    // capture, unlike the other settings.
                    if (ReadyForCapture() || CaptureDeviceState == NokiaCaptureDeviceState.Capturing)
                    {
                        SetProperty(NokiaCaptureProperties.DigitalZoomGUID, value);
                    }
                    m_zoom = value;
                    NotifyPropertyChanged("Zoom");
                }
            }
        }

        /// <summary>
        /// A static query for the current sensor, available before the device is opened.
        /// </summary>
        public CameraCapturePropertyRange GetZoomPropertyRange()
        {
            return GetSupportedPropertyRange(NokiaCaptureProperties.DigitalZoomGUID);
        }

        /// <summary>
        /// Returns the open device, or null while closed, for use as the source of a video brush.
        /// </summary>
        public object GetVideoBrushSource()
        {
            return m_cameraCaptureDevice;
        }
        #endregion Zoom ratio setting and getting

        #region Support methods with camera properties
        protected object GetProperty(Guid propertyName)
        {
            if (m_cameraCaptureDevice != null)
            {
                return m_cameraCaptureDevice.GetProperty(propertyName);
            }
            return null;
        }

        /// <summary>
        /// Does nothing while closed. It reads the current value first and writes only when
        /// Object.Equals reports a difference, which compares boxed values by content.
        /// </summary>
        protected void SetProperty(Guid property, Object value)
        {
            if (m_cameraCaptureDevice != null)
            {
                object currentValue = GetProperty(property);
                if (!Object.Equals(currentValue, value))
                {
                    m_cameraCaptureDevice.SetProperty(property, value);
                }
            }
        }

        protected int[] GetSupportedPropertyValues(Guid knownProperty)
        {
            // Each supported value is converted with Convert.ToInt32, so callers receive plain
            // ints whatever the boxed type.
            return (from i in PhotoCaptureDevice.GetSupportedPropertyValues(SensorLocation, knownProperty) select Convert.ToInt32(i)).ToArray<int>();
        }

        protected CameraCapturePropertyRange GetSupportedPropertyRange(Guid knownProperty)
        {
            return PhotoCaptureDevice.GetSupportedPropertyRange(SensorLocation, knownProperty);
        }
        #endregion Camera properties


        #region Get preview buffer
        /// <summary>
        /// The device fills the caller's array in place; the ref parameter is never reassigned.
        /// Returns false and leaves the buffer untouched when not ready.
        /// </summary>
        public bool GetPreviewBufferArgb(ref int[] buffer)
        {
            if (ReadyForCapture())
            {
                m_cameraCaptureDevice.GetPreviewBufferArgb(buffer);
                return true;
            }

            return false;
        }

        /// <summary>
        /// Same contract as GetPreviewBufferArgb, for the luminance-only preview buffer.
        /// </summary>
        public bool GetPreviewBufferY(ref byte[] buffer)
        {
            if (ReadyForCapture())
            {
                m_cameraCaptureDevice.GetPreviewBufferY(buffer);
                return true;
            }

            return false;
        }

        /// <summary>
        /// Same contract as GetPreviewBufferArgb, for the YCbCr preview buffer.
        /// </summary>
        public bool GetPreviewBufferYCbCr(ref byte[] buffer)
        {
            if (ReadyForCapture())
            {
                m_cameraCaptureDevice.GetPreviewBufferYCbCr(buffer);
                return true;
            }

            return false;
        }

        #endregion Get preview buffer
    }
}
