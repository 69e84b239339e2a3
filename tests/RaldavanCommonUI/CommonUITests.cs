using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using Raldavan.Common.UI;
using Raldavan.Common.UI.Virtualization;
using Xunit;

namespace Tests.RaldavanCommonUI
{
    public class CommonUITests
    {
        [Fact]
        public void Panel_GivesContainersOnlyToItemsNearTheOffset_AndReusesThemWhenScrolled()
        {
            var root = new Grid();
            root.SetActualSize(480, 800);
            new Application { RootVisual = root };
            List<Item> items = Enumerable.Range(0, 21).Select(i => new Item { Position = i * 200 }).ToList();
            var panel = new TilePanel { ItemsSource = items };
            root.Children.Add(panel);
            panel.RaiseLoaded();

            // One window behind and two and a half ahead of offset 0 (480 wide): positions 0..1200.
            Assert.Equal(Enumerable.Range(0, 7).Select(i => i * 200.0), panel.ActiveItems.Keys.Select(k => k.Position).OrderBy(p => p));
            Assert.Equal(1200, panel.ActiveItems[items[6]].VirtualizedControl.GetOrCreateCompositeTransform().TranslateX);
            Tile first = (Tile)panel.ActiveItems[items[0]];

            panel.Offset = 1000;
            Assert.Equal(Enumerable.Range(2, 10).Select(i => i * 200.0), panel.ActiveItems.Keys.Select(k => k.Position).OrderBy(p => p));
            Assert.Equal(10, panel.Children.Count);
            Assert.Contains(first, panel.ActiveItems.Values);
            Assert.True(((Item)first.VirtualizedControl.DataContext).Position >= 1400);

            // A move under half a window does not redraw; a new source drops the items it no longer has.
            panel.Offset = 1100;
            Assert.Equal(10, panel.ActiveItems.Count);
            FrameworkElement dropped = panel.ActiveItems[items[5]].VirtualizedControl;
            panel.ItemsSource = items.Where(i => i.Position != 1000).ToList();
            Assert.False(panel.ActiveItems.ContainsKey(items[5]));
            Assert.Null(dropped.DataContext);
            Assert.Equal(-5000, dropped.GetOrCreateCompositeTransform().TranslateX);
        }

        [Fact]
        public void Panel_IsAsLongAsItsItems()
        {
            var panel = new TilePanel { ItemsSource = Enumerable.Range(0, 3).Select(i => new Item { Position = i * 200 }).ToList() };
            Assert.Equal(600, panel.Width);
        }

        [Fact]
        public void Arranging_FillsRowsAcrossColumns_OrColumnsDownRows()
        {
            var rows = ItemArrangeHelper.SetRowContinuous(Enumerable.Range(0, 10).ToList(), false, 3, i => new Cell(), null, null);
            Assert.Equal(new[] { 0, 1, 2, 3, 0, 1 }, rows.Take(6).Select(c => c.ColumnIndex));
            Assert.Equal(2, rows[9].RowIndex);
            Assert.Equal(new[] { 3, 7 }, rows.Select((c, i) => c.IsLastColumn ? i : -1).Where(i => i >= 0));
            Assert.Equal(6, ItemArrangeHelper.SetRowContinuous(Enumerable.Range(0, 10).ToList(), true, 3, i => new Cell(), null, 2).Count);
            Assert.DoesNotContain(ItemArrangeHelper.SetRowContinuous(Enumerable.Range(0, 2).ToList(), false, 3, i => new Cell(), 4, null), c => c.IsLastColumn);

            var columns = ItemArrangeHelper.SetColumnContinuous(Enumerable.Range(0, 4).ToList(), 3, i => new Cell(), 1, 2);
            Assert.Equal(new[] { "1,2", "2,0", "2,1", "2,2" }, columns.Select(c => c.ColumnIndex + "," + c.RowIndex));
        }

        [Fact]
        public async Task ElementHelpers_FindNamedChildren_WaitForEvents_AndClip()
        {
            var inner = new TextBlock { Name = "label" };
            var tree = new Grid { Children = { new TextBlock { Name = "other" }, new Border { Child = inner } } };
            Assert.Same(inner, FrameworkElementExtensions.FindControlByType<TextBlock>(tree, "label"));
            Assert.Equal("other", FrameworkElementExtensions.FindControlByType<TextBlock>(tree).Name);
            Assert.Null(FrameworkElementExtensions.FindControlByType<Button>(tree));
            Assert.Equal(new DependencyObject[] { tree.Children[0], tree.Children[1] }, new VisualTreeAdapter(tree).Children());
            Assert.Same(tree.Children[1], new VisualTreeAdapter(inner).Parent);

            Task loaded = tree.WaitForloadedAsync();
            Task sized = tree.WaitForSizeChangedAsync();
            Assert.False(loaded.IsCompleted);
            tree.RaiseLoaded();
            tree.SetActualSize(100, 50);
            await Task.WhenAll(loaded, sized).WaitAsync(TimeSpan.FromSeconds(5));

            tree.GetOrCreateClipTransform().TranslateY = 7;
            tree.CreateClip(new Rect(0, 0, 100, 20));
            var clip = (RectangleGeometry)tree.Clip;
            Assert.Equal(new Rect(0, 0, 100, 20), clip.Rect);
            Assert.Equal(7, ((CompositeTransform)clip.Transform).TranslateY);
        }

        [Fact]
        public void ItemPositions_AreEqualByCoordinates()
        {
            Assert.Equal(new VirtualizingPanelItemPosition(1, 2), new VirtualizingPanelItemPosition(1, 2));
            Assert.NotEqual(new VirtualizingPanelItemPosition(1, 2), new VirtualizingPanelItemPosition(2, 1));
            Assert.False(new VirtualizingPanelItemPosition(double.NaN, 0).Equals(new VirtualizingPanelItemPosition(double.NaN, 0)));
        }

        private sealed class Item : ISupportVirtualizingPanelViewModel
        {
            public double Position { get; set; }
            public Type ContainerType { get; set; } = typeof(Tile);
            public bool SkipVirtualization { get; set; }
            public double? CalculatedSize { get; set; }
            public double StaticSize { get { return 200; } }
        }

        private sealed class Cell : ISupportAdaptiveVirtualizingPanelViewModel
        {
            public int RowIndex { get; set; }
            public int ColumnIndex { get; set; }
            public bool IsLastColumn { get; set; }
            public double Position { get; set; }
            public Type ContainerType { get; set; }
            public bool SkipVirtualization { get; set; }
            public double? CalculatedSize { get; set; }
            public double StaticSize { get { return 0; } }
        }

        private sealed class Tile : ISupportVirtualizationControl
        {
            private readonly Border border = new Border();
            public FrameworkElement VirtualizedControl { get { return border; } }
            public void SetData(object data) { border.DataContext = data; }
        }

        private sealed class TilePanel : VirtualizingPanel<Item>
        {
            protected override void CreateContainers()
            {
                base.CreateContainers();
                controlPool.Add(typeof(Tile), new List<ISupportVirtualizationControl>());
            }
        }
    }
}
