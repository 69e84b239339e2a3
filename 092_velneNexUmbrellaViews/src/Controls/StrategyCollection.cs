/*
 * An observable list of panel strategies that adds no members of its own.
 */
using System.Collections.ObjectModel;
using velneNex.Umbrella.Views.Controls.MultiStrategy.Panels.Strategies;

namespace velneNex.Umbrella.Views.Controls
{
    public class StrategyCollection : ObservableCollection<IPanelStrategy>
    {
    }
}
