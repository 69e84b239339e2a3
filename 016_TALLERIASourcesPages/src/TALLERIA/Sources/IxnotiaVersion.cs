/*
 * Builds a display version from a resource text and the third and fourth parts of the Version
 * attribute in the app manifest. That version is compared, as a number, with the value last saved
 * in preferences and with an upgrade version from the configuration parameters. The string is
 * fixed once, in the constructor. The int forms strip the dots, and saveVersion stores that
 * dotless form under the same key that getSavedIxnotiaVersion reads. Failed reads are logged and
 * fall back to 0.
 */
namespace TALLERIA.Sources
{
    using System;
    using System.IO.IsolatedStorage;
    using System.Windows;
    using com.tortatra.app;
    using com.tortatra.basis;
    using com.tortatra.service.phonebackupClient;
    using com.tortatra.phonebackupClient;
    using System.Xml.Linq;
    using IXNOTIAAppResources;

    class IxnotiaVersion
    {
        private const string DEFAULT_VERSION = "0";

        private IPhonebackupClient _client;
        private App _app;
        private string _textRessourceVersion;
        private string _appVersion;
        private string _ixnotiaVersion;
        private string TAG = "IxnotiaVersion";

        public IxnotiaVersion(IPhonebackupClient a_Client, App a_App)
        {
            _app = a_App;
            _client = a_Client;
            string majorVersion = null;
            string minorVersion = null;

            _textRessourceVersion = TextResources.IXNOTIAVersionText;

            XDocument appManifest = XDocument.Load(System.Xml.XmlReader.Create("WMAppManifest.xml", new System.Xml.XmlReaderSettings { XmlResolver = new System.Xml.XmlXapResolver() }));
            _appVersion = appManifest.Root.Element("App").Attribute("Version").Value;

            string[] versions = _appVersion.Split('.');
            // With fewer than four parts, major and minor stay null, and concatenation treats them
            // as empty, leaving the resource text followed by a lone dot.
            if (versions != null && versions.Length >= 4)
            {
                majorVersion = versions[2];
                minorVersion = versions[3];
            }

            _ixnotiaVersion = _textRessourceVersion + majorVersion + "." + minorVersion;
        }

        public string getStringIxnotiaVersion()
        {
            return _ixnotiaVersion;
        }

        public int getIntIxnotiaVersion()
        {
            // Convert.ToInt32 throws FormatException if the text left after removing the dots is
            // not a valid integer. This method has no fallback to the default.
            return Convert.ToInt32(_ixnotiaVersion.Replace(".", ""));
        }

        public int getSavedIxnotiaVersion()
        {
            try
            {
                // The stored value has no dots, so it can be compared directly with
                // getIntIxnotiaVersion.
                return Convert.ToInt32(PhonebackupSyncCoreServices.getPreference(_client, "clientVersion", DEFAULT_VERSION));
            }
            catch (Exception e)
            {
                Log.e(TAG + "getSavedIxnotiaVersion : " + e.Message);
            }

            // Return default value
            return Convert.ToInt32(DEFAULT_VERSION);
        }

        public int getVersionInconfigurationParameter()
        {
            try
            {
                // The stored parameter is compared with the dotless int from getIntIxnotiaVersion,
                // so it must be held in that same form.
                return Convert.ToInt32(PhonebackupSyncCoreServices.getConfigurationParameter(_client, ConfigurationParameterKeys.UPGRADE_VERSION_FOR_IXNOTIA, DEFAULT_VERSION));
            }
            catch (Exception e)
            {
                Log.e(TAG + "getSavedIxnotiaVersion : " + e.Message);
            }
            
            // Return default value
            return Convert.ToInt32(DEFAULT_VERSION);
        }

        public void saveVersion()
        {
            try
            {
                // The value is stored without dots, in the same form that getSavedIxnotiaVersion
                // parses.
                PhonebackupSyncCoreServices.setPreference(_client, "clientVersion", _ixnotiaVersion.Replace(".", ""));
            }
            catch (Exception e)
            {
                Log.e(TAG + "saveVersion : " + e.Message);
            }
        }
    }
}
