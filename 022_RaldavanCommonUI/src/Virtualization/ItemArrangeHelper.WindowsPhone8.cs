/*
 * Turns a data list into view models placed in grid cells, calling the caller's factory once for
 * each placed item in list order. SetRowContinuous fills rows across a column count taken from
 * itemsPerColumn and optional bounds, while SetColumnContinuous fills columns starting from an
 * optional start cell.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace Raldavan.Common.UI.Virtualization
{
    public static class ItemArrangeHelper
    {
        /// <summary>
        /// Düzgün büyüme sağlayan algoritma. Row larda continuty ile capacity arasında denge kurmaya çalışır.
        /// </summary>
        public static List<VM> SetRowContinuous<D, VM>(List<D> items, bool isLimited, int itemsPerColumn, Func<D, VM> createFunc, int? minColumn, int? maxColumn)
            where VM : ISupportAdaptiveVirtualizingPanelViewModel
        {
            List<VM> newItems = new List<VM>();
            // Example: 10 items at 4 per column gives ceiling(2.5) = 3 columns, before the min and
            // max clamps are applied.
            int columnCount = (int)Math.Ceiling((double)items.Count / itemsPerColumn);
            if (minColumn.HasValue && columnCount < minColumn.Value)
                columnCount = minColumn.Value;
            if (maxColumn.HasValue && columnCount > maxColumn.Value)
                columnCount = maxColumn.Value;
            int itemCount = 0;
            // Limited mode caps the output at the grid's capacity; for example, maxColumn 2 with 4
            // per column keeps only the first 8 of 10 items.
            if (isLimited)
                itemCount = Math.Min(items.Count, itemsPerColumn * columnCount);
            else
                itemCount = items.Count;
            for (int i = 0; i < itemCount; i++)
            {
                if (items.Count < i)
                    break;
                D data = items[i];
                VM vm = createFunc(data);
                // Row-major fill: with 3 columns, item 7 lands in column 1, row 2.
                vm.ColumnIndex = i % columnCount;
                vm.RowIndex = i / columnCount;
                newItems.Add(vm);
            }

            foreach (var item in newItems.Where(p => p.ColumnIndex == columnCount - 1))
                item.IsLastColumn = true;
            return newItems;
        }

        public static List<VM> SetColumnContinuous<D, VM>(List<D> items, int itemsPerColumn, Func<D, VM> createFunc, int startColumnIndex = 0, int startRowIndex = 0)
            where VM : ISupportAdaptiveVirtualizingPanelViewModel
        {
            List<VM> newItems = new List<VM>();
            for (int i = 0; i < items.Count; i++)
            {
                // Column-major fill shifted by the start cell: with 4 per column and startRowIndex
                // 2, item 3 gets row 5, which wraps to row 1 of the next column.
                int columnIndex = i / itemsPerColumn + startColumnIndex;
                int rowIndex = i % itemsPerColumn;
                rowIndex += startRowIndex;
                if (rowIndex > (itemsPerColumn - 1))
                {
                    rowIndex -= itemsPerColumn;
                    columnIndex++;
                }
                D data = items[i];
                VM vm = createFunc(data);
                vm.ColumnIndex = columnIndex;
                vm.RowIndex = rowIndex;
                newItems.Add(vm);
            }
            return newItems;
        }
    }
}
