using System.Windows.Controls.Primitives;

namespace Nokia.CreativeStudio.Components.Controls
{
    /// <summary>
    /// A tool panel's toggle button; its Tag carries the tool's picker item.
    /// </summary>
    public class IconToggleButton : ToggleButton
    {
    }
}
