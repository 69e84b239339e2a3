// Stands in for the phone's System.Windows.Controls.Button (Silverlight).
namespace System.Windows.Controls
{
    public class Button : System.Windows.Controls.Primitives.ButtonBase
    {
        public Button() { }
    }
}
