using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using Microsoft.Phone.Controls;
using Windows.Foundation;
using Windows.Storage.Streams;
using SinglePhotoViewerComp;
using System.Threading.Tasks;
using System.Globalization;
using System.Runtime.InteropServices.WindowsRuntime;
using Size = Windows.Foundation.Size;
using Point = Windows.Foundation.Point;

namespace SinglePhotoViewerUserControl
{
    /// <summary>
    /// Visualization of a single image file that supports ROI changes.
    /// </summary>
    public partial class SinglePhotoViewerUserControl : UserControl
    {
        private PageOrientation m_currentOrientation = PageOrientation.PortraitUp;
        private MetadataUserControl m_metaData = new MetadataUserControl();
        /// <summary>
        /// Raised when the ROI has changed.
        /// </summary>
        public event EventHandler<RegionOfInterestChangedEventArgs> RegionOfInterestChanged;

        /// <summary>
        /// Raised when the status of a tile has changed.
        /// </summary>
        public event EventHandler<TileStatusChangedEventArgs> TileStatusChanged;

        private bool m_drawingSurfaceInitialized;
        private RegionOfInterest m_lastReportedROI;
        /// <summary>
        /// This separates "nothing reported yet" from a reported region, because m_lastReportedROI
        /// is null before the first report.
        /// </summary>
        private bool m_hasReportedROI;
        private Size m_imageSize;
        private RegionOfInterest m_ROI;
        private RegionOfInterest m_initialROI;
        private double m_Width;
        private double m_Height;
        private string m_currentUri;
        private IBuffer m_currentBuffer;
        private MediaContentList m_contentList;
        private bool m_interactionEnabled = true;
        private bool m_interactionEnabledPending = false;
        long m_dataSize;
        private DrawingSurfaceBackgroundGrid m_dsbg;
        private DebugUserControl m_debugUI;
        /// <summary>
        /// The animated start region is this factor larger than the viewed region.
        /// </summary>
        private static double ROI_ZOOM = 1.5;

        /// <summary>
        /// Constructs a new viewer control.
        /// </summary>
        /// <param name="enableDebugUI">Whether the debug overlay is shown.</param>
        public SinglePhotoViewerUserControl(bool enableDebugUI = false)
        {
            // This call is required to initialize components on the XAML page.
            this.InitializeComponent();

            // The view system must exist before MetaDataVisible and StoreOrientation run below,
            // because both can call into it.
            InternalViewSystem = new Direct3DBackground();

            // Default to hiding the meta-data
            MetaDataVisible = false;

            // Read the size of the window depending on the orientation.
            StoreOrientation(m_currentOrientation);

            // Debug UI
            if (enableDebugUI)
            {
                m_debugUI = new DebugUserControl();
            }
        }

        private void InternalViewSystem_BadBackBuffer(object sender)
        {
        }

        private void ViewSystem_TileStatusChanged(object sender, SinglePhotoViewerComp.TileStatus compTileStatus)
        {
            // Any value not listed below, including the component's own NotLoaded, is reported as
            // NotLoaded.
            TileStatus status = TileStatus.NotLoaded;
            switch (compTileStatus)
            {
                case SinglePhotoViewerComp.TileStatus.Loading:
                    status = TileStatus.Loading;
                    break;
                case SinglePhotoViewerComp.TileStatus.Idle:
                    status = TileStatus.Idle;
                    break;
                case SinglePhotoViewerComp.TileStatus.Corrupt:
                    status = TileStatus.Corrupt;
                    break;
                case SinglePhotoViewerComp.TileStatus.LoadingPreview:
                    status = TileStatus.LoadingPreview;
                    break;
            }

            // Raising the event is skipped when nobody has subscribed.
            if (this.TileStatusChanged != null)
            {
                this.TileStatusChanged(this, new TileStatusChangedEventArgs(status));
            }
        }

        /// <summary>
        /// Drawing surface grid. Must be set before invoking <see cref="InitDrawingSurface"/>
        /// </summary>
        public DrawingSurfaceBackgroundGrid Grid
        {
            get { return m_dsbg; }
            set { m_dsbg = value; }
        }

