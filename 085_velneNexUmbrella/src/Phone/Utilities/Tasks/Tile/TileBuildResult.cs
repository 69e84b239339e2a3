/*
 * Holds the action chosen for a tile build and the UI element to use as its view.
 */
using System;
using System.Windows;

namespace velneNex.Umbrella.Phone.Utilities.Tasks.Tile
{
	public class TileBuildResult
	{
		public TileBuildAction Action { get; set; }
		public FrameworkElement View { get; set; }
	}
}
