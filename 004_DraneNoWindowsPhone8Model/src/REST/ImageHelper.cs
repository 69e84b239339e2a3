/*
 * Converts between ImageFormat values, MIME content types and file extensions. The
 * format-to-string maps fall back to an unknown type or to no extension. The string-to-format map
 * has a nullable try form and a throwing form built on it. MemoryBmp maps to the bmp type and
 * extension, but "image/bmp" converts back to Bmp, so MemoryBmp does not survive a round trip.
 */
using System;

namespace DraneNo.WindowsPhone8.Model.REST
{
    public static class ImageHelper
    {
        /// <summary>
        /// Formats with no branch get "image/x-unknown".
        /// </summary>
        public static string ToContentType(this ImageFormat format)
        {
            string typeString = "image/x-unknown";
            if (format.Equals(ImageFormat.Gif))
            {
                typeString = "image/gif";
            }
            else if (format.Equals(ImageFormat.Jpeg))
            {
                typeString = "image/jpeg";
            }
            else if (format.Equals(ImageFormat.Png))
            {
                typeString = "image/png";
            }
            else if (format.Equals(ImageFormat.Bmp) || format.Equals(ImageFormat.MemoryBmp))
            {
                typeString = "image/bmp";
            }
            else if (format.Equals(ImageFormat.Icon))
            {
                typeString = "image/x-icon";
            }
            else if (format.Equals(ImageFormat.Tiff))
            {
                typeString = "image/tiff";
            }
            return typeString;
        }

        /// <summary>
        /// Goes through ContentTypeToImageFormat, so an unrecognized content type throws
        /// NotSupportedException; for example "image/pjpeg" gives Jpeg and then ".jpg".
        /// </summary>
        public static string GetFileExtension(string contentType)
        {
            return contentType.ContentTypeToImageFormat().GetFileExtension();
        }

        /// <summary>
        /// Formats with no branch keep the initial value and get no extension.
        /// </summary>
        public static string GetFileExtension(this ImageFormat format)
        {
            string fileExension = "";
            if (format.Equals(ImageFormat.Gif))
            {
                fileExension = ".gif";
            }
            else if (format.Equals(ImageFormat.Jpeg))
            {
                fileExension = ".jpg";
            }
            else if (format.Equals(ImageFormat.Png))
            {
                fileExension = ".png";
            }
            else if (format.Equals(ImageFormat.Bmp) || format.Equals(ImageFormat.MemoryBmp))
            {
                fileExension = ".bmp";
            }
            else if (format.Equals(ImageFormat.Icon))
            {
                fileExension = ".ico";
            }
            else if (format.Equals(ImageFormat.Tiff))
            {
                fileExension = ".tiff";
            }
            return fileExension;
        }

        /// <summary>
        /// Throwing wrapper around TryConvertToImageFormat: a null or unrecognized content type
        /// raises NotSupportedException.
        /// </summary>
        public static ImageFormat ContentTypeToImageFormat(this string contentType)
        {
            ImageFormat? result = contentType.TryConvertToImageFormat();
            if (result == null)
            {
                throw new NotSupportedException("Invalid ImageFormat: {0}".Complete(contentType));
            }
            return result.Value;
        }

        /// <summary>
        /// Matching is exact and case-sensitive, so "IMAGE/PNG" or a type with parameters appended
        /// returns null. Three JPEG spellings all map to Jpeg, and a null content type also returns
        /// null.
        /// </summary>
        public static ImageFormat? TryConvertToImageFormat(this string contentType)
        {
            ImageFormat? format = null;
            if (contentType != null)
            {
                if (contentType.Equals("image/gif"))
                {
                    format = ImageFormat.Gif;
                }
                else if (contentType.Equals("image/jpg") || contentType.Equals("image/jpeg") || contentType.Equals("image/pjpeg"))
                {
                    format = ImageFormat.Jpeg;
                }
                else if (contentType.Equals("image/png"))
                {
                    format = ImageFormat.Png;
                }
                else if (contentType.Equals("image/bmp"))
                {
                    format = ImageFormat.Bmp;
                }
                else if (contentType.Equals("image/x-icon"))
                {
                    format = ImageFormat.Icon;
                }
                else if (contentType.Equals("image/tiff"))
                {
                    format = ImageFormat.Tiff;
                }
                else
                {
                    return null;
                }
            }
            return format;
        }
    }
}
