/*
 * Converts between image format values, MIME content types and file extensions. Content types are
 * parsed only by exact, case-sensitive matching. Bmp and MemoryBmp both map to the bmp type and
 * extension, so the round trip is not symmetric: MemoryBmp becomes "image/bmp" and then parses
 * back as Bmp.
 */
using System;



namespace Raldavan.Common.Drawing
{
    public static class ImageHelper
    {
        public static string ToContentType(this ImageFormat format)
        {
            // Any format that is not matched below keeps this placeholder type instead of causing
            // an error.
            string ContentType = "image/x-unknown";

            if (format.Equals(ImageFormat.Gif))
                ContentType = "image/gif";
            else if (format.Equals(ImageFormat.Jpeg))
                ContentType = "image/jpeg";
            else if (format.Equals(ImageFormat.Png))
                ContentType = "image/png";
            else if (format.Equals(ImageFormat.Bmp) || format.Equals(ImageFormat.MemoryBmp))
                ContentType = "image/bmp";
            else if (format.Equals(ImageFormat.Icon))
                ContentType = "image/x-icon";
            else if (format.Equals(ImageFormat.Tiff))
                ContentType = "image/tiff";

            return ContentType;
        }

        public static string GetFileExtension(string contentType)
        {
            // Parses first and then maps, so "image/pjpeg" becomes Jpeg and then ".jpg". An
            // unknown or null type throws NotSupportedException here, while an unknown format
            // passed to the overload below gives an empty string.
            return GetFileExtension(ContentTypeToImageFormat(contentType));
        }

        public static string GetFileExtension(this ImageFormat format)
        {
            // An empty extension means the format was not matched.
            string extension = "";

            if (format.Equals(ImageFormat.Gif))
                extension = ".gif";
            else if (format.Equals(ImageFormat.Jpeg))
                extension = ".jpg";
            else if (format.Equals(ImageFormat.Png))
                extension = ".png";
            else if (format.Equals(ImageFormat.Bmp) || format.Equals(ImageFormat.MemoryBmp))
                extension = ".bmp";
            else if (format.Equals(ImageFormat.Icon))
                extension = ".ico";
            else if (format.Equals(ImageFormat.Tiff))
                extension = ".tiff";

            return extension;
        }

        public static ImageFormat ContentTypeToImageFormat(this string contentType)
        {
            var result = TryConvertToImageFormat(contentType);
            // A null input and an unrecognised type both reach this branch.
            if (result == null)
                throw new NotSupportedException(StringHelper.Complete("Invalid ImageFormat: {0}", new object[] { contentType }));

            return (ImageFormat)result;
        }

        public static ImageFormat? TryConvertToImageFormat(this string contentType)
        {
            ImageFormat? ret = null;

            // A null content type skips every check and returns null, which is the same result as
            // an unknown type.
            if (contentType != null)
            {
                if (contentType.Equals("image/gif"))
                    ret = ImageFormat.Gif;
                else if (contentType.Equals("image/jpg") || contentType.Equals("image/jpeg") || contentType.Equals("image/pjpeg"))
                    ret = ImageFormat.Jpeg;
                else if (contentType.Equals("image/png"))
                    ret = ImageFormat.Png;
                else if (contentType.Equals("image/bmp"))
                    ret = ImageFormat.Bmp;
                else if (contentType.Equals("image/x-icon"))
                    ret = ImageFormat.Icon;
                else if (contentType.Equals("image/tiff"))
                    ret = ImageFormat.Tiff;
                else
                    return null;
            }
	
            return ret;
        }
    }
}
