/*
 * Lays out its children by handing measure and arrange to a replaceable strategy object held in
 * the Strategy dependency property. Changes to that property, seen through a static observer,
 * detach the old strategy, attach the new one to this panel and invalidate measure. Layout returns
 * an empty size without calling the strategy when none is set, the width is zero, the panel is
 * collapsed or it has no children.
 */
using System;
using System.Reactive.Linq;
using System.Windows;
using System.Windows.Automation;
using System.Windows.Automation.Peers;
using System.Windows.Controls;
using velneNex.Umbrella.Presentation;

namespace velneNex.Umbrella.Views.Controls.MultiStrategy.Panels.Strategies
{
    public class StrategyBasedPanel : Panel
	{
		private static readonly DependencyPropertyObserver<IPanelStrategy> _StrategyObserver = new DependencyPropertyObserver<IPanelStrategy>();

        public StrategyBasedPanel()
		{
			// The old strategy is detached before the new one attaches, and measure is invalidated
			// last, so the next layout pass uses the attached strategy.
			_StrategyObserver.ForObject(this)
				.Do(evt =>
				{
					if (evt.OldValue != null)
					{
						evt.OldValue.OnDetached();
					}
				})
				.Do(evt =>
				{
					if (evt.NewValue != null)
					{
						evt.NewValue.OnAttached(this);
					}
				})
				.Subscribe(_ => InvalidateMeasure());
		}

		public IPanelStrategy Strategy
		{
			get { return (IPanelStrategy)GetValue(StrategyProperty); }
			set { SetValue(StrategyProperty, value); }
		}

		public static readonly DependencyProperty StrategyProperty = DependencyPropertyFactory.Register(() => StrategyProperty, default(IPanelStrategy), _StrategyObserver);

		protected override Size MeasureOverride(Size availableSize)
		{
			if (
				Strategy == null
				|| availableSize.Width == 0
				|| Visibility == Visibility.Collapsed
				|| Children.Count == 0
				)
			{
				return Size.Empty;
			}

			return Strategy.Measure(Children, availableSize);
		}

		protected override Size ArrangeOverride(Size finalSize)
		{
			if (
				Strategy == null
				|| finalSize.Width == 0
				|| Visibility == Visibility.Collapsed
				|| Children.Count == 0
				)
			{
				return Size.Empty;
			}

			return Strategy.Arrange(Children, finalSize);
        }
	}
}
