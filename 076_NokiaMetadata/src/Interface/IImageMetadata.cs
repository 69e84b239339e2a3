using System.Collections.Generic;
using System.Linq;
using Windows.Foundation;

namespace Nokia.Metadata.Interface
{
    /// <summary>
    /// Read-only view of parsed metadata; properties reflect the stream passed at construction.
    /// </summary>
    public interface IImageMetadata
    {
        /// <summary>
        /// Value of the filters adjustment key.
        /// </summary>
        Dictionary<string, string> Filters { get; }

        /// <summary>
        /// Value of the blur adjustment key.
        /// </summary>
        Dictionary<string, string> BlurValues { get; }

        /// <summary>
        /// Exif defined size of the image.
        /// </summary>
        Size ImageSize { get; }

        /// <summary>
        /// Value of the DOF adjustment key.
        /// </summary>
        Dictionary<string, string> DepthOfFieldValues { get; }

        /// <summary>
        /// Value of the ColorPop adjustment key.
        /// </summary>
        Dictionary<string, string> ColorPop { get; }

        /// <summary>
        /// Current ROI rectangle in real image pixels.
        /// </summary>
        StoredROI CurrentROI { get; }

        /// <summary>
        /// Original ROI rectangle of the image. Usually obtained only 
        /// from non-DOF-manipulated image.
        /// </summary>
        StoredROI OriginalROI { get; }

        /// <summary>
        /// Value of the effect adjustment key.
        /// </summary>
        string Effect { get; }

        /// <summary>
        /// Value of the autofix adjustment key.
        /// </summary>
        bool AutoFix { get; }

        /// <summary>
        /// Rotated flag for the image file. Nokia images only. This
        /// tells whether the image stored in the image file has been
        /// rotated (portrait mode image shot) and should be rotated
        /// before using images.
        /// </summary>
        bool IsRotated { get; }

        /// <summary>
        /// This returns true if there has been an error while parsing the
        /// image data. The data may have corrupted or non-supported characters
        /// and values have never been fetched.
        /// </summary>
        bool HasParsingError { get; }

        /// <summary>
        /// Exif flag value of the image.
        /// </summary>
        ushort ExifFlag { get; }

        /// <summary>
        /// Flag if the image contains the edit detection code
        /// </summary>
        bool ContainsEditDetection { get; }
  
    }
}
