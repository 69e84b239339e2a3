using Nokia.FUELib.L10n.Resx;

namespace Nokia.FUE
{
	/// <summary>
	/// Class that provides access to localized resources.
	/// </summary>
	public class LocalizedFUEStrings
    {
		/// <summary>
		/// Constructor.
		/// </summary>
        public LocalizedFUEStrings()
        {
        }
		
		/// <summary>
		/// Localized FUE resources entry point.
		/// </summary>
        static AppResources localizedFUEResources = new AppResources();

		/// <summary>
		/// Localized FUE resources.
		/// </summary>
        public AppResources LocalizedFUEResources
        {
            // Every instance returns the same static AppResources object, whose string properties
            // are themselves static.
            get { return localizedFUEResources; }
        }
    }
}
