using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Navigation;
using Microsoft.Phone.Controls;
using Nokia.Beamer.Components.Camera;
using Nokia.Beamer.QRScanner;
using System.Threading.Tasks;
using System.Threading;
using System.ComponentModel;
using Nokia.Beamer.NextGeneration.UserControls;
using Windows.Media.Devices;
using Windows.Foundation;
using System.Windows.Media;
using System.Windows.Threading;

namespace Nokia.Beamer.NextGeneration.Views
{
    public sealed partial class Scanner : PhoneApplicationPage, IDisposable
    {
        /// <summary>
        /// Handles the camera and capture pipeline.
        /// </summary>
        NokiaCaptureDevice CaptureDevice = null;

        /// <summary>
        /// Cancellation source for the initialization task.
        /// </summary>
        volatile CancellationTokenSource m_cancellationTokenSource;

        /// <summary>
        /// Initialization task.
        /// </summary>
        volatile Task m_initializationTask = null;

        /// <summary>
        /// Last found QR Code.
        /// </summary>
        string m_LastQRCode;

        /// <summary>
        /// QR Code Scanner
        /// </summary>
        QRCodeScanner m_qrCodeScanner = null;

        /// <summary>
        /// Buffer for viewfinder preview pixels.
        /// </summary>
        byte[] m_previewBuffer = null;

        DispatcherTimer m_Timer;

        /// <summary>
        /// Constructor
        /// </summary>
        public Scanner()
        {
            InitializeComponent();
            m_viewFinder.FlowDirection = System.Windows.FlowDirection.LeftToRight;
            // Subscribed once per page instance, removed in Dispose on every navigation away and
            // added again in OnNavigatedTo.
            App.ServerCommunication.ServerCommunicationQRCodeAdded += ServerCommunication_QRCodeAdded;
        }
        /// <summary>
        /// Called when the page has been navigated to.
        /// </summary>
        /// <param name="e">
        /// Event arguments.
        /// </param>
        protected override void OnNavigatedTo(NavigationEventArgs e)
        {
            App.ServerCommunication.ServerCommunicationQRCodeAdded -= ServerCommunication_QRCodeAdded;
            App.ServerCommunication.ServerCommunicationQRCodeAdded += ServerCommunication_QRCodeAdded;
            // Clear screen
            Aperture.Visibility = Visibility.Collapsed;
            // Resets both storyboards so a page shown again starts black with no shutter, and the
            // viewfinder fades in only once the camera is ready.
            RoundShutterAnimationIn.Stop();
            ViewfinderAnimationIn.Stop();

            // Instantiate camera and qr scanner.
            if (CaptureDevice == null)
            {
                CreatePhotoCaptureDevice();
            }
            // CaptureDevice is null here when creation failed; then no init task or timer is
            // created.
            if (CaptureDevice != null)
            {
                InitializeCaptureDeviceAsync();

                // The timer is only created here; StartTimer runs it once the device reports
                // Initialized.
                CreateTimer();
            }
            m_viewFinder.Visibility = System.Windows.Visibility.Visible;
            base.OnNavigatedTo(e);
        }

        /// <summary>
        /// Called when the page is no longer the active page in a frame.
        /// </summary>
        /// <param name="e">
        /// Event arguments.
        /// </param>
        protected override void OnNavigatedFrom(NavigationEventArgs e)
        {
            // Dispose runs on every navigation away, so the device, scanner and timer are rebuilt
            // on the next OnNavigatedTo.
            Dispose();
            RoundShutterAnimationIn.Stop();
            Aperture.Visibility = Visibility.Collapsed;
            ViewfinderAnimationIn.Stop();

            base.OnNavigatedFrom(e);
        }

        /// <summary>
        /// Initializes the capture device in a separate task
        /// </summary>
        private void InitializeCaptureDeviceAsync()
        {
            if (CaptureDevice != null)
            {
                m_cancellationTokenSource = new CancellationTokenSource();
                // Captured, so ReleaseCaptureDevice nulling the fields does not affect the task.
                CancellationToken token = m_cancellationTokenSource.Token;
                NokiaCaptureDevice device = CaptureDevice;
                // StartNew with an async lambda returns Task<Task>, so m_initializationTask
                // completes at the first await, not when initialization ends; readiness comes from
                // the CaptureDeviceState change instead.
                m_initializationTask = Task.Factory.StartNew(async () =>
                {
                    await device.InitializeAsync(token);
                }, token);
            }
        }

        /// <summary>
        /// Initializes the QR Code Scanner
        /// </summary>
        private void InitializeQRScanner()
        {
            // Built once per device lifetime; the buffer holds width*height bytes, one per pixel
            // of the Y plane, e.g. 640x480 gives 307200 bytes.
            if (m_qrCodeScanner == null)
            {
                int width;
                int height;
                width = (int)CaptureDevice.PreviewResolution.Value.Width;
                height = (int)CaptureDevice.PreviewResolution.Value.Height;

                m_qrCodeScanner = new QRCodeScanner(width, height);
                m_qrCodeScanner.QRCodeDetected += QRCodeScanner_QRCodeDetected;
                // Allocate buffer for viewfinder preview pixels.
                m_previewBuffer = new byte[width * height];
            }
        }

        /// <summary>
        /// Initialize Capture Device
        /// </summary>
        private void CreatePhotoCaptureDevice()
        {
            // Dispose previously created device
            ReleaseCaptureDevice();
            // 4:3 photo aspect ratio
            CaptureDevice = new NokiaCaptureDevice();

            // First() throws if the camera offers no 4:3 resolution.
            CaptureDevice.CaptureResolution = CaptureDevice.GetAvailableCaptureResolutionsWithAspectRatio(4d / 3d).First();
            CaptureDevice.PropertyChanged += CaptureDevice_PropertyChanged;
        }

