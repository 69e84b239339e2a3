/*
 * Three view layouts: a list and two grid sizes, with List equal to 0.
 */
using System.Collections.Generic;

namespace velneNex.Umbrella.Views.Controls.MultiStrategy.Panels.Strategies
{
	public enum StrategyView
	{
		List = 0,
		SmallGrid,
		LargeGrid,
	}
}
