// Stands in for the phone's System.Windows.Controls.VirtualizationMode (Silverlight).
namespace System.Windows.Controls
{
    public enum VirtualizationMode
    {
        Standard,
        Recycling
    }
}
