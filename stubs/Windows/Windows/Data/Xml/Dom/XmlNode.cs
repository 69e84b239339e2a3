// Stand-in for the phone's Windows.Data.Xml.Dom nodes: an IXmlNode over a System.Xml node.
using NetXml = System.Xml;

namespace Windows.Data.Xml.Dom
{
    internal class XmlNode : IXmlNode
    {
        internal XmlNode(NetXml.XmlNode node)
        {
            Node = node;
        }

        internal NetXml.XmlNode Node { get; private set; }

        public IXmlNode AppendChild(IXmlNode newChild)
        {
            Node.AppendChild(XmlElement.Dom(newChild));
            return newChild;
        }

        public string GetXml()
        {
            return Node.OuterXml;
        }

        internal static IXmlNode Wrap(NetXml.XmlNode node)
        {
            NetXml.XmlElement element = node as NetXml.XmlElement;
            return element != null ? new XmlElement(element) : new XmlNode(node);
        }
    }
}
