// Stands in for the phone's System.Windows.Input.TouchAction (Silverlight).
namespace System.Windows.Input
{
    public enum TouchAction
    {
        Down = 1,
        Move = 2,
        Up = 3
    }
}
