/*
 * Exposes one static AppResources instance through an instance property, so every LocalizedStrings
 * object returns the same localized resources.
 */
namespace Nokia.StandbySettings
{
    public class LocalizedStrings
    {
        private static global::StandbySettings.L10n.Resx.AppResources _localizedResources = new global::StandbySettings.L10n.Resx.AppResources();

        public global::StandbySettings.L10n.Resx.AppResources LocalizedResources { get { return _localizedResources; } }
    }
}
