using System.Xml.Serialization;

namespace Ixnotia.Locker.Models.Content
{
    /// <summary>
    /// A photo or video; GetMediaType tells which from the MIME type.
    /// </summary>
    [XmlRoot("media", Namespace = "")]
    public class Media : Item
    {
    }
}
