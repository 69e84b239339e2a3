using System.Xml.Serialization;

namespace Ixnotia.Locker.Models.Content
{
    [XmlRoot("folder", Namespace = "")]
    public class Folder : Container
    {
    }
}
