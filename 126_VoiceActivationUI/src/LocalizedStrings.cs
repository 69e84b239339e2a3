/*
 * Exposes one static AppResources instance through an instance property, so every LocalizedStrings
 * object returns the same resources.
 */
namespace VoiceActivationUI
{
    /// <summary>
    /// Provides access to string resources.
    /// </summary>
    public class LocalizedStrings
    {
        private static VoiceActivationUI.Resources.AppResources _localizedResources = new VoiceActivationUI.Resources.AppResources();

        /// <summary>
        /// Getter only, so callers can read the shared instance but never replace it.
        /// </summary>
        public VoiceActivationUI.Resources.AppResources LocalizedResources { get { return _localizedResources; } }
    }
}
