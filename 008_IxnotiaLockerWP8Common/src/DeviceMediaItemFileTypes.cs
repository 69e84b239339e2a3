namespace Ixnotia.Locker.WP8.Common
{
    public enum DeviceMediaItemFileTypes
    {
        /// <summary>
        /// The file-type suffix patterns are how related files of one capture are grouped into a
        /// single media item.
        /// </summary>
        Default = 0, // The normal photo or video file.  For videos, this maybe an edited copy.
        NokiaProCameraJpg = 1, // fileName -> *.jpg (includes edited jpg)
        NokiaProCameraJpgOriginal = 2, // fileName -> *_original.jpg
        NokiaProCameraHighres = 3, // fileName -> *.jpg_highres (includes edited jpg_highres)
        NokiaSmartCameraJpg = 4, // fileName -> *_Final.jpg (includes edited jpg)
        NokiaSmartCameraPackage = 5, // fileName -> *.pkg
    }
}
