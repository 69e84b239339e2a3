// Stand-in for the phone's Windows.UI.Xaml.Controls.Button (Windows Runtime XAML).
using Windows.UI.Xaml.Controls.Primitives;

namespace Windows.UI.Xaml.Controls
{
    public class Button : ButtonBase
    {
    }
}
