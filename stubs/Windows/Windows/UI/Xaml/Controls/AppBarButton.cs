// Stand-in for the phone's Windows.UI.Xaml.Controls.AppBarButton (Windows Runtime XAML).
namespace Windows.UI.Xaml.Controls
{
    public class AppBarButton : Button, ICommandBarElement
    {
        public string Label { get; set; }
        public bool IsCompact { get; set; }
    }
}
