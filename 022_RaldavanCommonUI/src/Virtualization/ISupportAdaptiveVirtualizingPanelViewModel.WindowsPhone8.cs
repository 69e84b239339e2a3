/*
 * Places a virtualized view model in a grid cell by row and column, and flags items in the last
 * column.
 */
using System.Windows;
using System.Windows.Controls;

namespace Raldavan.Common.UI.Virtualization
{
    public interface ISupportAdaptiveVirtualizingPanelViewModel : ISupportVirtualizingPanelViewModel
    {
        int RowIndex { get; set; }
        int ColumnIndex { get; set; }
        bool IsLastColumn { get; set; }

    }
}