        /// <summary>
        /// Event Handler for Capture Device PropertyChanged Events.
        /// </summary>
        /// <param name="sender">Reference to notification sender</param>
        /// <param name="e">Event arguments</param>
        private void CaptureDevice_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // All the viewfinder, scanner and timer setup waits for Initialized so
            // PreviewResolution has a value.
            if (e.PropertyName.Equals("CaptureDeviceState"))
            {
                if (CaptureDevice.CaptureDeviceState == NokiaCaptureDeviceState.Initialized)
                {
                    // Set the native photo camera as a source for the VideoBrush and adjust for mirroring.
                    m_viewFinder.SetVideoBrushSource(CaptureDevice.GetVideoBrushSource(), false);
                    m_viewFinder.SetViewFinderAspectRatio(CaptureDevice.PreviewResolution.Value);

                    ViewfinderAnimationIn.Stop();
                    ViewfinderAnimationIn.Begin();
                    // Set initial auto focus
                    CaptureDevice.AutoFocus = true;
                    // Instantiate QR Code scanner
                    InitializeQRScanner();

                    // Start scanning for QR codes
                    StartTimer();
                }
            }
            else
            if (e.PropertyName.Equals("PreviewResolution"))
            {
                // Resolution changes before initialization are ignored; the Initialized branch
                // applies the current ratio anyway.
                if (CaptureDevice.CaptureDeviceState == NokiaCaptureDeviceState.Initialized)
                {
                    m_viewFinder.SetViewFinderAspectRatio(CaptureDevice.PreviewResolution.Value);
                }
            }
        }

        /// <summary>
        /// A QR code accepted by the server stops scanning and plays the shutter, whose Completed
        /// handler navigates to the connected page.
        /// </summary>
        private void ServerCommunication_QRCodeAdded(object sender, EventArgs e)
        {
            StopTimer();
            // Restart ui elements
            Aperture.Visibility = Visibility.Visible;
            RoundShutterAnimationIn.Begin();
        }

        /// <summary>
        /// Event handler for QR codes detected.
        /// </summary>
        private async void QRCodeScanner_QRCodeDetected(object sender, QRScannerEventArgs e)
        {
            // The same code seen on consecutive ticks is sent only once; a different code resets
            // this.
            if (e.QRCode.Equals(m_LastQRCode))
                return;

            m_LastQRCode = e.QRCode;
            // async void: an exception from AddQRCodeToSession is not caught here.
            await App.ServerCommunication.AddQRCodeToSession(App.ServiceCommunication.BaseSessionUrl, e.QRCode);
        }

        /// <summary>
        /// Release Photo Capture Device
        /// </summary>
        private void ReleaseCaptureDevice()
        {
            if (CaptureDevice != null)
            {
                m_cancellationTokenSource.Cancel();
                // The viewfinder is released before the device that feeds its video brush.
                m_viewFinder.Dispose();
                CaptureDevice.Dispose();
                CaptureDevice.PropertyChanged -= CaptureDevice_PropertyChanged;
                CaptureDevice = null;
                // The token source is disposed with the device; this assumes
                // InitializeCaptureDeviceAsync set it.
                m_cancellationTokenSource.Dispose();
                m_cancellationTokenSource = null;
            }
        }

        /// <summary>
        /// Release QRCode Scanner
        /// </summary>
        private void ReleaseQRScanner()
        {
            if (m_qrCodeScanner != null)
            {
                m_qrCodeScanner.QRCodeDetected -= QRCodeScanner_QRCodeDetected;
                m_qrCodeScanner.Dispose();
                m_qrCodeScanner = null;
            }
        }

        /// <summary>
        /// Release Resources
        /// </summary>
        public void Dispose()
        {
            // Unsubscribed first so a QR-added event during teardown can no longer restart the
            // shutter.
            App.ServerCommunication.ServerCommunicationQRCodeAdded -= ServerCommunication_QRCodeAdded;
            StopTimer();
            ReleaseCaptureDevice();
            // The scanner is released after the timer stops so no tick scans into a disposed
            // scanner.
            ReleaseQRScanner();
        }

        private void ScanPreviewBuffer()
        {
            // The buffer is set only once the scanner exists, so ticks before initialization do
            // nothing.
            if (m_previewBuffer != null)
            {
                // Get the newest camera preview frame pixel buffer
                CaptureDevice.GetPreviewBufferY(ref m_previewBuffer);
                m_qrCodeScanner.ScanPreviewBuffer(ref m_previewBuffer);
            }
        }

        private void CreateTimer()
        {
            if (m_Timer == null)
            {
                m_Timer = new DispatcherTimer();
                // Scans a preview frame about ten times a second on the UI thread.
                m_Timer.Interval = TimeSpan.FromMilliseconds(100);
                m_Timer.Tick += (o, arg) => { ScanPreviewBuffer(); };
            }
        }

        private void StopTimer()
        {
            if (m_Timer != null)
            {
                m_Timer.Stop();
                // Nulling the timer means StartTimer has no effect until CreateTimer runs again on
                // the next navigation.
                m_Timer = null;
            }
        }

        private void StartTimer()
        {
            if (m_Timer != null)
            {
                m_Timer.Start();
            }
        }

        private void RoundShutterAnimationIn_Completed(object sender, EventArgs e)
        {
            BeamerNavigator.NavigateToConnected();
        }
    }
}