        /// <summary>
        /// Enables or disables any interactions
        /// </summary>
        /// <param name="enabled"></param>
        public void SetInteractionEnabled(bool enabled)
        {
            // If switching, set the change to the next touch frame
            // because currently processed frame might have been
            // started when the status was different
            if (enabled != (m_interactionEnabled || m_interactionEnabledPending))
            {
                // Enabling only sets a pending flag. Touch_FrameReported turns interaction on at
                // the next TouchAction.Down, so a frame or gesture that is already in progress is
                // not picked up midway.
                if (enabled)
                {
                    // If re-enabled, apply delay so that ongoing tile loading
                    // won't cause the viewer to respond to interactions
                    m_interactionEnabled = false;
                    m_interactionEnabledPending = true;
                }
                else
                {
                    // If disabling, don't process rest of the touch frame
                    // to avoid internal behavior being influenced
                    m_interactionEnabled = false;
                    // Disabling takes effect at once for the rest of the frame. Clearing the
                    // pending flag also cancels an enable that has not yet been applied.
                    m_interactionEnabledPending = false;
                }
            }
        }

        /// <summary>
        /// Returns the last updated region of interest.
        /// </summary>
        /// <returns>Reference to the region of interest.</returns>
        public RegionOfInterest GetRegionOfInterest()
        {
            // This returns null until the view system has reported a region for the first time.
            return m_lastReportedROI;
        }

        /// <summary>
        /// Sets a new cropping aspect by adjusting the restrictions margins
        /// </summary>
        /// <param name="aspect">The new aspect ratio</param>
        /// <returns>Whether setting the aspect ratio succeeded</returns>
        public bool SetCropAspect(float aspect)
        {
            // The aspect ratio is refused while a command is queued or an animation is running.
            // Callers must check the result and retry later.
            if (InternalViewSystem.CommandEnqueued ||
                InternalViewSystem.AnimationRunning)
                return false;

            InternalViewSystem.SetRestrictionMarginsAspectRatio(aspect);

            return true;
        }

        /// <summary>
        /// Enables or disables verification mode.
        /// </summary>
        public bool VerificationMode
        {
            get
            {
                return InternalViewSystem.VerificationMode;
            }
            set
            {
                InternalViewSystem.VerificationMode = value;
            }
        }

        /// <summary>
        /// Allows entering / leaving verification mode while making sure the ROI change animations
        /// are running at the same time as the fade
        /// </summary>
        /// <param name="enable">Verification mode enabled</param>
        /// <param name="roi">The current ROI</param>
        public void SetVerificationMode(bool enable, RegionOfInterest roi)
        {
            InternalViewSystem.SetVerificationMode(enable, ROItoROIPRT(roi));
        }

        /// <summary>
        /// Sets the region of interest.
        /// </summary>
        /// <param name="roi">The region of interest to display.</param>
        /// <param name="imageSize">Size of the image.</param>
        public bool SetRegionOfInterest(RegionOfInterest roi, Size imageSize)
        {            
            // Don't allow ROI changes while processing is ongoing.
            if (InternalViewSystem.CommandEnqueued ||
                InternalViewSystem.AnimationRunning)
            {
                return false;
            }

            if (null == roi)
            {
                throw new ArgumentNullException("roi");
            }

            if (0 >= imageSize.Width || 0 >= imageSize.Height)
            {
                throw new ArgumentOutOfRangeException("imageSize");
            }

            // The size and ROI are stored only after both arguments have passed validation.
            m_imageSize = imageSize;
            m_ROI = roi;
            InternalViewSystem.ROI = ROItoROIPRT(roi);

            return true;
        }

        /// <summary>
        /// Returns the current file
        /// </summary>
        public string CurrentFilename
        {
            get { return m_currentUri; }
        }

        /// <summary>
        /// Returns the current file buffer
        /// </summary>
        public IBuffer CurrentBuffer
        {
            get { return m_currentBuffer; }
        }

        /// <summary>
        /// Returns the current image size
        /// </summary>
        public Size ImageSize
        {
            get { return m_imageSize; }
        }

        /// <summary>
        /// Shows or hides the metadata overlay.
        /// </summary>
        public bool MetaDataVisible
        {
            get
            {
                return (m_metaData.Visibility == Visibility.Visible);
            }
            set
            {
                // The setter only acts on an actual change. Setting the same value twice never
                // adds the overlay to RootLayout a second time and never removes it when it is
                // absent.
                if ((m_metaData.Visibility == Visibility.Visible) != value)
                {
                    // Disable any touch gestures when the UI is open
                    InternalViewSystem.TouchEnabled = !value;

                    if (value)
                    {
                        // The overlay is added to the tree before ShowMetadata fills it and makes
                        // it visible.
                        RootLayout.Children.Add(m_metaData);
                        ShowMetadata();
                    }
                    else
                    {
                        m_metaData.Visibility = Visibility.Collapsed;
                        RootLayout.Children.Remove(m_metaData);            
                    }
                }
            }
        }
        
