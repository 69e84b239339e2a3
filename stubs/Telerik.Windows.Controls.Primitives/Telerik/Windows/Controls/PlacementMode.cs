// Replaces Telerik's Telerik.Windows.Controls.PlacementMode: where a RadWindow opens.
namespace Telerik.Windows.Controls
{
    public enum PlacementMode
    {
        Center
    }
}
