using Switch2Settings.Resources;
namespace Switch2Settings
{
	/// <summary>
	/// Provides access to string resources.
	/// </summary>
	public class LocalizedStrings
	{
		/// <summary>
		/// One shared AppResources instance serves every LocalizedStrings object, so all bindings
		/// read the same resources.
		/// </summary>
		private static AppResources _localizedResources = new AppResources();

		public AppResources LocalizedResources { get { return _localizedResources; } }
	}
}