        /// <summary>
        /// Controls the cultural conventions used for metadata formatting
        /// </summary>
        public CultureInfo Locale
        {
            get
            {
                return m_metaData.Locale;
            }
            set
            {
                m_metaData.Locale = value;
            }
        }

        /// <summary>
        /// Is the widget rendering continuously even when no visual changes are required
        /// </summary>
        public bool ContinuousRendering
        {
            get
            {
                return InternalViewSystem.ContinuousRendering;
            }
            set
            {
                InternalViewSystem.ContinuousRendering = value;
            }
        }

        /// <summary>
        /// Gets or sets the metadata title.
        /// </summary>
        public string MetaDataTitle
        {
            get { return this.m_metaData.MetadataTitle; }
            set { this.m_metaData.MetadataTitle = value; }
        }

        /// <summary>
        /// Gets or sets the metadata capture mode format string.
        /// </summary>
        public string MetaDataCaptureMode
        {
            get { return this.m_metaData.CaptureMode; }
            set { this.m_metaData.CaptureMode = value; }
        }

        /// <summary>
        /// Gets or sets the metadata capture mode.
        /// </summary>
        public string MetaDataCaptureModeText
        {
            get { return this.m_metaData.CaptureModeText; }
            set { this.m_metaData.CaptureModeText = value; }
        }

        /// <summary>
        /// Gets or sets the metadata zoom level string.
        /// </summary>
        public string MetaDataZoomLevel
        {
            get { return this.m_metaData.ZoomLevel; }
            set { this.m_metaData.ZoomLevel = value; }
        }

        /// <summary>
        /// Gets or sets the metadata iso string.
        /// </summary>
        public string MetaDataISO
        {
            get { return this.m_metaData.ISO; }
            set { this.m_metaData.ISO = value; }
        }

        /// <summary>
        /// Gets or sets the metadata shutter speed string.
        /// </summary>
        public string MetaDataShutterSpeed
        {
            get { return this.m_metaData.ShutterSpeed; }
            set { this.m_metaData.ShutterSpeed = value; }
        }

        /// <summary>
        /// Gets or sets the metadata shutter speed format string.
        /// </summary>
        public string MetaDataShutterSpeedFormat
        {
            get { return this.m_metaData.ShutterSpeedFormat; }
            set { this.m_metaData.ShutterSpeedFormat = value; }
        }

        /// <summary>
        /// Gets or sets the metadata exposure compensation string.
        /// </summary>
        public string MetaDataExposureCompensation
        {
            get { return this.m_metaData.ExposureCompensation; }
            set { this.m_metaData.ExposureCompensation = value; }
        }

        /// <summary>
        /// Gets or sets the metadata white balance string.
        /// </summary>
        public string MetaDataWhiteBalance
        {
            get { return this.m_metaData.WhiteBalance; }
            set { this.m_metaData.WhiteBalance = value; }
        }

        /// <summary>
        /// Gets or sets the metadata file size string.
        /// </summary>
        public string MetaDataFileSize
        {
            get { return this.m_metaData.FileSize; }
            set { this.m_metaData.FileSize = value; }
        }

        /// <summary>
        /// Gets or sets the metadata file size format string.
        /// </summary>
        public string MetaDataFileSizeFormat
        {
            get { return this.m_metaData.FileSizeFormat; }
            set { this.m_metaData.FileSizeFormat = value; }
        }

        /// <summary>
        /// Gets or sets the metadata meta-data single capture text
        /// </summary>
        public string MetaDataSingleCaptureText
        {
            get { return this.m_metaData.SingleCaptureText; }
            set { this.m_metaData.SingleCaptureText = value; }
        }

        /// <summary>
        /// Gets or sets the metadata dual capture text
        /// </summary>
        public string MetaDataDualCaptureText
        {
            get { return this.m_metaData.DualCaptureText; }
            set { this.m_metaData.DualCaptureText = value; }
        }

        /// <summary>
        /// Gets or sets the metadata white balance automatic string.
        /// </summary>
        public string MetaDataWBAutomaticText
        {
            get { return this.m_metaData.WBAutomaticText; }
            set { this.m_metaData.WBAutomaticText = value; }
        }

