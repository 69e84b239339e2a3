/*
 * Shows a photo's image info panel in two parallel layouts, a landscape set of text blocks and a
 * portrait set. Every caption and value setter writes both sets, so SetOrientation only has to
 * switch which set is visible. Caption properties set label text directly, while the capture and
 * white-balance texts and Locale pass through to a private MetadataConverter. ShowExif reads Exif
 * tags, image size, region of interest and file size, formats each through that converter, and
 * fills the value fields. Texts, formats and Locale must be set before ShowExif, because the
 * values are formatted only during that call and are not refreshed afterwards.
 */
using Microsoft.Phone.Controls;
using SinglePhotoViewerComp;
using System.Globalization;
using System.Windows;
using System.Windows.Controls;
using Windows.Foundation;
using Size = Windows.Foundation.Size;

namespace SinglePhotoViewerUserControl
{
    public partial class MetadataUserControl : UserControl
    {
        /// <summary>
        /// The only converter the control uses. Every value that ShowExif shows is formatted by it,
        /// with whatever texts and Locale have been passed in so far.
        /// </summary>
        private MetadataConverter m_converter = new MetadataConverter();
        /// <summary>
        /// Composite format strings whose {0} receives the formatted number; e.g. "{0}s" turns
        /// "1/125" into "1/125s", and "{0} MB" turns "3.3" into "3.3 MB".
        /// </summary>
        private string m_shutterSpeedFormat = "{0}s";
        private string m_fileSizeFormat = "{0} MB";
        /// <summary>
        /// When not null, ShowExif shows this text as the capture mode instead of deriving one from
        /// the pixel count.
        /// </summary>
        public string CaptureModeText;

        /// <summary>
        /// Captured once, so each ShowExif call sets either this size or this size minus 2, and
        /// repeated calls don't shrink the text further.
        /// </summary>
        private double m_originalLandscapeCaptureModeValueFontSize;

        public MetadataUserControl()
        {
            InitializeComponent();

            // Set default texts
            SingleCaptureText = "Single Capture";
            DualCaptureText = "Dual Capture";
            MetadataTitle = "IMAGE INFO";
            CaptureMode = "Capture mode";
            ZoomLevel = "Zoom Level";
            ISO = "ISO";
            ShutterSpeed = "Shutter speed";
            ExposureCompensation = "Exposure compensation";
            WhiteBalance = "White balance";
            FileSize = "File size";

            // Has to follow InitializeComponent, which creates ExifCaptureModel from the XAML.
            m_originalLandscapeCaptureModeValueFontSize = ExifCaptureModel.FontSize;
        }

        /// <summary>
        /// Each caption getter reads only the landscape label. The setter writes both labels, so
        /// the two stay equal as long as they are changed only through these properties.
        /// </summary>
        public string MetadataTitle
        {
            get
            {
                return MetaDataTitleLabel.Text;
            }
            set
            {
                MetaDataTitleLabel.Text = value;
                MetaDataTitleLabelPortrait.Text = value;
            }
        }

        public string CaptureMode
        {
            get
            {
                return CaptureModeLabel.Text;
            }
            set
            {
                CaptureModeLabel.Text = value;
                CaptureModeLabelPortrait.Text = value;
            }
        }

        public string ZoomLevel
        {
            get
            {
                return ZoomLevelLabel.Text;
            }
            set
            {
                ZoomLevelLabel.Text = value;
                ZoomLevelLabelPortrait.Text = value;
            }
        }

        public string ISO
        {
            get
            {
                return ISOLabel.Text;
            }
            set
            {
                ISOLabel.Text = value;
                ISOLabelPortrait.Text = value;
            }
        }

        public string ShutterSpeed
        {
            get
            {
                return ShutterSpeedLabel.Text;
            }
            set
            {
                ShutterSpeedLabel.Text = value;
                ShutterSpeedLabelPortrait.Text = value;
            }
        }

        /// <summary>
        /// Only stored here; it takes effect on the next ShowExif call and does not change text
        /// already shown.
        /// </summary>
        public string ShutterSpeedFormat
        {
            get
            {
                return m_shutterSpeedFormat;
            }
            set
            {
                m_shutterSpeedFormat = value;
            }
        }

