// Stands in for the phone's System.Windows.Media.Imaging.DownloadProgressEventArgs (Silverlight).
namespace System.Windows.Media.Imaging
{
    public sealed class DownloadProgressEventArgs : EventArgs
    {
        public DownloadProgressEventArgs(int progress) { Progress = progress; }

        public int Progress { get; private set; }
    }
}
