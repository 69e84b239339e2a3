using System.Windows;
using System.Windows.Controls;
using System.Windows.Ink;
using System.Windows.Media.Animation;
using Microsoft.Phone.Controls;
using telneLia; 
using telneLia.Resources;

namespace telneLia
{
    /// <summary>
    /// The purpose of this class is to Localize the strings.
    /// </summary>
    public class LocalizedStrings
    {
        /// <summary>
        /// One static AppResources instance is shared by every LocalizedStrings object, so every
        /// binding reads the same resources.
        /// </summary>
        private static telneLia.Resources.AppResources _localizedResources = new telneLia.Resources.AppResources();

        public telneLia.Resources.AppResources LocalizedResources { get { return _localizedResources; } }
    }
}
