/*
 * XML list of recipient email addresses, each one written as a recipientEmail item.
 */
using System.Collections.Generic;
using System.Xml.Serialization;

namespace Ixnotia.Locker.Models.Sharing
{
    [XmlRoot("recipientEmails", Namespace = "")]
    public class RecipientEmailList : CustomXmlSerializable
    {
        [XmlArrayItem("recipientEmail")]
        public List<string> RecipientEmails { get; set; }
    }
}
