/*
 * Turns raw Exif values, image size, region of interest and file size into display strings for the
 * metadata panel. The Convert methods share no state besides the Locale and display-text
 * properties, which callers may replace at any time after construction. A null Locale falls back
 * to the current culture. Missing or out-of-range input mostly yields an empty string, but the
 * date parser throws instead.
 */
using System;
using System.Globalization;
using Windows.Foundation;

namespace SinglePhotoViewerUserControl
{
    public class MetadataConverter
    {
        /// <summary>
        /// The white-balance and light-source values are the Exif codes for those tags; any other
        /// code yields no text.
        /// </summary>
        private const int EXIF_WB_AUTO = 0;
        private const int EXIF_WB_MANUAL = 1;
        private const int EXIF_LIGHT_SOURCE_DAYLIGHT = 1;
        private const int EXIF_LIGHT_SOURCE_FLUORESCENT = 2;
        private const int EXIF_LIGHT_SOURCE_TUNGSTEN = 3;
        private const int EXIF_LIGHT_SOURCE_CLOUDY = 10;
        /// <summary>
        /// Pixel count (width × height) at or above which an image is labelled as dual capture.
        /// </summary>
        private const long DUAL_CAPTURE_PIXEL_LIMIT = 25000000;

        public MetadataConverter()
        {
            Locale = null;
            SingleCaptureText = "Single Capture";
            DualCaptureText = "Dual Capture";
            WBAutomaticText = "Automatic";
            WBCloudyText = "Cloudy";
            WBDaylightText = "Daylight";
            WBLightbulbText = "Shade";
            WBFluorescentText = "Fluorescent";
        }

        public CultureInfo Locale { get; set; }
        public string SingleCaptureText { get; set; }
        public string DualCaptureText { get; set; }
        public string WBAutomaticText { get; set; }
        public string WBCloudyText { get; set; }
        public string WBDaylightText { get; set; }
        public string WBLightbulbText { get; set; }
        public string WBFluorescentText { get; set; }

        public DateTime ConvertExifToDateTime(string exifDateTimeString)
        {
            DateTime dateTime = DateTime.Now;
            try
            {
                // Expects the Exif layout "YYYY:MM:DD HH:MM:SS". Splitting on colon and space
                // gives six fields, e.g. "2013:04:05 14:30:09" gives 2013, 4, 5, 14, 30, 9. Fields
                // beyond the sixth are ignored.
                string[] list = exifDateTimeString.Split(new[] { ':', ' ' });
                int year = int.Parse(list[0], CultureInfo.InvariantCulture);
                int month = int.Parse(list[1], CultureInfo.InvariantCulture);
                int date = int.Parse(list[2], CultureInfo.InvariantCulture);
                int hour = int.Parse(list[3], CultureInfo.InvariantCulture);
                int minute = int.Parse(list[4], CultureInfo.InvariantCulture);
                int second = int.Parse(list[5], CultureInfo.InvariantCulture);
                dateTime = new DateTime(year, month, date, hour, minute, second);
            }
            catch (Exception)
            {
                // Null input, missing fields, non-numeric parts or an impossible date all end
                // here, so the DateTime.Now start value is never returned on failure. The input
                // string is passed as the exception's parameter name.
                throw new ArgumentOutOfRangeException(exifDateTimeString);
            }
            return dateTime;
        }

        public string ConvertTimeToLocalizedString(DateTime dateTime)
        {
            // "t" is the culture's short time pattern; the date method below uses "d", the short
            // date pattern.
            string localizedDateTime = dateTime.ToString("t", Locale);
            return localizedDateTime;
        }

        public string ConvertDateToLocalizedString(DateTime dateTime)
        {
            string localizedDateTime = dateTime.ToString("d", Locale);
            return localizedDateTime;
        }

        public string ConvertImageSizeToCaptureMode(Size imageSize)
        {
            // Width and Height are doubles, so large sizes don't overflow before the comparison.
            if (imageSize.Width * imageSize.Height >= DUAL_CAPTURE_PIXEL_LIMIT)
            {
                return DualCaptureText;
            }
            return SingleCaptureText;
        }

        public string ConvertExposureCompensation(bool hasExposureCompensation, int numerator, int denominator)
        {
            string exposureCompensation = string.Empty;

            // A missing tag or a zero denominator yields "". Example: -2/3 is -0.667, ×10 gives
            // -6.67, rounded to -7, then -0.7 and "-0.7". Math.Round rounds exact halves to even,
            // so 0.25 becomes 0.2.
            if (hasExposureCompensation && denominator != 0)
            {
                double value = ((double)numerator) / ((double)denominator);

                // Use 1/10 precision
                value = 0.1 * Math.Round(value * 10);

                exposureCompensation = string.Format(Locale, "{0:0.0}", value);
            }
            return exposureCompensation;
        }

