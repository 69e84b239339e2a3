using System.Windows.Controls;

namespace dorledex.CustomControls
{
    /// <summary>
    /// One tile of the hub tiles list; its DataContext is the Program it shows.
    /// </summary>
    public class ElranexHubTile : ContentControl
    {
    }
}