        /// <summary>
        /// Gets or sets the metadata white balance cloudy string.
        /// </summary>
        public string MetaDataWBCloudyText
        {
            get { return this.m_metaData.WBCloudyText; }
            set { this.m_metaData.WBCloudyText = value; }
        }

        /// <summary>
        /// Gets or sets the metadata white balance daylight string.
        /// </summary>
        public string MetaDataWBDaylightText
        {
            get { return this.m_metaData.WBDaylightText; }
            set { this.m_metaData.WBDaylightText = value; }
        }

        /// <summary>
        /// Gets or sets the metadata white balance light bulb string.
        /// </summary>
        public string MetaDataWBLightBulbText
        {
            get { return this.m_metaData.WBLightBulbText; }
            set { this.m_metaData.WBLightBulbText = value; }
        }

        /// <summary>
        /// Gets or sets the metadata white balance fluorescent string.
        /// </summary>
        public string MetaDataWBFluorescentText
        {
            get { return this.m_metaData.WBFluorescentText; }
            set { this.m_metaData.WBFluorescentText = value; }
        }
        
        /// <summary>
        /// Renders and saves the current image as a JPEG image
        /// </summary>
        /// <param name="roi">The ROI to use for saving</param>
        /// <param name="outputSize">The size of the output image</param>
        /// <param name="saveSharpness">Sharpness blend value to use for saving (0.2f is the default in-viewer level)</param>
        public async Task<IBuffer> SaveAsync(RegionOfInterest roi, Size outputSize, float saveSharpness = 0.2f)
        {
            IBuffer savedBuffer = await InternalViewSystem.SaveAsync(roi.Center, roi.Size, roi.Angle, outputSize, saveSharpness);

            // The saved region becomes the initial ROI that ShowMetadata passes to the metadata
            // overlay.
            m_initialROI = roi;

            return savedBuffer;
        }

        /// <summary>
        /// Renders and saves the current image as a JPEG image
        /// </summary>
        /// <param name="roi">The ROI to use for saving</param>
        /// <param name="outputSize">The size of the output image</param>
        /// <param name="saveSharpness">Selects one of the predefined sharpness levels</param>
        public async Task<IBuffer> SaveAsync(RegionOfInterest roi, Size outputSize, SaveSharpness saveSharpness)
        {
            // A value not listed in the switch keeps 0.2, which is the same as LEVEL_3 and the
            // in-viewer default.
            float sharpness = 0.2f;
            switch (saveSharpness)
            {
                case SaveSharpness.LEVEL_NONE:
                    sharpness = 0f;
                    break;

                case SaveSharpness.LEVEL_1:
                    sharpness = 0.1f;
                    break;

                case SaveSharpness.LEVEL_2:
                    sharpness = 0.15f;
                    break;

                case SaveSharpness.LEVEL_3:
                    sharpness = 0.2f;
                    break;

                case SaveSharpness.LEVEL_4:
                    sharpness = 0.25f;
                    break;

                case SaveSharpness.LEVEL_5:
                    sharpness = 0.3f;
                    break;

                case SaveSharpness.LEVEL_6:
                    sharpness = 0.6f;
                    break;

                case SaveSharpness.LEVEL_7:
                    sharpness = 1.0f;
                    break;

                default:
                    // Leave at default value
                    break;
            }
            return await this.SaveAsync(roi, outputSize, sharpness);
        }
        
        /// <summary>
        /// An alternative way to set content for use with apps that have their own
        /// file management functionality.
        /// </summary>
        /// <param name="path">The complete path name or navigation URI.</param>
        /// <param name="buffer">An optional in-memory buffer</param>
        /// <param name="startInVerificationMode">When set to true then the will be directly
        /// in verification mode after the image was loaded to avoid having to re-enter
        /// verification mode after navigating to a new image.</param>
        public void SetContent(string path, IBuffer buffer, bool startInVerificationMode = false)
        {
            // This version of SetContent() is kept for backwards compatibility,
            // however it is depracated and we prefer people to use the newer
            // version which lets them set ROI, sharpness and fade time and that
            // is also the version we use ourselves here.
            this.SetContent(path, buffer, null, new Size(0, 0), false, 0f, 50334228, startInVerificationMode);
        }

