using System.Linq;
using Windows.Foundation;


namespace Nokia.Metadata.Interface
{
    /// <summary>
    /// Extension of IImageMetaData for metadata needed by master image.
    /// </summary>
    public interface IMasterImageMetadata
    {

        /// <summary>
        /// Exif defined size of the image.
        /// </summary>
        Size ImageSize { get; }

        /// <summary>
        /// Current ROI rectangle in real image pixels.
        /// </summary>
        StoredROI CurrentROI { get; }

        /// <summary>
        /// Original ROI rectangle of the image. Usually obtained only 
        /// from non-DOF-manipulated image.
        /// </summary>
        StoredROI OriginalROI { get; }
    }
}
