/*
 * Keeps a SquaresStrategy as the panel's Strategy and mirrors three layout values onto it, so they
 * can be set on the panel itself. The constructor installs a new SquaresStrategy and copies the
 * values across. After that, a change to any of the three properties runs CopyValuesToInner, which
 * copies all three again. The strategy's own callbacks then invalidate the panel's measure once a
 * panel is attached. The panel's properties win: a value set directly on the inner strategy is
 * overwritten by the next change made here.
 */
using System;
using System.ComponentModel;
using System.Windows;
using velneNex.Umbrella.Extensions;
using velneNex.Umbrella.Views.Controls.MultiStrategy.Panels.Strategies;

namespace velneNex.Umbrella.Views.Controls.MultiStrategy.Panels {
    public class SquaresWrappingPanel : StrategyBasedPanel {
        
        /// <summary>
        /// Number of elements to used to size the featured element
        /// </summary>
        [Description("Number of elements to used to size the featured element (the first one)")]
        [Category("Layout")]
        public double ElementSize {
            get { return (double)GetValue(ElementSizeProperty); }
            set { SetValue(ElementSizeProperty, value); }
        }
        
        /// <summary>
        /// Side length of each square cell, default 95. The change callback pushes every layout
        /// value into the strategy, not only this one.
        /// </summary>
        public static readonly DependencyProperty ElementSizeProperty = DependencyPropertyFactory.Register(
            () => ElementSizeProperty, (double)95, (snd, v) => { CopyValuesToInner(snd); });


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
            () => InterElementMarginProperty, (double)10, (snd, v) => { CopyValuesToInner(snd); });        
        
        
        /// <summary>
        /// Size of the featured element when 1 element out of
        /// </summary>
        [Description("Squared size of an element")]
        [Category("Layout")]
        public int FeaturedSize {
            get { return (int)GetValue(FeaturedSizeProperty); }
            set { SetValue(FeaturedSizeProperty, value); }
        }

        /// <summary>
        /// Number of cells along each side of the first child, default 1. The strategy may shrink
        /// it further to fit the width and height.
        /// </summary>
        public static readonly DependencyProperty FeaturedSizeProperty = DependencyPropertyFactory.Register(
            () => FeaturedSizeProperty, (int)1, (snd, v) => { CopyValuesToInner(snd); });        
        
        
        


        public SquaresWrappingPanel() {
            this.Strategy = new SquaresStrategy();
            // The copy is done here as well, so the strategy starts from this panel's current
            // values.
            CopyValuesToInner(this);
        }
        
        private static void CopyValuesToInner(object snd) {
            var p = snd as SquaresWrappingPanel;
            var si = p.Strategy as SquaresStrategy;
            // If Strategy has been replaced by any other type, the next property change fails
            // here, because the panel's values have nowhere to go.
            if (si == null) {
                throw new Exception("The inner strategy has been changed.  Use the directly the StrategyBasedPanel if you want to change it.");
            }
            si.ElementSize = p.ElementSize;
            si.InterElementMargin = p.InterElementMargin;
            si.FeaturedSize = p.FeaturedSize;
        }
        

    }
}
