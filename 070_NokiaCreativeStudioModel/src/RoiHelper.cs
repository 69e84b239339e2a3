/*
 * Converts regions of interest between three forms: a semicolon-separated text, the StoredROI
 * type, and RegionOfInterest. Parsing returns null on any failure, while the two conversions throw
 * ArgumentNullException for null input.
 */
using Nokia.Metadata;
using SinglePhotoViewerUserControl;
using System;
using Windows.Foundation;

namespace Nokia.CreativeStudio.Model
{
    public static class RoiHelper
    {
        public static RegionOfInterest ParseROI(string text)
        {
            try
            {
                // Expects three ';' parts. The first, after a 5-character prefix, holds
                // "width:height"; the second, after 7 characters, holds "x:y"; the third follows
                // "Angle=". The parse calls use the current culture.
                var segments = text.Split(';');
                var size = segments[0].Substring(5).Split(':');
                var width = double.Parse(size[0]);
                var height = double.Parse(size[1]);
                var center = segments[1].Substring(7).Split(':');
                var x = double.Parse(center[0]);
                var y = double.Parse(center[1]);
                var angle = float.Parse(segments[2].Substring("Angle=".Length));

                return new RegionOfInterest(new Point(x, y), new Size(width, height), angle);
            }
            catch
            { }
            // Null text, missing parts or unparsable numbers all end here through the empty catch.
            return null;
        }

        public static RegionOfInterest StoredROIToROI(this StoredROI sroi)
        {
            if (sroi == null)
            {
                throw new ArgumentNullException("storedRoi");
            }
            return new RegionOfInterest(new Windows.Foundation.Point(sroi.X, sroi.Y), new Windows.Foundation.Size(sroi.Width, sroi.Height), sroi.Angle);
        }

        public static StoredROI ROIToStoredROI(RegionOfInterest roi)
        {
            if (roi == null)
            {
                throw new ArgumentNullException("roi");
            }
            var parsedSize = roi.Size;
            return new StoredROI(parsedSize.Width, roi.Size.Height, roi.Center.X, roi.Center.Y, roi.Angle, null);
        }
    }
}
