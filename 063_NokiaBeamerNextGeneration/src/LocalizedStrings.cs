using Nokia.Beamer.NextGeneration.L10n;

namespace Nokia.Beamer.NextGeneration
{
	/// <summary>
	/// Provides access to string resources.
	/// </summary>
	public class LocalizedStrings
	{
		/// <summary>
		/// Instance property so bindings can reach the one static resource set shared by every
		/// instance.
		/// </summary>
		private static AppResources _localizedResources = new AppResources();

		public AppResources LocalizedResources { get { return _localizedResources; } }
	}
}
