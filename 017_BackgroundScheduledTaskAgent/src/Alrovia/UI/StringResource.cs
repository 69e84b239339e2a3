/*
 * Keeps a static key-to-string table parsed from an XML resource. LoadIsolatedStorageResource
 * first parses the stored copy at a fixed storage path. If that copy is missing or gives no text
 * for "IDS_YES", it falls back to the packaged per-locale file and refreshes the stored copy from
 * it. LoadResource(string) first overwrites the stored copy with the packaged one, and
 * UpdateResource stores and parses bytes the caller supplies.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Windows;
using System.Windows.Controls;
using System.Xml;
using System.Windows.Resources;
using System.IO;
using System.IO.IsolatedStorage;

using Alrovia;
using Alrovia.Foundation.IO;

namespace Alrovia.UI
{
    public class StringResource
    {
        const string _stringResourceFile = "/StringResource.xml";

        /// <summary>
        /// Filled by XmlConfigFileHelper through a ref parameter, and initialized empty so
        /// GetString works before any load.
        /// </summary>
        private static Dictionary<string, string> _stringResourceDict = new Dictionary<string, string>();

        /// <summary>
        /// Returns the stored value for a known key, a fixed error message for an unknown non-empty
        /// key (including before any load), and an empty string for a null or empty key.
        /// </summary>
        public static string GetString(string key)
        {
            string returnString = string.Empty;

            if (!string.IsNullOrEmpty(key) && _stringResourceDict != null && _stringResourceDict.ContainsKey(key))
            {
                returnString = _stringResourceDict[key];
            }
            else if (!string.IsNullOrEmpty(key))
            {
                returnString = "Load string resource failed, please restart the application. (:";
            }
            else
            {
                returnString = string.Empty;
            }

            return returnString;
        }

        public static void LoadIsolatedStorageResource(string localeString)
        {
            byte[] stringResource = null;
            // A null buffer is treated as having no stored copy.
            IsolatedStorageFileEx.LoadBufferFromFile(_stringResourceFile, out stringResource);

            if (stringResource != null)
            {
                LoadResource(stringResource);
            }

            // default return "IDS_YES" is empty, maybe the StringResourceFile is wrong.
            if (null == stringResource || StringResource.GetString("IDS_YES").Length == 0)
            {
                // user Xap file
                XmlResolver resolver = new XmlXapResolver();
                if ( string.IsNullOrEmpty(localeString))
                {
                    // The locale falls back to "en_US" when none is given.
                    localeString = "en_US";
                }
                // e.g. locale "en_US" gives "Assets/cdnResource/StringResource_en_US.xml".
                string sourceUri = string.Format("Assets/cdnResource/StringResource_{0}.xml", localeString);
                // XmlXapResolver resolves the relative URI against the application package.
                Stream stream = (Stream)resolver.GetEntity(new Uri(sourceUri, UriKind.Relative), null, null);
                // If the packaged file is empty, the table is not reloaded and the stored copy is
                // not refreshed.
                if (stream.Length > 0)
                {
                    byte[] stringRes = new byte[stream.Length];
                    stream.Read(stringRes, 0, (int)stream.Length);
                    LoadResource(stringRes);

                    // update to Isolator file
                    IsolatedStorageFileEx.CopyResFile(sourceUri, _stringResourceFile);
                }
            }
        }

        /// <summary>
        /// Copies the packaged file over the stored copy, then reloads through
        /// LoadIsolatedStorageResource, which reads that fresh copy.
        /// </summary>
        public static void LoadResource(string localeString)
        {
            string localeFile = string.Format("Assets/cdnResource/StringResource_{0}.xml", localeString);
            // update to Isolator file
            IsolatedStorageFileEx.CopyResFile(localeFile, _stringResourceFile);

            LoadIsolatedStorageResource(localeString);
        }

        /// <summary>
        /// A null buffer is ignored. The bytes are saved before parsing so that a later
        /// LoadIsolatedStorageResource finds them.
        /// </summary>
        public static void UpdateResource(byte[] data)
        {
            if (data != null)
            {
                IsolatedStorageFileEx.SaveBufferToFile(_stringResourceFile, data);
                LoadResource(data);
            }
        }

        private static void LoadResource(byte[] data)
        {
            if (data != null)
            {
                Stream stream = new MemoryStream(data);

                XmlConfigFileHelper.LoadFromStream(stream, ref _stringResourceDict);
            }
        }
    }
}
