// Replaces Telerik's Telerik.Windows.Controls.RadScaleAnimation: a scale animation (nothing is animated here).
namespace Telerik.Windows.Controls
{
    public class RadScaleAnimation : RadAnimation
    {
    }
}
