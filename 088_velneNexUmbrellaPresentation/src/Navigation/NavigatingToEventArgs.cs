using System;
using System.Windows.Navigation;

namespace velneNex.Umbrella.Presentation.Navigation
{
	/// <summary>
	/// A navigation about to take place: the frame's arguments, the page left and the page asked.
	/// </summary>
	public class NavigatingToEventArgs<TPage> : EventArgs
	{
		public NavigatingToEventArgs(NavigatingCancelEventArgs navigatingEventArgs, TPage source, TPage page)
		{
			NavigatingEventArgs = navigatingEventArgs;
			Source = source;
			Page = page;
		}

		public NavigatingCancelEventArgs NavigatingEventArgs { get; private set; }
		public TPage Source { get; private set; }
		public TPage Page { get; private set; }
	}
}
