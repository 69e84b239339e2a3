// Stands in for the phone's System.Windows.Media.MediaStreamSourceDiagnosticKind (Silverlight).
namespace System.Windows.Media
{
    public enum MediaStreamSourceDiagnosticKind
    {
        DownloadProgressAsPercent,
        BufferLevelInMilliseconds,
        BufferLevelInBytes
    }
}
