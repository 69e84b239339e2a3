/*
 * One entry of a user's share history: the shared content, recipients, message and share code. The
 * recipient type and time are kept raw and exposed through converted, read-only views.
 */
using System;
using System.Xml.Serialization;
using Ixnotia.Locker.Converters;

namespace Ixnotia.Locker.Models.Sharing
{
    [XmlRoot("shareHistory", Namespace = "")]
    public class ShareHistory : CustomXmlSerializable
    {
        [XmlElement("content")]
        public ShareHistoryContent SharedContent { get; set; }

        [XmlElement("recipientType")]
        private string recipientType { get; set; }

        [XmlElement("shareCode")]
        public string ShareCode { get; set; }

        [XmlElement("shareEventId")]
        public string ShareEventId { get; set; }

        [XmlElement("shareMessage")]
        public string ShareMessage { get; set; }

        [XmlElement("shareTime")]
        private double shareTime { get; set; }

        [XmlElement("recipientEmails", IsNullable = true)]
        public RecipientEmailList RecipientEmails { get; set; }

        /// <summary>
        /// Recomputed on each read from the raw recipientType text through RecipientTypeConverter,
        /// so an unknown or missing code appears as None.
        /// </summary>
        public RecipientType RecipientType
        {
            get { return RecipientTypeConverter.FromApi(recipientType); }
        }

        /// <summary>
        /// Nullable result of converting the raw numeric shareTime through DateTimeConverter on
        /// every read.
        /// </summary>
        public DateTime? ShareTime
        {
            get { return DateTimeConverter.ApiTimeStampToDateTime(shareTime); }
        }
    }
}
