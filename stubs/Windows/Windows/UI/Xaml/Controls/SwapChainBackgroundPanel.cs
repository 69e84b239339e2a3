// Stand-in for the phone's Windows.UI.Xaml.Controls.SwapChainBackgroundPanel (Windows Runtime XAML): the
// background surface a native renderer draws on; nothing is drawn here.
namespace Windows.UI.Xaml.Controls
{
    public class SwapChainBackgroundPanel : Grid
    {
    }
}