        public string ExposureCompensation
        {
            get
            {
                return ExposureCompensationLabel.Text;
            }
            set
            {
                ExposureCompensationLabel.Text = value;
                ExposureCompensationLabelPortrait.Text = value;
            }
        }

        public string WhiteBalance
        {
            get
            {
                return WhiteBalanceLabel.Text;
            }
            set
            {
                WhiteBalanceLabel.Text = value;
                WhiteBalanceLabelPortrait.Text = value;
            }
        }

        public string FileSize
        {
            get
            {
                return FileSizeLabel.Text;
            }
            set
            {
                FileSizeLabel.Text = value;
                FileSizeLabelPortrait.Text = value;
            }
        }

        public string FileSizeFormat
        {
            get
            {
                return m_fileSizeFormat;
            }
            set
            {
                m_fileSizeFormat = value;
            }
        }

        /// <summary>
        /// A null Locale, the converter's default, makes its string formatting use the current
        /// culture.
        /// </summary>
        public CultureInfo Locale
        {
            get
            {
                return m_converter.Locale;
            }
            set
            {
                m_converter.Locale = value;
            }
        }

        public string SingleCaptureText
        {
            get
            {
                return m_converter.SingleCaptureText;
            }
            set
            {
                m_converter.SingleCaptureText = value;
            }
        }

        public string DualCaptureText
        {
            get
            {
                return m_converter.DualCaptureText;
            }
            set
            {
                m_converter.DualCaptureText = value;
            }
        }

        public string WBAutomaticText
        {
            get
            {
                return m_converter.WBAutomaticText;
            }
            set
            {
                m_converter.WBAutomaticText = value;
            }
        }
        public string WBCloudyText
        {
            get
            {
                return m_converter.WBCloudyText;
            }
            set
            {
                m_converter.WBCloudyText = value;
            }
        }
        public string WBDaylightText
        {
            get
            {
                return m_converter.WBDaylightText;
            }
            set
            {
                m_converter.WBDaylightText = value;
            }
        }
        /// <summary>
        /// Forwards to the converter's WBLightbulbText, which is shown for Exif light source code
        /// 3.
        /// </summary>
        public string WBLightBulbText
        {
            get
            {
                return m_converter.WBLightbulbText;
            }
            set
            {
                m_converter.WBLightbulbText = value;
            }
        }
        public string WBFluorescentText
        {
            get
            {
                return m_converter.WBFluorescentText;
            }
            set
            {
                m_converter.WBFluorescentText = value;
            }
        }

        public void SetOrientation(PageOrientation currentOrientation)
        {
            // 2.2.5.0 UC Fix: Timegap between page rotation and metadata update(Start)
            if ((currentOrientation & PageOrientation.Landscape) == PageOrientation.Landscape)
            {
                MetaDataPortrait.Visibility = Visibility.Collapsed;
                MetaData.Visibility = Visibility.Visible;
            }
            else
            {
                MetaDataPortrait.Visibility = Visibility.Visible;
                MetaData.Visibility = Visibility.Collapsed;
            }
            // 2.2.5.0 UC Fix: Timegap between page rotation and metadata update(End)
        }

