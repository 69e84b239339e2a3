using System.Linq;
using System.Xml.Linq;

namespace Ixnotia.Locker.WP8.Common
{
    /// <summary>
    /// Reads the XMP packet of a Pro Camera high-resolution photo.
    /// </summary>
    public static class NokiaProCameraXmpMetadata
    {
        private static readonly XNamespace XmpBasic = "http://ns.adobe.com/xap/1.0/";

        /// <summary>
        /// Edited once the photo was modified after it was taken: XMP Basic's ModifyDate is set
        /// (as an element or an attribute). Text that is not XML counts as not edited.
        /// </summary>
        public static bool IsEdited(string xmpXml)
        {
            try
            {
                var packet = XDocument.Parse(xmpXml.Trim('\0', ' ', '\r', '\n'));
                var name = XmpBasic + "ModifyDate";
                return packet.Descendants(name).Any(x => !string.IsNullOrEmpty(x.Value))
                    || packet.Descendants().Attributes(name).Any(x => !string.IsNullOrEmpty(x.Value));
            }
            catch (System.Xml.XmlException)
            {
                return false;
            }
        }
    }
}
