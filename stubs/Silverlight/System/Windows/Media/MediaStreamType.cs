// Stands in for the phone's System.Windows.Media.MediaStreamType (Silverlight).
namespace System.Windows.Media
{
    public enum MediaStreamType
    {
        Audio,
        Video,
        Script
    }
}
