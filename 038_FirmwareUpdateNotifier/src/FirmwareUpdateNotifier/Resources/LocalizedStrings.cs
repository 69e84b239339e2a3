using FirmwareUpdateNotifier.Resources;

namespace FirmwareUpdateNotifier.Resources
{
	/// <summary>
	/// Provides access to string resources.
	/// </summary>
	public class LocalizedStrings
	{
		public LocalizedStrings()
		{
		}

		/// <summary>
		/// Static, so every LocalizedStrings instance exposes the same AppResources object.
		/// </summary>
		private static AppResources localizedResources = new AppResources();

		public AppResources LocalizedResources { get { return localizedResources; } }
	}
}
