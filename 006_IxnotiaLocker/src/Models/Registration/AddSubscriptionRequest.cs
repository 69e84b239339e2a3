/*
 * An empty request body serialized as the root element <addSubscription>.
 */
using Ixnotia.Locker.Models.Content;
using System.Xml.Serialization;

namespace Ixnotia.Locker.Models.Registration
{
    [XmlRoot("addSubscription", Namespace = "")]
    public class AddSubscriptionRequest : CustomXmlSerializable
    {
    }
}
