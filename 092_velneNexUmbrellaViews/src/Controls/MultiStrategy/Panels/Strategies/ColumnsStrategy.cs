/*
 * Stacks a panel's children in a single column. Each child gets the full available width, a fixed
 * ElementHeight and an InterElementMargin gap below it. The panel is held from OnAttached until
 * OnDetached so that changes to the two layout properties can invalidate its measure. Measure and
 * Arrange walk the children in the same order with the same step, so the heights they return
 * agree.
 */
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows;
using velneNex.Umbrella.Views.Controls.MultiStrategy.Panels.Strategies;


namespace velneNex.Umbrella.Views.Controls.MultiStrategy.Panels.Strategies {

    public class ColumnsStrategy : DependencyObject, IPanelStrategy {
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

        /// <summary>
        /// Default 100. A change invalidates the attached panel's measure and does nothing while no
        /// panel is attached.
        /// </summary>
        public static readonly DependencyProperty ElementHeightProperty = DependencyPropertyFactory.Register(
            () => ElementHeightProperty, (double)100, (snd, v) => { InvalidateMeasures(snd); });
        
        
        
        /// <summary>
        /// Number of pixels separating 2 elements
        /// </summary>
        [Description("Margin between elements")]
        [Category("Layout")]
        public double InterElementMargin {
            get { return (double)GetValue(InterElementMarginProperty); }
            set { SetValue(InterElementMarginProperty, value); }
        }

        public static readonly DependencyProperty InterElementMarginProperty = DependencyPropertyFactory.Register(
            () => InterElementMarginProperty, (double)10, (snd, v) => { InvalidateMeasures(snd); });        
        



        /// <summary>
        /// Gets or sets the data template for this strategy.
        /// </summary>
        /// <value>The template override.</value>
        public DataTemplate TemplateOverride {
            get { return (DataTemplate)GetValue(TemplateOverrideProperty); }
            set { SetValue(TemplateOverrideProperty, value); }
        }

        /// <summary>
        /// Registered without a callback, so changing the template does not start a new layout pass
        /// from here.
        /// </summary>
        public static readonly DependencyProperty TemplateOverrideProperty = DependencyPropertyFactory.Register(
            () => TemplateOverrideProperty, default(DataTemplate));



        private static void InvalidateMeasures(object snd) {
            var s = snd as ColumnsStrategy;
            var p = s._panel;
            if (p == null) {
                return;
            }
            p.InvalidateMeasure();
        }
        

        /// <summary>
        /// The stored panel is used only to invalidate its measure, and OnDetached clears it so
        /// later property changes are ignored.
        /// </summary>
        public void OnAttached(StrategyBasedPanel panel) {
            _panel = panel;
        }

        public void OnDetached() {
            _panel = null;
        }

        /// <summary>
        /// The returned height counts a margin after every child, the trailing one included: three
        /// children at 100 high with a margin of 10 give 330. The width is passed through
        /// unchanged.
        /// </summary>
        public Size Measure(ICollection<UIElement> children, Size availableSize) {
            var width = availableSize.Width;
            var h = 0d;
            var s = new Size(width, ElementHeight);
            foreach (var c in children) {
                c.Measure(s);
                h += ElementHeight + InterElementMargin;
            }
            return new Size(width, h);
        }

        public Size Arrange(ICollection<UIElement> children, Size finalSize) {
            var width = finalSize.Width;
            double h = 0;
            foreach (var c in children) {
                // Each child starts at the running offset and spans the final width, whatever size
                // it asked for in Measure.
                var r = new Rect(0, h, width, ElementHeight);
                c.Arrange(r);
                // Arrange advances by ElementHeight, the same slot height that Measure counts.
                h += ElementHeight + InterElementMargin;
            }
            return new Size(width, h);
        }
    }

}
