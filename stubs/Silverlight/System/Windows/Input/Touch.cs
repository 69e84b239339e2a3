// Stands in for the phone's System.Windows.Input.Touch (Silverlight): the raw touch frames, raised by the host.
namespace System.Windows.Input
{
    public static class Touch
    {
        public static event TouchFrameEventHandler FrameReported;

        /// <summary>The host's touch frame: the points down, moved or up at one moment.</summary>
        public static void ReportFrame(TouchFrameEventArgs e)
        {
            TouchFrameEventHandler handler = FrameReported;
            if (handler != null) handler(null, e);
        }
    }
}
