/*
 * Models one comment, with its id, text, creation time and sender, for JSON, DataContract and XML
 * serialization; the XML root element is named by ElementName. Two read-only properties derive
 * display text on each get: TextWithQuoteMarks from Text and TimeAgo from DateCreated. Neither
 * carries DataMember, so the DataContract opt-in keeps them off the wire.
 */
using System;
using System.Xml.Serialization;
using Newtonsoft.Json;
using DraneNo.WindowsPhone8.Model.PartialClasses;
using DraneNo.WindowsPhone8.Model.REST;
using System.Runtime.Serialization;

namespace DraneNo.WindowsPhone8.Model.Models
{
    [XmlRoot(ElementName)]
    [DataContract]
    public partial class CommentV3 : IBinarySerializable
    {
        /// <summary>
        /// This type is exchanged as JSON or XML only; its binary form is not supported, like AppListV3's.
        /// </summary>
        public void Read(System.IO.BinaryReader reader, ref int schemaVersion)
        {
            throw new NotSupportedException();
        }

        public void Write(System.IO.BinaryWriter writer, int schemaVersion)
        {
            throw new NotSupportedException();
        }

        public const string ElementName = "Comment";

        [JsonProperty]
        [DataMember]
        public Guid CommentId { get; set; }

        [JsonProperty]
        [DataMember]
        public string Text { get; set; }

        [JsonProperty]
        [DataMember]
        public DateTime DateCreated { get; set; }

        [JsonProperty]
        [DataMember]
        public UserV3 Sender { get; set; }

        public string TextWithQuoteMarks
        {
            get
            {
                // Null and empty Text both give an empty string instead of a bare pair of quotes.
                if (string.IsNullOrEmpty(Text))
                {
                    return string.Empty;
                }
                // For example, Text hello gives "hello", with one double quote added at each end;
                // quotes inside the text are not escaped.
                System.Text.StringBuilder textWithQuoteMarks = new System.Text.StringBuilder();
                textWithQuoteMarks.Append("\"");
                textWithQuoteMarks.Append(Text);
                textWithQuoteMarks.Append("\"");
                return textWithQuoteMarks.ToString();
            }
        }

        [XmlIgnore, IgnoreDataMember, JsonIgnore]
        public string TimeAgo
        {
            get
            {
                return DraneNo.WindowsPhone8.Model.PartialClasses.TimeAgo.Get(DateCreated);
            }
        }

        /// <summary>
        /// XmlSerializer needs this public parameterless constructor, and it also satisfies a new()
        /// constraint such as CreationResultV3's.
        /// </summary>
        public CommentV3() { }
    }
}
