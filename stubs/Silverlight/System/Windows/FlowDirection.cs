// Stands in for the phone's System.Windows.FlowDirection (Silverlight).
namespace System.Windows
{
    public enum FlowDirection
    {
        LeftToRight,
        RightToLeft
    }
}
