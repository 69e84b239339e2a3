// Stands in for the phone's System.Windows.Media.MediaSourceAttributesKeys (Silverlight).
namespace System.Windows.Media
{
    public enum MediaSourceAttributesKeys
    {
        CanSeek,
        Duration,
        DRMHeader
    }
}
