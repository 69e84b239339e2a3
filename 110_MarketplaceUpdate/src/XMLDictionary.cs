/*
 * A generic dictionary that XmlSerializer can write to and read from XML, with each entry stored
 * as an Item element holding a Key element and a Value element. Writing and reading each build one
 * XmlSerializer for the key type and one for the value type, then nest their output inside these
 * tags. Because of this, ReadXml accepts only the layout that WriteXml produces.
 */
using System.Collections.Generic;
using System.Xml;
using System.Xml.Schema;
using System.Xml.Serialization;
using Microsoft.Phone.Scheduler;
using System.Windows;

namespace MarketplaceUpdate
{
    [XmlRoot("XMLDictionary")]
    public class XMLDictionary<TKey, TVal> : Dictionary<TKey, TVal>, IXmlSerializable
    {
        #region Constants

        private const string TAG_ITEM = "Item";
        private const string TAG_KEY = "Key";
        private const string TAG_VALUE = "Value";

        #endregion

        #region Constructors
        public XMLDictionary() { }
        public XMLDictionary(IDictionary<TKey, TVal> dictionary)
            : base(dictionary)
        {
        }

        #endregion

        #region IXmlSerializable Members

        /// <summary>
        /// Writes only the Item elements, because the caller writes the enclosing element.
        /// </summary>
        void IXmlSerializable.WriteXml(XmlWriter writer)
        {
            XmlSerializer keySerializer = new XmlSerializer(typeof(TKey));
            XmlSerializer valueSerializer = new XmlSerializer(typeof(TVal));

            foreach (KeyValuePair<TKey, TVal> entry in this)
            {
                writer.WriteStartElement(TAG_ITEM);
                writer.WriteStartElement(TAG_KEY);
                keySerializer.Serialize(writer, entry.Key);
                writer.WriteEndElement();
                writer.WriteStartElement(TAG_VALUE);
                valueSerializer.Serialize(writer, entry.Value);
                writer.WriteEndElement();
                writer.WriteEndElement();
            }
        }

        void IXmlSerializable.ReadXml(XmlReader reader)
        {
            // An empty element such as <XMLDictionary/> has no children, so the reader steps past
            // it and no entries are added.
            if (reader.IsEmptyElement)
            {
                reader.Read();
                return;
            }

            // Moves from the wrapper's start tag to its first Item or to its end tag.
            if (!reader.Read())
            {
                throw new XmlException("Failed to deserialize dictionary");
            }

            XmlSerializer keySerializer = new XmlSerializer(typeof(TKey));
            XmlSerializer valueSerializer = new XmlSerializer(typeof(TVal));

            // Each pass consumes one complete Item, and the loop stops at the wrapper's end tag.
            while (reader.NodeType != XmlNodeType.EndElement)
            {
                reader.ReadStartElement(TAG_ITEM);

                reader.ReadStartElement(TAG_KEY);
                var dictKey = (TKey)keySerializer.Deserialize(reader);
                reader.ReadEndElement();
                reader.ReadStartElement(TAG_VALUE);
                var dictValue = (TVal)valueSerializer.Deserialize(reader);
                reader.ReadEndElement();

                reader.ReadEndElement();

                // Entries are added to the existing contents, and a repeated key throws partway
                // through the read.
                this.Add(dictKey, dictValue);

                // Skips whitespace so that the loop test sees the next Item or the end tag.
                reader.MoveToContent();
            }
            // Consumes the wrapper's end tag so the caller resumes after the dictionary.
            reader.ReadEndElement();
        }

        XmlSchema IXmlSerializable.GetSchema() { return null; }

        #endregion
    }
}
