using System.Xml.Serialization;

namespace Ixnotia.Locker.Models.Content
{
    [XmlRoot("file", Namespace = "")]
    public class File : Item
    {
    }
}
