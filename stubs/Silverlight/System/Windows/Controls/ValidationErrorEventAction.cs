// Stands in for the phone's System.Windows.Controls.ValidationErrorEventAction (Silverlight).
namespace System.Windows.Controls
{
    public enum ValidationErrorEventAction
    {
        Added,
        Removed
    }
}
