// Stands in for the phone's System.Windows.Controls.StretchDirection (Silverlight).
namespace System.Windows.Controls
{
    public enum StretchDirection
    {
        UpOnly,
        DownOnly,
        Both
    }
}
