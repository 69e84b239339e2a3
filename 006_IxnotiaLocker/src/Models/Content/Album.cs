using System.Xml.Serialization;

namespace Ixnotia.Locker.Models.Content
{
    [XmlRoot("album", Namespace = "")]
    public class Album : Container
    {
    }
}