        /// <summary>
        /// An alternative way to set content for use with apps that have their own
        /// file management functionality.
        /// </summary>
        /// <param name="path">The complete path name or navigation URI.</param>
        /// <param name="buffer">An optional in-memory buffer</param>
        /// <param name="regionOfInterest">The initial ROI to display.</param>
        /// <param name="imageSize">The size of the image to display.</param>
        /// <param name="animateRoi">Animates from the centre of the image to the ROI. Clamps at image boundaties.</param>
        /// <param name="fadeInTime">The amount of time to fade the ROI from a blurry sharpness to an optimized sharpness.</param>
        /// <param name="sharpeningParam">Sharpening param between 0 and 1 requesting a sharpened version of the image. 0 means no sharpening, 1 means maximum sharpenging.  Has no impact if fadeInTime is 0.</param>
        /// <param name="startInVerificationMode">When set to true then the will be directly
        /// in verification mode after the image was loaded to avoid having to re-enter
        /// verification mode after navigating to a new image.</param>
        public void SetContent(string path, IBuffer buffer, RegionOfInterest regionOfInterest, Size imageSize, bool animateRoi = false, float fadeInTime = 0f, int sharpeningParam = 50334228, bool startInVerificationMode = false, RegionOfInterest currentlyViewedRegionOfInterest = null)
        {
            if (null == path)
            {
                throw new ArgumentNullException("path");
            }
            
            // A missing ROI defaults to a unit-sized region centred at (0.5, 0.5) with no
            // rotation.
            if (regionOfInterest == null)
            {
                regionOfInterest = new RegionOfInterest(new Point(0.5,0.5), new Size(1,1), 0);
            }
            m_currentUri = path;
            m_currentBuffer = buffer;

            // A new single-item list is built on every call, and the content is always index 0.
            this.m_contentList = new MediaContentList();
            this.m_contentList.AddItem(new MediaContentItem(this.m_currentUri, this.m_currentBuffer));

            // Check if we have a current buffer, otherwise assume we're using a URI
            // for reading, in that case of course we rather want the length of the file.
            if (buffer != null)
            {
                m_dataSize = buffer.Length;
            }
            else
            {
                FileInfo file = new System.IO.FileInfo(path);
                m_dataSize = file.Length;
            }

            // Get the image width/height from WIC.
            if (0 >= imageSize.Width || 0 >= imageSize.Height)
            {
                imageSize = InternalViewSystem.GetImageSize(this.m_contentList, 0);
            }

            // If the size read from the content is still not positive, the call fails before any
            // state or renderer is touched.
            if (0 >= imageSize.Width || 0 >= imageSize.Height)
            {
                throw new ArgumentOutOfRangeException("imageSize");
            }
            
            this.m_ROI = regionOfInterest;
            this.m_initialROI = regionOfInterest;
            this.m_imageSize = imageSize;

            // InitDrawingSurface does nothing without a Grid or after the first successful call,
            // so SetContent can be called repeatedly.
            InitDrawingSurface();

            SinglePhotoViewerComp.Orientation orientation = m_currentOrientation.SinglePhotoViewerCompOrientation();
            InternalViewSystem.SetOrientation(orientation);
            // Without an explicitly viewed region, the view starts at the target ROI.
            if (currentlyViewedRegionOfInterest == null)
            {
                currentlyViewedRegionOfInterest = regionOfInterest;
            }
            if (animateRoi)
            {
                // The start region is the viewed region enlarged by ROI_ZOOM around the same
                // centre. Example: a size of 0.4 x 0.6 becomes 0.6 x 0.9. The angle is taken from
                // the target ROI, not from the viewed one.
                Size zoomedOutSize = new Size(currentlyViewedRegionOfInterest.Size.Width*ROI_ZOOM,
                    currentlyViewedRegionOfInterest.Size.Height * ROI_ZOOM);
                var zoomedOutRegionOfInterest = new RegionOfInterest(currentlyViewedRegionOfInterest.Center, zoomedOutSize, regionOfInterest.Angle);
                InternalViewSystem.SetContent(this.m_contentList, 0, ROItoROIPRT(zoomedOutRegionOfInterest), ROItoROIPRT(currentlyViewedRegionOfInterest), true, startInVerificationMode, fadeInTime, ROItoROIPRT(regionOfInterest), sharpeningParam);
            }
            else
            {
                InternalViewSystem.SetContent(this.m_contentList, 0, ROItoROIPRT(currentlyViewedRegionOfInterest), ROItoROIPRT(currentlyViewedRegionOfInterest), false, startInVerificationMode, fadeInTime, ROItoROIPRT(regionOfInterest), sharpeningParam);
            }
            // The renderer is started only after the content and the orientation have been passed
            // on.
            InternalViewSystem.StartRenderer();
        }

