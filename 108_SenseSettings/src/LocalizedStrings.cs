/*
 * Hands out one shared AppResources object for localized text: every LocalizedStrings instance
 * returns the same static resource set through its property.
 */
namespace SenseSettings
{
    using Microsoft.Phone.Controls;
    using Microsoft.Phone.Shell;
    using System.Windows;
    using System.Windows.Controls;
    using SenseSettingsPRT;

   using Windows.Storage;
   using Windows.Storage.Streams;

    using Windows.ApplicationModel;

    using Nokia.Analytics;

    public class LocalizedStrings
    {
        /// <summary>
        /// Created once per app domain and shared by all LocalizedStrings instances, so none holds
        /// its own copy.
        /// </summary>
        private static SenseSettings.Resources.AppResources _localizedResources = new SenseSettings.Resources.AppResources();

        public SenseSettings.Resources.AppResources LocalizedResources
        {
            get
            {
                return _localizedResources;
            }
        }
    }
}
