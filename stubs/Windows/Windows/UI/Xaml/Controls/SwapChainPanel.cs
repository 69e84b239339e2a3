// Stand-in for the phone's Windows.UI.Xaml.Controls.SwapChainPanel (Windows Runtime XAML): the surface a
// native renderer draws on; nothing is drawn here.
namespace Windows.UI.Xaml.Controls
{
    public class SwapChainPanel : Grid
    {
    }
}
