using System;
using System.Windows.Navigation;

namespace velneNex.Umbrella.Presentation.Navigation
{
	/// <summary>
	/// A navigation that took place: the frame's arguments, the page reached and the page left.
	/// </summary>
	public class NavigatedToEventArgs<TPage> : EventArgs
	{
		public NavigatedToEventArgs(NavigationEventArgs navigationEventArgs, NavigationMode navigationMode, TPage page, TPage source, NavigationRequest request)
		{
			NavigationEventArgs = navigationEventArgs;
			NavigationMode = navigationMode;
			Page = page;
			Source = source;
			Request = request;
		}

		public NavigationEventArgs NavigationEventArgs { get; private set; }
		public NavigationMode NavigationMode { get; private set; }
		public TPage Page { get; private set; }
		public TPage Source { get; private set; }
		public NavigationRequest Request { get; private set; }
	}
}
