/*
 * Answers feature-flag queries from a table that the static constructor loads once from the
 * Features.xml resource. Lookups by enum go through the enum member's name, so each member must
 * match a feature name attribute exactly, including case.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Xml.Linq;

namespace Drive.Utils
{
    public static class FeatureSwitcher
    {
        static readonly string FEATURES_FILE = "/Drive;component/Assets/Extras/Features.xml";
        static Dictionary<string, bool> features = null;

        static FeatureSwitcher()
        {
            PopulateFeatures();
        }

        public static bool IsEnabled(string featureName)
        {
            // Unknown names read as disabled rather than throwing.
            return features.ContainsKey(featureName) && features[featureName];
        }

        public static bool IsEnabled(Feature feature)
        {
            return IsEnabled(feature.ToString());
        }

        public static void SetEnabled(Feature feature, bool isEnabled)
        {
            // Changes the in-memory table only; the resource file is not written, so the value
            // lasts only for the process.
            features[feature.ToString()] = isEnabled;
        }

        private static void PopulateFeatures()
        {
            features = new Dictionary<string, bool>();

            var doc = XDocument.Load(Application.GetResourceStream(new Uri(FEATURES_FILE, UriKind.Relative)).Stream);
            IEnumerable<XElement> featureItems = doc.Descendants("feature");
            foreach (XElement item in featureItems)
            {
                // Each feature element needs both attributes. A missing enabled attribute makes
                // the bool cast throw and a repeated name makes Add throw, and either failure in
                // the static constructor makes the whole class unusable.
                string name = (string)item.Attribute("name");
                bool enabled = (bool)item.Attribute("enabled");
                features.Add(name, enabled);

            }
        }

        public enum Feature
        {
            OfflineMode,
            SpeedLimitWarner,
            TTS,
            FullRouteSettings,
            WriteLogOnCrash,
            PossibilityToUpgrade,
            Landmarks,
            Credits,
            RouteSettingsInSettings,
            SpeedlimitAdvancedDashoboard,
            PoiCategories,
            MemoryLogging,
            RegionalLicense,
            BatteryIcon,
            DisableShowRouteButton,
            AllowPartiallyNavigation,
            InAppPurchasing,
            MyCarLocation
        }
    }
}
