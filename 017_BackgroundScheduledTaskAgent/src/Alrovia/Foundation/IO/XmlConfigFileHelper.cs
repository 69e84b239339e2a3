using System.Collections.Generic;
using System.IO;
using System.Xml.Linq;

namespace Alrovia.Foundation.IO
{
    /// <summary>
    /// Key and value pairs of an XML file: each element under the root is a value, keyed by its name attribute,
    /// e.g. &lt;strings&gt;&lt;string name="IDS_YES"&gt;Yes&lt;/string&gt;&lt;/strings&gt;.
    /// </summary>
    public static class XmlConfigFileHelper
    {
        public static void LoadFromStream(Stream stream, ref Dictionary<string, string> values)
        {
            if (values == null)
            {
                values = new Dictionary<string, string>();
            }
            foreach (XElement item in XDocument.Load(stream).Root.Elements())
            {
                XAttribute key = item.Attribute("name");
                if (key != null)
                {
                    values[key.Value] = item.Value;
                }
            }
        }
    }
}
