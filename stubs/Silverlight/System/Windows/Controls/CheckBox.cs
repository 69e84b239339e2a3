// Stands in for the phone's System.Windows.Controls.CheckBox (Silverlight).
namespace System.Windows.Controls
{
    public class CheckBox : System.Windows.Controls.Primitives.ToggleButton
    {
        public CheckBox() { }
    }
}
