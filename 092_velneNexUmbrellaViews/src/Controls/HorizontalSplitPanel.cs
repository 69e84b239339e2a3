/*
 * Lays its children out in one row of equal-width slots. Measure gives every child an equal share
 * of the width and the full height, then reports the tallest child's height. Arrange places the
 * slots left to right. When the panel isn't stretched, it narrows the slots to the widest child
 * and shifts them according to HorizontalAlignment.
 */
using System.Windows;
using System.Windows.Controls;
using velneNex.Umbrella.Extensions;
using System.Linq;

namespace velneNex.Umbrella.Views.Controls
{
    public class HorizontalSplitPanel : Panel
    {
        protected override System.Windows.Size MeasureOverride(System.Windows.Size availableSize)
        {
            if (Children.Count == 0) {
                return new Size(0, 0);
            }

            Size itemSize = new Size(availableSize.Width / Children.Count, availableSize.Height);
            double width = availableSize.Width;
            // Each child is measured before its DesiredSize is read. For example, with 300
            // available and three children, each is offered 100.
            double height = Children.Cast<UIElement>()
                .Do(item =>
                    {
                        item.Measure(itemSize);
                    })
                .Max(item => item.DesiredSize.Height);

            // Without a width limit, the panel asks for enough room to give every slot the widest
            // child's width.
            if (double.IsInfinity(width))
            {
                width = Children.Cast<UIElement>().Max(item => item.DesiredSize.Width) * Children.Count;
            }

            return new Size(width, height);
        }

        protected override System.Windows.Size ArrangeOverride(System.Windows.Size finalSize)
        {
            if (Children.Count == 0)
            {
                return new Size(0, 0);
            }
            
            double itemWidth = finalSize.Width / Children.Count;
            double offset = 0;
            if (HorizontalAlignment != HorizontalAlignment.Stretch)
            {
                // Example: 600 wide with three children, the widest 120. Slots become min(200,
                // 120) = 120, and Center puts the first slot at (600 - 360) / 2 = 120.
                itemWidth = System.Math.Min(itemWidth, Children.Cast<UIElement>().Max(i => i.DesiredSize.Width));
            }

            switch (HorizontalAlignment)
            {
                case HorizontalAlignment.Left:
                    break;
                case HorizontalAlignment.Center:
                    offset = (finalSize.Width - (itemWidth * Children.Count)) / 2;
                    break;
                case HorizontalAlignment.Right:
                    offset = finalSize.Width - (itemWidth * Children.Count);
                    break;
            }

            for (int i = 0; i < Children.Count; i++)
            {
                UIElement child = Children[i];
                child.Arrange(new Rect(new Point(i * itemWidth + offset, 0), new Size(itemWidth, finalSize.Height)));
            }

            return finalSize;
        }
    }
}
