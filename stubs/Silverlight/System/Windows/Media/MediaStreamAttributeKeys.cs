// Stands in for the phone's System.Windows.Media.MediaStreamAttributeKeys (Silverlight).
namespace System.Windows.Media
{
    public enum MediaStreamAttributeKeys
    {
        CodecPrivateData,
        VideoFourCC,
        Height,
        Width
    }
}
