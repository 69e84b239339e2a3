using System;
using System.Globalization;
using System.IO;
using System.IO.IsolatedStorage;
using System.Linq;
using System.Windows;
using System.Windows.Resources;
using System.Xml.Linq;
using Cysarex.Mobile.Analytics.Exceptions;

namespace Cysarex.Mobile.Analytics
{
    /// <summary>
    /// The data collector's settings, read from cysarex.xml (a root element holding
    /// &lt;string name="wt_dc_..."&gt;value&lt;/string&gt; entries): the copy in isolated storage, else the
    /// app's content file, which is then copied to isolated storage so that persisted changes land there.
    /// A setting the file leaves out keeps its default; no file, or a value that isn't a number or
    /// boolean where one is expected, raises WTConfigException.
    /// </summary>
    public class WTDCConfig
    {
        public const string ConfigFileName = "cysarex.xml";

        public String wt_dc_app_category = "";
        public String wt_dc_app_name = "";
        public String wt_dc_app_publisher = "";
        public String wt_dc_app_version = "";
        public String wt_dc_dcsid = "";
        public String wt_dc_url = "";
        public bool wt_dc_debug = false;
        public bool wt_dc_enabled = true;
        public int wt_dc_charge_threshold_minimum = 0;
        public int wt_dc_event_retry_maximum = 5;
        public int wt_dc_event_table_size_maximum = 1000;
        // minutes
        public int wt_dc_session_timeout = 30;
        public int wt_dc_session_maximum = 600;
        // hours from UTC; -9999 is the device's zone
        public int wt_dc_timezone = -9999;
        // milliseconds
        public int wt_dc_queue_monitor_check_period = 60000;
        public int wt_dc_queue_sleep_time_after_net_error = 60000;
        public int wt_dc_queue_sleep_time_between_sends = 1000;
        public int wt_dc_queue_retry_attempts_between_sleeps = 3;
        // seconds
        public int wt_dc_response_timeout = 30;

        /// <summary>The data collection address: wt_dc_url, then the dcsid as its last segment when one is set.</summary>
        public String dcsDcURI
        {
            get { return String.IsNullOrEmpty(wt_dc_dcsid) ? wt_dc_url : wt_dc_url.TrimEnd('/') + "/" + wt_dc_dcsid; }
        }

        public String UserAgent
        {
            get { return wt_dc_app_name + "/" + wt_dc_app_version; }
        }

        public XDocument loadConfigs()
        {
            XDocument doc;
            using (IsolatedStorageFile store = IsolatedStorageFile.GetUserStoreForApplication())
            {
                if (store.FileExists(ConfigFileName))
                {
                    using (Stream stream = store.OpenFile(ConfigFileName, FileMode.Open))
                        doc = XDocument.Load(stream);
                }
                else
                {
                    StreamResourceInfo content = null;
                    try { content = Application.GetResourceStream(new Uri(ConfigFileName, UriKind.Relative)); }
                    catch (IOException) { }
                    if (content == null)
                        throw new WTConfigException(ConfigFileName + " was not found in isolated storage or in the app.");
                    using (Stream stream = content.Stream)
                        doc = XDocument.Load(stream);
                    using (Stream copy = store.CreateFile(ConfigFileName))
                        doc.Save(copy);
                }
            }
            foreach (XElement element in doc.Root.Elements().Where(e => e.Attribute("name") != null))
                apply(element.Attribute("name").Value, element.Value.Trim());
            return doc;
        }

        private void apply(String name, String value)
        {
            var field = typeof(WTDCConfig).GetField(name);
            if (field == null) return;
            try
            {
                if (field.FieldType == typeof(bool)) field.SetValue(this, bool.Parse(value));
                else if (field.FieldType == typeof(int)) field.SetValue(this, int.Parse(value, CultureInfo.InvariantCulture));
                else field.SetValue(this, value);
            }
            catch (FormatException e)
            {
                throw new WTConfigException(String.Format("{0} in {1} is not a {2}: {3}", name, ConfigFileName, field.FieldType.Name, value), e);
            }
        }
    }
}
