using System.IO.IsolatedStorage;
using DisplaySettingsLibrary;

namespace TouchDisplaySettings
{
    /// <summary>
    /// The brightness levels as the display first had them, kept in the app's settings so that a reset can bring
    /// them back.
    /// </summary>
    internal static class IsolatedStorage
    {
        private const string DEFAULT_BRIGHTNESS_KEY = "DefaultBrightness_";

        private static readonly DisplaySettingsFeature[] BrightnessFeatures =
        {
            DisplaySettingsFeature.BrightnessManualHigh,
            DisplaySettingsFeature.BrightnessManualMedium,
            DisplaySettingsFeature.BrightnessManualLow,
            DisplaySettingsFeature.BrightnessProfileDark,
            DisplaySettingsFeature.BrightnessProfileNormal,
            DisplaySettingsFeature.BrightnessProfileBright,
            DisplaySettingsFeature.BrightnessPowerSavingAutoBrightnessDarkMax
        };

        /// <summary>
        /// Stores each level's current value the first time only; later calls keep the first ones.
        /// </summary>
        internal static void StoreDefaultBrightnessValues()
        {
            IsolatedStorageSettings settings = IsolatedStorageSettings.ApplicationSettings;

            foreach (DisplaySettingsFeature feature in BrightnessFeatures)
            {
                if (!settings.Contains(DEFAULT_BRIGHTNESS_KEY + feature))
                {
                    settings.Add(DEFAULT_BRIGHTNESS_KEY + feature, App.DisplaySettingsClient.GetFeatureValue(feature));
                }
            }

            settings.Save();
        }

        /// <summary>
        /// The stored default of a level; before any is stored, the level's current value.
        /// </summary>
        internal static int GetDefaultBrightnessValue(DisplaySettingsFeature feature)
        {
            int value;

            if (IsolatedStorageSettings.ApplicationSettings.TryGetValue(DEFAULT_BRIGHTNESS_KEY + feature, out value))
            {
                return value;
            }

            return App.DisplaySettingsClient.GetFeatureValue(feature);
        }
    }
}
