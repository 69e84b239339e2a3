/*
 * Looks up localized strings by id in the resource file's subtree of the app's main resource map.
 * Text calls LoadReswString, which first asks GetApplicationLanguage for a language name: the
 * current UI culture, unless local settings hold a stored override. The lookup then runs with a
 * resource context limited to that one language. Failures in either step are swallowed, so a
 * missing id or a bad setting gives an empty string rather than an exception.
 */
using Windows.Foundation.Metadata;
using System.Runtime.InteropServices.WindowsRuntime;
using System.Collections.Generic;
using System.Globalization;
using Windows.ApplicationModel.Resources.Core;
using Windows.Storage;

namespace WelveNix
{  
    /// <summary>
    /// Gets string from resource file in WindowsRuntimeComponent.
    /// </summary>
    internal sealed class StringResourceLoader : IStringResources
    {
        /// <summary>
        /// Combined with ResourceFilename, this forms the subtree path "WelveNix/AppResources".
        /// </summary>
        private const string AssemblyName = "WelveNix";
        private const string ResourceFilename = "AppResources";
        /// <summary>
        /// Container and key in local settings whose stored value overrides the UI culture.
        /// </summary>
        private const string SettingsContainerName = "DeviceHubBackgroundTaskSettings";
        private const string ResourceLanguageKey = "ResourceLanguage";

        public string Text(string id)
        {
            string result = LoadReswString(id, ResourceFilename);
            return result;
        }

        /// <summary>
        /// A null candidate or any exception during the lookup returns string.Empty, so callers
        /// never receive null.
        /// </summary>
        string LoadReswString(string id, string reswFile)
        {
            string result = string.Empty;
            // load language setting from local container
            string language = GetApplicationLanguage();

            try
            {
                ResourceContext context = new ResourceContext();
                context.Languages = new List<string>() { language };

                var map = ResourceManager.Current.MainResourceMap.GetSubtree(AssemblyName + "/" + reswFile);

                ResourceCandidate resource = map.GetValue(id, context);

                if (resource != null)
                {
                    result = resource.ValueAsString;
                }
            }
            catch
            {
            }

            return result;
        }

        /// <summary>
        /// Any read error keeps the culture name; a stored value that is not a string becomes null
        /// through the as cast.
        /// </summary>
        private string GetApplicationLanguage()
        {
            string language = CultureInfo.CurrentUICulture.Name;

            try
            {
                // Read content language from local container.
                if (ApplicationData.Current.LocalSettings.Containers.ContainsKey(SettingsContainerName))
                {
                    ApplicationDataContainer backgroundSettingsContainer = ApplicationData.Current.LocalSettings.Containers[SettingsContainerName];

                    if (backgroundSettingsContainer.Values.ContainsKey(ResourceLanguageKey))
                    {
                        language = backgroundSettingsContainer.Values[ResourceLanguageKey] as string;
                    }
                }
            }
            catch
            {

            }
            return language;
        }
    }
}