        /// <summary>
        /// Notify the user control that the orientation has changed.
        /// </summary>
        /// <param name="pageOrientation"></param>
        public void SetOrientation(PageOrientation pageOrientation)
        {
            // Store the new orientation, recalculate and update the page orientation
            StoreOrientation(pageOrientation);
            
            m_metaData.SetOrientation(pageOrientation);
        }

        private Direct3DBackground InternalViewSystem { get; set; }

        /// <summary>
        /// Store the window size for the given orientation and pass a changed
        /// orientation on to the renderer
        /// </summary>
        /// <param name="pageOrientation"></param>
        private void StoreOrientation(PageOrientation pageOrientation)
        {
            var content = Application.Current.Host.Content;
            // Any orientation other than PortraitUp swaps the host's width and height, so m_Width
            // is always measured along the current horizontal axis.
            if (pageOrientation != PageOrientation.PortraitUp)
            {
                m_Width = content.ActualHeight;
                m_Height = content.ActualWidth;
            }
            else
            {
                m_Width = content.ActualWidth;
                m_Height = content.ActualHeight;
            }

            // The view system is only told about a real change of orientation. The constructor's
            // call with the initial value therefore sends nothing.
            if (m_currentOrientation != pageOrientation)
            {
                m_currentOrientation = pageOrientation;
                var orientation = m_currentOrientation.SinglePhotoViewerCompOrientation();
                InternalViewSystem.SetOrientation(orientation);
            }
        }

        /// <summary>
        /// Initializes the drawing surface.
        /// </summary>
        public void InitDrawingSurface()
        {
            // The method does nothing until Grid is set, and it runs at most once until
            // DeInitDrawingSurface clears the flag.
            if (null != Grid)
            {
                if (!m_drawingSurfaceInitialized)
                {
                    InternalViewSystem.WindowBounds = new Windows.Foundation.Size((float)Application.Current.Host.Content.ActualWidth, (float)Application.Current.Host.Content.ActualHeight);

                    // The physical pixel size is the logical size times ScaleFactor / 100, rounded
                    // to the nearest integer. Example: 480 at a ScaleFactor of 150 gives
                    // floor(720.5) = 720, and 480 at 160 gives floor(768.5) = 768.
                    InternalViewSystem.NativeResolution = new Windows.Foundation.Size((float)Math.Floor(Application.Current.Host.Content.ActualWidth * Application.Current.Host.Content.ScaleFactor / 100.0 + 0.5), (float)Math.Floor(Application.Current.Host.Content.ActualHeight * Application.Current.Host.Content.ScaleFactor / 100.0 + 0.5));
                    InternalViewSystem.RenderResolution = InternalViewSystem.NativeResolution;

                    Grid.SetBackgroundContentProvider(InternalViewSystem.CreateContentProvider());
                    Grid.SetBackgroundManipulationHandler(InternalViewSystem);

                    // The flag is set before the handlers are attached. The -= before each +=
                    // keeps a handler from being attached twice.
                    m_drawingSurfaceInitialized = true;

                    // Prevent multiple attachments by first removing and diff-ing on remove event.
                    InternalViewSystem.ROIChanged -= ViewSystem_ROIChanged;
                    InternalViewSystem.ROIChanged += ViewSystem_ROIChanged;

                    InternalViewSystem.TileStatusChanged -= ViewSystem_TileStatusChanged;
                    InternalViewSystem.TileStatusChanged += ViewSystem_TileStatusChanged;

                    // Prevent multiple attachments by first removing and diff-ing on remove event.
                    InternalViewSystem.BadBackBuffer -= InternalViewSystem_BadBackBuffer;
                    InternalViewSystem.BadBackBuffer += InternalViewSystem_BadBackBuffer;

                    // Attach to frame report
                    Touch.FrameReported -= Touch_FrameReported;
                    Touch.FrameReported += Touch_FrameReported;

                    if (null != m_debugUI)
                    {
                        RootLayout.Children.Add(m_debugUI);
                        m_debugUI.Init();
                    }
                }
            }
        }

