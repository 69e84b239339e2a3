// Stands in for the phone's System.Windows.Media.MediaSampleAttributeKeys (Silverlight).
namespace System.Windows.Media
{
    public enum MediaSampleAttributeKeys
    {
        KeyFrameFlag,
        DRMInitializationVector,
        BufferWidth,
        BufferHeight,
        FrameWidth,
        FrameHeight
    }
}
