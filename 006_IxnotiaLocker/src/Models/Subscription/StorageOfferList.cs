/*
 * XML offers element whose offer items are read into StorageOffer objects.
 */
using System.Collections.Generic;
using System.Xml.Serialization;

namespace Ixnotia.Locker.Models.Subscription
{
    [XmlRoot("offers", Namespace = "")]
    public class StorageOfferList : CustomXmlSerializable
    {
        [XmlArrayItem("offer")]
        public List<StorageOffer> Offers { get; set; }
    }
}
