using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;

namespace velneNex.Umbrella.Views.Controls.MultiStrategy.Panels.Strategies
{
    /// <summary>
    /// Layout logic that a StrategyBasedPanel delegates to. OnAttached and OnDetached bracket each
    /// attachment, so events hooked in one must be unhooked in the other. Measure must respect the
    /// available size. Arrange returns the space actually used. TemplateOverride may be null.
    /// </summary>
    public interface IPanelStrategy
    {
        /// <summary>
        /// Called when the strategy is attached to a StrategyBasedPanel
        /// Can be used to hook custom Events (ex SelectionChanged)
        /// </summary>
        /// <param name="panel"></param>
        void OnAttached(StrategyBasedPanel panel);
        /// <summary>
        /// Called when the the strategy is Detached from a StrategyPanel
        /// Can be used to unhook custom Events
        /// </summary>
        void OnDetached();

        /// <summary>
        /// Measures the desired size. Note that you have to take into account the available size.
        /// </summary>
        /// <param name="children">The children of the panel</param>
        /// <param name="availableSize">the available size</param>
        /// <returns>The desired size, constrained by the available size.</returns>
        Size Measure(ICollection<UIElement> children, Size availableSize);

        /// <summary>
        /// Arranges the elements inside the given space.
        /// </summary>
        /// <param name="children">the children</param>
        /// <param name="finalSize">the size given to the panel</param>
        /// <returns>The actual size occupied by the panel, uppon arrange.</returns>
        Size Arrange(ICollection<UIElement> children, Size finalSize);

        /// <summary>
        /// An optional DataTemplate for the StrategyBasedPanel to apply when greater in size that it's Size Constraint
        /// Can be used to apply a ScrollViewer for example
        /// </summary>
        DataTemplate TemplateOverride { get; }
    }
}
