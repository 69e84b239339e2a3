// Stand-in for the phone's Windows.UI.Xaml.Controls.Grid (Windows Runtime XAML).
using System.Collections.Generic;

namespace Windows.UI.Xaml.Controls
{
    public class Grid : Panel
    {
        private readonly List<RowDefinition> rows = new List<RowDefinition>();
        private readonly List<ColumnDefinition> columns = new List<ColumnDefinition>();

        public IList<RowDefinition> RowDefinitions
        {
            get { return rows; }
        }

        public IList<ColumnDefinition> ColumnDefinitions
        {
            get { return columns; }
        }
    }
}