        /// <summary>
        /// Very simple touch model. We focus on responesiveness
        /// and not exceptional limits here
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        void Touch_FrameReported(object sender, TouchFrameEventArgs e)
        {
            // Find out orientation right away and adjust projection match
            PageOrientation orientation = PageOrientation.PortraitUp;
            // The coordinates are taken relative to the root frame or page when one exists, so
            // that the rotation below can be applied against the full host size. Otherwise they
            // are taken relative to the drawing grid, and the orientation stays PortraitUp.
            UIElement relativeTo=Grid as UIElement;
            PhoneApplicationFrame frame = Application.Current.RootVisual as PhoneApplicationFrame;
            PhoneApplicationPage page=Application.Current.RootVisual as PhoneApplicationPage;

            if (frame != null)
            {
                orientation = frame.Orientation;
                relativeTo = frame as UIElement;
            }
            else if (page != null)
            {
                orientation = page.Orientation;
                relativeTo = page as UIElement;
            }

            foreach (TouchPoint point in e.GetTouchPoints(relativeTo))
            {
                TouchAction action = point.Action;
                double posX = point.Position.X;
                double posY = point.Position.Y;
                int timestamp = e.Timestamp;
                int id = point.TouchDevice.Id;
                // The original X is kept here because the landscape cases overwrite posX before
                // they assign posY. Without this copy, posY would receive the already rotated
                // value.
                double tx = posX;
                var host = System.Windows.Application.Current.Host;
                double adjustedMetricY=0, adjustedMetricX=0;
                // adjustedMetricX and adjustedMetricY swap the host's width and height depending
                // on the orientation. PortraitUp leaves the point unchanged, so only the other
                // three cases in the switch below use them.
                if (orientation != PageOrientation.PortraitUp)
                {
                    adjustedMetricY = host.Content.ActualHeight;
                    adjustedMetricX = host.Content.ActualWidth;
                }
                else
                {
                    adjustedMetricY = host.Content.ActualWidth;
                    adjustedMetricX = host.Content.ActualHeight;
                }

                switch (orientation)
                {
                    // The point is flipped on both axes. Example: with adjustedMetricY = 480 and
                    // adjustedMetricX = 800, the point (100, 200) becomes (380, 600).
                    case PageOrientation.PortraitDown:
                        posX = adjustedMetricY - posX;
                        posY = adjustedMetricX - posY;
                        break;
                    // The axes are rotated, with the new X measured back from adjustedMetricX.
                    // Example: with adjustedMetricX = 800, the point (100, 200) becomes (600,
                    // 100).
                    case PageOrientation.LandscapeLeft:
                        posX = adjustedMetricX - posY;
                        posY = tx;
                        break;
                    // The axes are rotated the other way, with the new Y measured back from
                    // adjustedMetricY. Example: with adjustedMetricY = 480, the point (100, 200)
                    // becomes (200, 380).
                    case PageOrientation.LandscapeRight:
                        posX = posY;
                        posY = adjustedMetricY - tx;
                        break;
                }

                switch (action)
                {
                    // A pending enable is only applied on a Down. A Move that belongs to a touch
                    // which began while interaction was off is therefore never forwarded, and no
                    // gesture can start halfway through.
                    case TouchAction.Down:
                        // A pending re-enable takes effect with the next new touch
                        if (m_interactionEnabledPending)
                        {
                            m_interactionEnabledPending = false;
                            m_interactionEnabled = true;
                        }
                        if (m_interactionEnabled)
                        {
                            InternalViewSystem.OnPointerPressedManaged((ulong)timestamp, (float)posX, (float)posY, id);
                        }
                        break;
                    case TouchAction.Move:
                        if (m_interactionEnabled)
                        {
                            InternalViewSystem.OnPointerMovedManaged((ulong)timestamp, (float)posX, (float)posY, id);
                        }
                        break;
                    // Releases are forwarded even while interaction is disabled. Any press the
                    // view system already received is then always ended.
                    case TouchAction.Up:
                        // Releases are always passed on so that started gestures can end
                        InternalViewSystem.OnPointerReleasedManaged((ulong)timestamp, (float)posX, (float)posY, id);
                        break;
                }
            }
        }

