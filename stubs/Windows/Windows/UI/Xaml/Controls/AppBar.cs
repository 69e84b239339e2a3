// Stand-in for the phone's Windows.UI.Xaml.Controls.AppBar (Windows Runtime XAML).
namespace Windows.UI.Xaml.Controls
{
    public class AppBar : ContentControl
    {
        public bool IsOpen { get; set; }
    }
}
