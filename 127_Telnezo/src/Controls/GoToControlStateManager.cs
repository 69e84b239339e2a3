using System.Windows;

namespace Telnezo.Controls
{
    /// <summary>Marks while its control is at work (Action true), as the remix grid does while it builds its cells.</summary>
    public class GoToControlStateManager : FrameworkElement
    {
        public bool Action { get; set; }
    }
}