        /// <summary>
        /// Deinitializes the drawing surface.
        /// </summary>
        public void DeInitDrawingSurface()
        {
            if (null != Grid)
            {
                if (m_drawingSurfaceInitialized)
                {
                    // The overlay is hidden first so that it leaves RootLayout and touch is
                    // switched back on in the view system.
                    MetaDataVisible = false;

                    Grid.SetBackgroundContentProvider(null);
                    Grid.SetBackgroundManipulationHandler(null);

                    // The content is released here. A later SetContent call is needed before
                    // anything is shown again.
                    m_currentBuffer = null;
                    m_contentList = null;

                    // Clearing the flag lets InitDrawingSurface run its full setup again.
                    m_drawingSurfaceInitialized = false;

                    InternalViewSystem.ROIChanged -= ViewSystem_ROIChanged;
                    InternalViewSystem.TileStatusChanged -= ViewSystem_TileStatusChanged;
                    InternalViewSystem.BadBackBuffer -= InternalViewSystem_BadBackBuffer;

                    // Detach from frame report
                    Touch.FrameReported -= Touch_FrameReported;

                    if (null != m_debugUI)
                    {
                        m_debugUI.DeInit();
                        RootLayout.Children.Remove(m_debugUI);
                    }
                }
            }
        }

        /// <summary>
        /// Rotates the displayed image by 90° counter-clockwise
        /// </summary>
        /// <returns>Returns true if the command was accepted. Animations and some other
        /// rendering calls might block an no rotation will be performed.</returns>
        public bool Rotate90()
        {
            // A rotation is refused while a command is queued or an animation is running. In that
            // case, false is returned and nothing is rotated.
            if (InternalViewSystem.CommandEnqueued ||
                InternalViewSystem.AnimationRunning)
            {
                return false;
            }

            InternalViewSystem.Rotate90();
            return true;
        }

        /// <summary>
        /// Rotates the displayed image by a multiple of 90°
        /// </summary>
        /// <returns>Returns true if the command was accepted. Animations and some other
        /// rendering calls might block an no rotation will be performed.</returns>
        public bool RotateNext90()
        {
            // The same busy rule as Rotate90 applies here.
            if (InternalViewSystem.CommandEnqueued ||
                InternalViewSystem.AnimationRunning)
            {
                return false;
            }

            InternalViewSystem.RotateNext90();
            return true;
        }

        /// <summary>
        /// Enables/disables user-controlled rotation via multi-touch
        /// </summary>
        /// <param name="rotationEnabled"></param>
        public void SetUserRotationEnabled(bool rotationEnabled)
        {
            InternalViewSystem.SetUserRotationEnabled(rotationEnabled);
        }

        private void ShowMetadata()
        {
            // The EXIF data is read from the view system, so content must have been set before the
            // overlay is opened.
            Exif exif = InternalViewSystem.Exif;

            m_metaData.ShowExif(exif, m_initialROI, m_imageSize, m_dataSize);

            m_metaData.Visibility = Visibility.Visible;
        }

        /// <summary>
        /// m_lastReportedROI is null until the first report arrives. The m_hasReportedROI test
        /// short-circuits before Equals is called on it, so the first change is always raised.
        /// After that, only changes that differ from the last reported value are raised.
        /// </summary>
        private void ViewSystem_ROIChanged(object sender, RegionOfInterestPRT roiPRT)
        {
            RegionOfInterest roi = GetRegionOfInterest();
            RegionOfInterest outRoi = ROIPRTtoROI(roiPRT);
            
            if (!m_hasReportedROI || !roi.Equals(outRoi))
            {
                // The stored value is updated before the event is raised, so handlers that call
                // GetRegionOfInterest see the new region.
                m_lastReportedROI = outRoi;
                m_hasReportedROI = true;

                if (this.RegionOfInterestChanged != null)
                {
                    this.RegionOfInterestChanged(this, new RegionOfInterestChangedEventArgs(m_lastReportedROI));
                }
            }
        }

        /// <summary>
        /// This copies the angle, centre and size unchanged between the control's ROI type and the
        /// component's type. It does no scaling or other conversion.
        /// </summary>
        private RegionOfInterestPRT ROItoROIPRT(RegionOfInterest roi)
        {
            return new RegionOfInterestPRT()
            {
                Angle = roi.Angle,
                Center = roi.Center,
                Size = roi.Size
            };
        }

        /// <summary>
        /// This is the inverse of ROItoROIPRT, building a new RegionOfInterest from the same three
        /// values.
        /// </summary>
        private RegionOfInterest ROIPRTtoROI(RegionOfInterestPRT roiPRT)
        {
            RegionOfInterest roi = new RegionOfInterest(roiPRT.Center, roiPRT.Size, roiPRT.Angle);

            return roi;
        }
    }
}
