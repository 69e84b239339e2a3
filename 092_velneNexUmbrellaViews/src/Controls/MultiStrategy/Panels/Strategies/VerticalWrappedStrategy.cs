/*
 * Fills columns from top to bottom with fixed-size cells and starts a new column to the right when
 * the next cell would pass the available height. Measure counts columns to report a width. Arrange
 * places each child in an ElementWidth by ElementHeight rectangle, applying its own wrap test to
 * the running height. Changing any of the four sizing properties invalidates the attached panel's
 * measure.
 */
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows;
using velneNex.Umbrella.Views.Controls.MultiStrategy.Panels.Strategies;


namespace velneNex.Umbrella.Views.Controls.MultiStrategy.Panels.Strategies {

    public class VerticalWrappedStrategy : DependencyObject, IPanelStrategy {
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

        public static readonly DependencyProperty TemplateOverrideProperty = DependencyPropertyFactory.Register(
            () => TemplateOverrideProperty, default(DataTemplate));



        private static void InvalidateMeasures(object snd) {
            var s = snd as VerticalWrappedStrategy;
            var p = s._panel;
            if (p == null) {
                return;
            }
            p.InvalidateMeasure();
        }
        

        /// <summary>
        /// The panel reference is kept only so that property changes can invalidate its measure.
        /// </summary>
        public void OnAttached(StrategyBasedPanel panel) {
            _panel = panel;
        }

        public void OnDetached() {
            _panel = null;
        }

        /// <summary>
        /// The reported height is the available height itself. The width is one column plus one
        /// more per wrap, each with its trailing horizontal margin.
        /// </summary>
        public Size Measure(ICollection<UIElement> children, Size availableSize) {
            var height = availableSize.Height;
            var width = 0d;
            var h = 0d;
            // Every child is measured against one column's width and the whole available height,
            // not against ElementHeight.
            var s = new Size(ElementWidth, height);
            if (children.Count > 0) {
                width += ElementWidth + InterElementHorizontalMargin;
            }
            foreach (var c in children) {
                c.Measure(s);
                // With height 330, ElementHeight 100 and a margin of 10, h goes 110, 220, 330. The
                // fourth child fails 330 + 100 <= 330 and opens a second column, so four children
                // measure 2 * 410 = 820 wide at the default width.
                if (h + ElementHeight <= height) {
                    h += ElementHeight + InterElementVerticalMargin;
                } else {
                    width += ElementWidth + InterElementHorizontalMargin;
                    // The child that opened the column already occupies its first slot, so h
                    // restarts at one cell rather than zero.
                    h = ElementHeight + InterElementVerticalMargin;
                }
            }
            return new Size(width, height);
        }

        public Size Arrange(ICollection<UIElement> children, Size finalSize) {
            var height = finalSize.Height;
            double offsetH = 0;
            double offsetW = 0;
            foreach (var c in children) {
                // Children are placed at the fixed cell size, whatever size they asked for in
                // Measure.
                var r = new Rect(offsetW, offsetH, ElementWidth, ElementHeight);
                c.Arrange(r);
                offsetH += ElementHeight + InterElementVerticalMargin;
                // Wraps after placing a child when the next cell would not fit. With the same
                // numbers, the third child leaves offsetH at 330, 430 exceeds 330, and the fourth
                // child starts at x = 410.
                if (offsetH + ElementHeight > height) {
                    offsetH = 0;
                    offsetW += ElementWidth + InterElementHorizontalMargin;
                }
            }
            //Do not forget to add a last column if not all rows were filled in the column
            if (offsetH > 0) {
                // offsetH is 0 right after a wrap, so a column that was filled exactly is not
                // counted twice.
                offsetW += ElementWidth + InterElementHorizontalMargin;
            }
            
            return new Size(offsetW, height);
        }
    }

}
