/*
 * A Container that is read and written under the root element <playlist>.
 */
using Ixnotia.Locker.Models.Content;
using System.Xml.Serialization;

namespace Ixnotia.Locker.Models.Content
{
    [XmlRoot("playlist", Namespace = "")]
    public class Playlist : Container
    {
    }
}