        public void ShowExif(Exif exif, RegionOfInterest roi, Size imageSize, long fileSize)
        {
            string exifTime = string.Empty;
            string exifDate = string.Empty;

            // Time and date stay empty when there is no Exif or no digitized timestamp. A
            // malformed timestamp makes the converter throw before either string is set; the catch
            // swallows it, so both stay empty and the remaining fields are still filled.
            if (exif != null && exif.DateTimeDigitized.HasTag)
            {
                try
                {
                    System.DateTime dateTime = m_converter.ConvertExifToDateTime(exif.DateTimeDigitized.Value);
                    exifTime = m_converter.ConvertTimeToLocalizedString(dateTime);
                    exifDate = m_converter.ConvertDateToLocalizedString(dateTime);
                }
                catch (System.Exception)
                {
                }
            }
            ExifTimeValue = exifTime;
            ExifDateValue = exifDate;

            // Missing tags clear the field to "" so values from a previously shown photo don't
            // remain.
            if (exif != null && exif.ISOSpeedRatings.HasTag)
            {
                ExifISOValue = m_converter.ConvertISO(exif.ISOSpeedRatings.Value);
            }
            else
            {
                ExifISOValue = "";
            }

            // Exposure Time
            if (exif != null && exif.ExposureTime.HasTag)
            {
                ExifShutterSpeedValue = m_converter.ConvertShutterSpeed(exif.ExposureTime.Value.Numerator, exif.ExposureTime.Value.Denominator, m_shutterSpeedFormat);
            }
            else
            {
                ExifShutterSpeedValue = "";
            }

            // White Balance / Light Source
            if (exif != null)
            {
                // The HasTag flags are passed into the converter, which returns "" for a missing
                // tag, so only a null exif is checked here.
                ExifWhiteBalanceValue =
                    m_converter.ConvertWhiteBalanceAndLightSource(exif.WhiteBalance.HasTag, exif.WhiteBalance.Value,
                                                                     exif.LightSource.HasTag, exif.LightSource.Value);
            }
            else
            {
                ExifWhiteBalanceValue = "";
            }

            // Exposure Compensation
            if (exif != null)
            {
                ExifExposureCompensationValue =
                    m_converter.ConvertExposureCompensation(exif.ExposureBiasValue.HasTag, exif.ExposureBiasValue.Value.Numerator,
                                                           exif.ExposureBiasValue.Value.Denominator);
            }
            else
            {
                ExifExposureCompensationValue = "";
            }

            // A caller-set CaptureModeText takes priority over the size-based guess.
            if (CaptureModeText != null)
            {
                ExifCaptureModelValue = CaptureModeText;
            }
            else
            {
                // e.g. 5000×5000 is 25,000,000 pixels, which reaches the converter's limit and
                // shows the dual capture text, while 4000×3000 shows the single capture text.
                ExifCaptureModelValue = m_converter.ConvertImageSizeToCaptureMode(imageSize);
            }

            // Zoom and file size don't depend on Exif, so they are filled even when exif is null.
            ExifZoomLevelValue = m_converter.ConvertImageSizeAndROIToZoomLevel(imageSize, roi);

            ExifFileSizeValue = m_converter.ConvertFileSize(fileSize, m_fileSizeFormat);

            // In right-to-left languages the default text is not aligned.
            if (FlowDirection == System.Windows.FlowDirection.RightToLeft)
            {
                // Only the landscape capture-mode value is resized. The else branch restores the
                // stored size, so a later left-to-right call undoes the reduction.
                ExifCaptureModel.FontSize = m_originalLandscapeCaptureModeValueFontSize - 2;
            }
            else
            {
                ExifCaptureModel.FontSize = m_originalLandscapeCaptureModeValueFontSize;
            }
        }

        /// <summary>
        /// These value properties are private and write both text blocks. Rotating the page shows
        /// the same values without calling ShowExif again.
        /// </summary>
        private string ExifTimeValue
        {
            get { return ExifTime.Text; }
            set { ExifTime.Text = value; ExifTimePortrait.Text = value; }
        }

        private string ExifDateValue
        {
            get { return ExifDate.Text; }
            set { ExifDate.Text = value; ExifDatePortrait.Text = value; }
        }

        private string ExifISOValue
        {
            get { return ExifISO.Text; }
            set { ExifISO.Text = value; ExifISOPortrait.Text = value; }
        }

        private string ExifShutterSpeedValue
        {
            get { return ExifShutterSpeed.Text; }
            set { ExifShutterSpeed.Text = value; ExifShutterSpeedPortrait.Text = value; }
        }

        private string ExifWhiteBalanceValue
        {
            get { return ExifWhiteBalance.Text; }
            set { ExifWhiteBalance.Text = value; ExifWhiteBalancePortrait.Text = value; }
        }

        private string ExifCaptureModelValue
        {
            get { return ExifCaptureModel.Text; }
            set { ExifCaptureModel.Text = value; ExifCaptureModelPortrait.Text = value; }
        }

        private string ExifZoomLevelValue
        {
            get { return ExifZoomLevel.Text; }
            set { ExifZoomLevel.Text = value; ExifZoomLevelPortrait.Text = value; }
        }

        private string ExifExposureCompensationValue
        {
            get { return ExifExposureCompensation.Text; }
            set { ExifExposureCompensation.Text = value; ExifExposureCompensationPortrait.Text = value; }
        }

        private string ExifFileSizeValue
        {
            get { return ExifFileSize.Text; }
            set { ExifFileSize.Text = value; ExifFileSizePortrait.Text = value; }
        }
    }
}
