using System.Windows.Controls;

namespace Drive.Controls
{
    /// <summary>
    /// A tile of the app's menus; its content is what it shows.
    /// </summary>
    public class MenuTile : Button
    {
    }
}
