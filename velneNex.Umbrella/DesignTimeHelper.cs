using System.Windows;

namespace velneNex.Umbrella
{
	/// <summary>
	/// Where the code runs: never in a designer here, and whether on the UI thread.
	/// </summary>
	public static class DesignTimeHelper
	{
		public static bool IsInDesignTool
		{
			get { return System.ComponentModel.DesignerProperties.IsInDesignTool; }
		}

		public static bool HasDispatcherAccess
		{
			get { return Deployment.Current.Dispatcher.CheckAccess(); }
		}
	}
}