        public string ConvertWhiteBalanceAndLightSource(bool hasWhiteBalance, int whiteBalance, bool hasLightSource, int lightSource)
        {
            string property = "";

            // Text comes only from auto (0) or from manual (1) with one of the four listed light
            // sources. Any other combination, or a missing tag, leaves "".
            if (hasWhiteBalance)
            {
                if (whiteBalance == EXIF_WB_AUTO)
                {
                    property = WBAutomaticText;
                }
                else if (whiteBalance == EXIF_WB_MANUAL)
                {
                    if (hasLightSource)
                    {
                        switch (lightSource)
                        {
                            case EXIF_LIGHT_SOURCE_DAYLIGHT:
                                property = WBDaylightText;
                                break;
                            case EXIF_LIGHT_SOURCE_FLUORESCENT:
                                property = WBFluorescentText;
                                break;
                            case EXIF_LIGHT_SOURCE_TUNGSTEN:
                                property = WBLightbulbText;
                                break;
                            case EXIF_LIGHT_SOURCE_CLOUDY:
                                property = WBCloudyText;
                                break;
                        }
                    }
                }
            }
            return property;
        }

        public string ConvertImageSizeAndROIToZoomLevel(Size imageSize, RegionOfInterest roi)
        {
            string zoomLevel = "";
            // Treats the region's size as a fraction of the image and takes zoom as the ratio of
            // the two diagonals. e.g. a 4000×3000 image has diagonal 5000; a 0.5×0.5 region is
            // 2000×1500 with diagonal 2500, giving 2 and "2x". G2 keeps two significant digits, so
            // 1.333 shows as "1.3x".
            double imageDiagonal = Math.Sqrt(imageSize.Width * imageSize.Width + imageSize.Height * imageSize.Height);
            double roiWidth = roi.Size.Width * imageSize.Width;
            double roiHeight = roi.Size.Height * imageSize.Height;
            double roiDiagonal = Math.Sqrt(roiWidth * roiWidth + roiHeight * roiHeight);
            // A zero-sized region would divide by zero, so it yields "".
            if (roiDiagonal > 0)
            {
                double zoomValue = imageDiagonal / roiDiagonal;
                zoomLevel = string.Format(Locale, "{0:G2}", zoomValue) + "x";
            }
            return zoomLevel;
        }

        public string ConvertISO(int exifISOValue)
        {
            string isoValue = "";
            // Accepts 0 to 65535 only, and the result has no space, e.g. 200 gives "ISO200";
            // anything else gives "".
            if (exifISOValue >= 0 && exifISOValue < 65536)
            {
                isoValue = "ISO" + exifISOValue;
            }
            return isoValue;
        }

        public string ConvertShutterSpeed(int numerator, int denominator, string format)
        {
            string shutterSpeed = string.Empty;
            // A zero or negative part yields "" without applying the format.
            if (numerator > 0 && denominator > 0)
            {
                double value = ((double)numerator) / ((double)denominator);
                // Half a second or less is shown as a reciprocal, e.g. 1/250 is 0.004, inverted
                // and rounded to 250, giving "1/250", and 0.5 gives "1/2". Longer times keep up to
                // two decimals, e.g. 13/10 gives "1.3". Either result is then wrapped by the
                // caller's format.
                if (value <= 0.5)
                {
                    // Use 1/x format
                    value = 1.0 / value;
                    value = Math.Round(value);
                    // Caps the reciprocal at 100,000,000 before the cast to long.
                    if (value > 100000000)
                    {
                        value = 100000000;
                    }
                    shutterSpeed = string.Format("1/{0}", (long)value);
                }
                else
                {
                    // Use x.xx format
                    shutterSpeed = string.Format(Locale, "{0:0.##}", value);
                }

                // Add suffix, e.g. "s"
                shutterSpeed = string.Format(Locale, format, shutterSpeed);
            }
            return shutterSpeed;
        }

        public string ConvertFileSize(long fileSize, string format)
        {
            // Divides by 1024×1024, so the result is binary megabytes; e.g. 3,500,000 bytes is
            // about 3.34.
            double sizeInMB = fileSize / (1024 * 1024.0f);

            // Use "x.x MB" if the size is smaller than 10MB.
            // Otherwise, use "xx MB"
            string fileSizeText;
            // e.g. 3.34 formats under G2 as "3.3" and 14.3 formats under F0 as "14". G2 can round
            // just below 10 up to "10", and tiny sizes keep two significant digits, e.g. "0.012".
            if (sizeInMB < 10)
            {
                fileSizeText = string.Format(Locale, "{0:G2}", sizeInMB);
            }
            else
            {
                fileSizeText = string.Format(Locale, "{0:F0}", sizeInMB);
            }

            fileSizeText = string.Format(Locale, format, fileSizeText);

            return fileSizeText;
        }
    }
}
