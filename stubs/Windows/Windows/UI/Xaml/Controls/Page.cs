// Stand-in for the phone's Windows.UI.Xaml.Controls.Page (Windows Runtime XAML).
namespace Windows.UI.Xaml.Controls
{
    public class Page : UserControl
    {
        public AppBar BottomAppBar { get; set; }
        public AppBar TopAppBar { get; set; }
    }
}
