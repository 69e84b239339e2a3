/*
 * Central lookup for localized strings, built on two lazily created ResourceManagers: one over the
 * app resources and one over the error resources. Both are read with the shared Culture value.
 * Error titles and messages are looked up by key and fall back to a default entry when the key has
 * no text, so callers always get either the specific string or the generic one.
 */
using System;
using System.Globalization;
using System.Resources;

namespace FamilyMap
{
    /// <summary>
    /// Strongly-typed and parameterized string resources.
    /// </summary>
    public class R
    {
        /// <summary>
        /// Created on first access through ResourceManager and then reused for every lookup.
        /// </summary>
        static System.Resources.ResourceManager resManager;
        static System.Resources.ResourceManager errorManager;
        /// <summary>
        /// Stays null until Culture is set; ResourceManager.GetString then uses the current UI
        /// culture.
        /// </summary>
        static System.Globalization.CultureInfo resourceCulture;
     
        /// <summary>
        ///   Gets or sets the culture used for resource lookups.
        /// </summary>
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        public static global::System.Globalization.CultureInfo Culture
        {
            get { return resourceCulture; }
            set { resourceCulture = value;}
        }

        /// <summary>
        ///   Returns the cached ResourceManager instance used by this class.
        /// </summary>
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        public static global::System.Resources.ResourceManager ResourceManager
        {
            get
            {
                if (object.ReferenceEquals(resManager, null))
                {
                    // The base name and assembly must match the compiled AppResources resource. A
                    // mismatch shows up as a MissingManifestResourceException on the first
                    // GetString call.
                    global::System.Resources.ResourceManager temp = new global::System.Resources.ResourceManager("FamilyMap.Resources.AppResources", typeof(FamilyMap.Resources.AppResources).Assembly);
                    resManager = temp;
                }
                return resManager;
            }
        }

        #region Properties

        public static string GetResourceString(String key)
        {
            // Returns null when the key is absent, because no fallback is applied here, unlike in
            // the error getters.
            return ResourceManager.GetString(key, resourceCulture);
        }

        #endregion

        #region Error Code Resources

        /// <summary>
        ///   Returns the cached ResourceManager instance used by this class.
        /// </summary>
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        internal static global::System.Resources.ResourceManager ErrorResourceManager
        {
            get
            {
                if (object.ReferenceEquals(errorManager, null))
                {
                    global::System.Resources.ResourceManager temp = new global::System.Resources.ResourceManager("FamilyMap.Resources.Errors", typeof(FamilyMap.Resources.Errors).Assembly);
                    errorManager = temp;
                }
                return errorManager;
            }
        }

        public static String GetErrorTitle(String key)
        {
            //The underscore is replaced with $ otherwise the resx file is generating some Designer code issues. 
            String localizedKey = key.Replace("$", "_");
            // For example, the key "A$B_Title" is looked up as "A_B_Title".
            String title = ErrorResourceManager.GetString(localizedKey, resourceCulture);

            // A missing key and an empty entry both fall back to the DefaultTitle entry.
            if (string.IsNullOrEmpty(title))
            {
                title = ErrorResourceManager.GetString("DefaultTitle", resourceCulture);
            }

            return title;
        }

        public static String GetErrorContent(String key)
        {
            //The underscore is replaced with $ otherwise the resx file is generating some Designer code issues. 
            String localizedKey = key.Replace("$", "_");

            String text = ErrorResourceManager.GetString(localizedKey, resourceCulture);

            if (string.IsNullOrEmpty(text))
            {
                // Uses the same fallback as the title, with the DefaultMessage entry. IXNOTIAUtils
                // compares its text against this entry to tell when a code had no message of its
                // own.
                text = ErrorResourceManager.GetString("DefaultMessage", resourceCulture);
            }

            return text;
        }

        #endregion
    }
}
