/*
 * Reads the app's ProductID by loading the package manifest XML on every get and taking the
 * ProductID attribute of its App element; nothing is cached.
 */
using System.Windows;
using System.Xml.Linq;

namespace Drive.Common.Utils
{
    public static class ApplicationHelper
    {
        
        public static string ApplicationId
        {
            get
            {
                using (var stream = Application.GetResourceStream(new System.Uri("WMAppManifest.xml", System.UriKind.Relative)).Stream)
                {
                    var xml = XElement.Load(stream);
                    var appID = xml.Element("App").Attribute("ProductID").Value;

                    return appID;
                }
            }
        }
    }
}
