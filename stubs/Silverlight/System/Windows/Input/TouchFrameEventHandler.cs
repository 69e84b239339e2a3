// Stands in for the phone's System.Windows.Input.TouchFrameEventHandler (Silverlight).
namespace System.Windows.Input
{
    public delegate void TouchFrameEventHandler(object sender, TouchFrameEventArgs e);
}
