/*
 * Page that shows a live camera preview. Each time the page is shown, it creates a capture device
 * if none exists and starts that device's initialization on a background task. When the user
 * leaves, it cancels the initialization and disposes both the device and the viewfinder. The
 * device reports its progress through PropertyChanged: on reaching Initialized, the handler binds
 * the video source, sets the aspect ratio, plays the entry animation and turns on autofocus. Later
 * preview-resolution changes only update the aspect ratio.
 */
using System;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Navigation;
using Microsoft.Devices;
using Microsoft.Phone.Controls;
using Microsoft.Phone.Shell;
using Nokia.Beamer.Components.Camera;
using Nokia.Beamer.Components.Devices;

namespace Nokia.Beamer.NextGeneration.Views
{
    public partial class ViewFinderPage : PhoneApplicationPage
    {
        private Components.Camera.NokiaCaptureDevice CaptureDevice = null;

        /// <summary>
        /// Both fields are replaced on each initialization, and the token source is cleared on
        /// release.
        /// </summary>
        private volatile CancellationTokenSource m_cancellationTokenSource = null;
        private volatile Task m_initializationTask = null;
        
        public ViewFinderPage()
        {
            InitializeComponent();
            m_viewFinder.FlowDirection = System.Windows.FlowDirection.LeftToRight;
        }
        protected override void OnNavigatedTo(NavigationEventArgs e)
        {
            ViewfinderAnimationIn.Stop();
            // ReleaseCaptureDevice clears this field when the page is left, so a fresh device is
            // normally created on each arrival.
            if (CaptureDevice == null)
            {
                CreatePhotoCaptureDevice();

            }
            if (CaptureDevice != null)
            {
                InitializeCaptureDeviceAsync();
            }
            m_viewFinder.Visibility = Visibility.Visible;
            base.OnNavigatedTo(e);
        }

        protected override void OnNavigatedFrom(NavigationEventArgs e)
        {
            ViewfinderAnimationIn.Stop();
            ReleaseCaptureDevice();
            base.OnNavigatedFrom(e);
        }

        #region Camera Management

        private void InitializeCaptureDeviceAsync()
        {
            CancellationTokenSource cancellationTokenSource = new CancellationTokenSource();
            m_cancellationTokenSource = cancellationTokenSource;
            Components.Camera.NokiaCaptureDevice device = CaptureDevice;
            // StartNew with an async lambda stores the outer task, which completes once the lambda
            // first awaits, not when InitializeAsync finishes.
            m_initializationTask = Task.Factory.StartNew(async () =>
            {
                // The device and token are captured above, so replacing the fields does not
                // affect this task.
                await device.InitializeAsync(cancellationTokenSource.Token);
            }, cancellationTokenSource.Token);
        }

        private void CreatePhotoCaptureDevice()
        {
            ReleaseCaptureDevice();

            CaptureDevice = new Components.Camera.NokiaCaptureDevice();

            // Picks the first reported 16:9 resolution; if the list is null, CaptureResolution
            // keeps its default.
            Windows.Foundation.Size[] properties = CaptureDevice.GetAvailableCaptureResolutionsWithAspectRatio(16.0 / 9.0);
            if (properties != null)
            {
                CaptureDevice.CaptureResolution = properties.First();
            }

            CaptureDevice.PropertyChanged += CaptureDevice_PropertyChanged;

        }

        private void CaptureDevice_PropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            if (e.PropertyName.Equals("CaptureDeviceState"))
            {
                NokiaCaptureDeviceState state = CaptureDevice.CaptureDeviceState;
                switch (state)
                {
                    // Only the Initialized state is acted on; every other state is ignored.
                    case NokiaCaptureDeviceState.Initialized:
                        {
                            m_viewFinder.SetVideoBrushSource(CaptureDevice.GetVideoBrushSource(), false);
                            m_viewFinder.SetViewFinderAspectRatio(CaptureDevice.PreviewResolution.Value);
                            ViewfinderAnimationIn.Stop();
                            ViewfinderAnimationIn.Begin();
                            CaptureDevice.AutoFocus = true;
                            break;
                        }
                    default:
                        break;
                }
            }
            else if (e.PropertyName.Equals("PreviewResolution"))
            {
                // The aspect ratio is applied only once the device is initialized, matching the
                // Initialized branch above.
                if (CaptureDevice.CaptureDeviceState == NokiaCaptureDeviceState.Initialized)
                {
                    m_viewFinder.SetViewFinderAspectRatio(CaptureDevice.PreviewResolution.Value);
                }
            }
        }

        private void ReleaseCaptureDevice()
        {
            // Signals cancellation to a pending InitializeAsync before the device it works on is
            // disposed below.
            if (m_cancellationTokenSource != null)
            {
                m_cancellationTokenSource.Cancel();
                m_cancellationTokenSource = null;
            }
            if (CaptureDevice != null)
            {
                m_viewFinder.Dispose();
                CaptureDevice.Dispose();
                // Unsubscribing before clearing the field stops the released device from calling
                // back into this page.
                CaptureDevice.PropertyChanged -= CaptureDevice_PropertyChanged;
                CaptureDevice = null;
            }
        }

        #endregion Camera Management
    }
}
