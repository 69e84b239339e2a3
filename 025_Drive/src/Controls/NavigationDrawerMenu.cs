using System.Linq;
using System.Windows;
using System.Windows.Controls;

namespace Drive.Controls
{
    /// <summary>
    /// The navigation page's drawer menu: a grid of tiles (commute, save location, my car, feedback,
    /// sign in, upgrade), two a row; tiles that are hidden leave no gap.
    /// </summary>
    public class NavigationDrawerMenu : Grid
    {
        private const int Columns = 2;

        /// <summary>Places the visible tiles in the grid again, two a row.</summary>
        public void UpdateMenuGridLayout()
        {
            var tiles = Children.OfType<FrameworkElement>().Where(t => t.Visibility == Visibility.Visible).ToList();
            RowDefinitions.Clear();
            ColumnDefinitions.Clear();
            for (int c = 0; c < Columns; c++)
                ColumnDefinitions.Add(new ColumnDefinition());
            for (int i = 0; i < tiles.Count; i++)
            {
                if (i % Columns == 0)
                    RowDefinitions.Add(new RowDefinition());
                SetRow(tiles[i], i / Columns);
                SetColumn(tiles[i], i % Columns);
            }
        }
    }
}
