// Stands in for the phone's System.Windows.Input.TouchDevice (Silverlight): one finger.
namespace System.Windows.Input
{
    public sealed class TouchDevice
    {
        public TouchDevice(int id, UIElement directlyOver)
        {
            Id = id;
            DirectlyOver = directlyOver;
        }

        public int Id { get; private set; }
        public UIElement DirectlyOver { get; private set; }
    }
}
