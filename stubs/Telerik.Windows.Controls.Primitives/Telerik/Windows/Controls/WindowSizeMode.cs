// Replaces Telerik's Telerik.Windows.Controls.WindowSizeMode: how a RadWindow sizes itself.
namespace Telerik.Windows.Controls
{
    public enum WindowSizeMode
    {
        FitContentOnce
    }
}
