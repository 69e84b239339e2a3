/*
 * Fills rows from left to right with fixed-size cells and starts a new row below when the next
 * cell would pass the available width. Measure counts rows to report a height. Arrange places each
 * child in an ElementWidth by ElementHeight rectangle, applying its own wrap test to the running
 * row width. Changing any of the four sizing properties invalidates the attached panel's measure,
 * and nothing happens while no panel is attached.
 */
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows;
using velneNex.Umbrella.Views.Controls.MultiStrategy.Panels.Strategies;


namespace velneNex.Umbrella.Views.Controls.MultiStrategy.Panels.Strategies {

    public class WrappedStrategy : DependencyObject, IPanelStrategy {
        private StrategyBasedPanel _panel;

        /// <summary>
        /// Height of each element
        /// </summary>
        [Description("Height of an element")]
        [Category("Layout")]
        public double ElementHeight {
            get { return (double)GetValue(ElementHeightProperty); }
            set { SetValue(ElementHeightProperty, value); }
        }

        public static readonly DependencyProperty ElementHeightProperty = DependencyPropertyFactory.Register(
            () => ElementHeightProperty, (double)100, (snd, v) => { InvalidateMeasures(snd); });
        
        
        

        /// <summary>
        /// Width of each element
        /// </summary>
        [Description("Width of an element")]
        [Category("Layout")]
        public double ElementWidth {
            get { return (double)GetValue(ElementWidthProperty); }
            set { SetValue(ElementWidthProperty, value); }
        }

        public static readonly DependencyProperty ElementWidthProperty = DependencyPropertyFactory.Register(
            () => ElementWidthProperty, (double)400, (snd, v) => { InvalidateMeasures(snd); });
        
        
        

        /// <summary>
        /// Number of pixels separating 2 elements
        /// </summary>
        [Description("Margin between elements")]
        [Category("Layout")]
        public double InterElementVerticalMargin {
            get { return (double)GetValue(InterElementVerticalMarginProperty); }
            set { SetValue(InterElementVerticalMarginProperty, value); }
        }

        public static readonly DependencyProperty InterElementVerticalMarginProperty = DependencyPropertyFactory.Register(
            () => InterElementVerticalMarginProperty, (double)10, (snd, v) => { InvalidateMeasures(snd); });        
        
        
        


        /// <summary>
        /// Number of pixels separating 2 elements
        /// </summary>
        [Description("Margin between elements")]
        [Category("Layout")]
        public double InterElementHorizontalMargin {
            get { return (double)GetValue(InterElementHorizontalMarginProperty); }
            set { SetValue(InterElementHorizontalMarginProperty, value); }
        }

        public static readonly DependencyProperty InterElementHorizontalMarginProperty = DependencyPropertyFactory.Register(
            () => InterElementHorizontalMarginProperty, (double)10, (snd, v) => { InvalidateMeasures(snd); });        
        
        
        


        /// <summary>
        /// Gets or sets the data template for this strategy.
        /// </summary>
        /// <value>The template override.</value>
        public DataTemplate TemplateOverride {
            get { return (DataTemplate)GetValue(TemplateOverrideProperty); }
            set { SetValue(TemplateOverrideProperty, value); }
        }

        /// <summary>
        /// No change callback is registered, so swapping the template does not invalidate the
        /// layout.
        /// </summary>
        public static readonly DependencyProperty TemplateOverrideProperty = DependencyPropertyFactory.Register(
            () => TemplateOverrideProperty, default(DataTemplate));


        private static void InvalidateMeasures(object snd) {
            var s = snd as WrappedStrategy;
            var p = s._panel;
            if (p == null) {
                return;
            }
            p.InvalidateMeasure();
        }

        /// <summary>
        /// Keeps the panel only to invalidate its measure on property changes, and OnDetached
        /// clears it.
        /// </summary>
        public void OnAttached(StrategyBasedPanel panel) {
            _panel = panel;
        }

        public void OnDetached() {
            _panel = null;
        }

        /// <summary>
        /// The reported width is the available width unchanged. The height is one row plus one more
        /// per wrap, each with a trailing vertical margin.
        /// </summary>
        public Size Measure(ICollection<UIElement> children, Size availableSize) {
            var width = availableSize.Width;
            var w = 0d;
            var height = 0d;
            // Each child is measured with the full available width and one row's height.
            var s = new Size(width, ElementHeight);
            if (children.Count > 0) {
                height += ElementHeight + InterElementVerticalMargin;
            }
            foreach (var c in children) {
                c.Measure(s);
                // With width 830, the default ElementWidth of 400 and a margin of 10, w goes 410
                // then 820. The third child fails 820 + 400 <= 830, so three children measure 2 *
                // 110 = 220 high at the default height.
                if (w + ElementWidth <= width) {
                    w += ElementWidth + InterElementHorizontalMargin;
                } else {
                    // The wrapping child takes the first slot of the new row, so w restarts at one
                    // cell, not zero.
                    w = ElementWidth + InterElementHorizontalMargin;
                    height += ElementHeight + InterElementVerticalMargin;
                }
            }
            return new Size(width, height);
        }

        public Size Arrange(ICollection<UIElement> children, Size finalSize) {
            var width = finalSize.Width;
            double offsetW = 0;
            double offsetH = 0;
            foreach (var c in children) {
                // Every child gets the fixed cell size, regardless of the size it asked for.
                var r = new Rect(offsetW, offsetH, ElementWidth, ElementHeight);
                c.Arrange(r);
                offsetW += ElementWidth + InterElementHorizontalMargin;
                // Wraps after a placement when the next cell would overflow. With the same
                // numbers, the second child leaves offsetW at 820, 1220 exceeds 830, and the third
                // child starts at (0, 110).
                if (offsetW + ElementWidth > width) {
                    offsetW = 0;
                    offsetH += ElementHeight + InterElementVerticalMargin;
                }
            }
            //Do not forget to add a last row if not all elements were filled in the row
            if (offsetW > 0) {
                // offsetW is 0 right after a wrap, so a row that was filled exactly is not counted
                // twice. The example ends at 220.
                offsetH += ElementHeight + InterElementVerticalMargin;
            }
            return new Size(width, offsetH);
        }
    }

}
