// Replaces Telerik's Telerik.Windows.Controls.RadAnimation: an animation a control plays (nothing is animated here).
using System.Windows;

namespace Telerik.Windows.Controls
{
    public abstract class RadAnimation : DependencyObject
    {
    }
}
