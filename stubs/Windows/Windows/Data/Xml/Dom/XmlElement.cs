// Stand-in for the phone's Windows.Data.Xml.Dom.XmlElement (Windows Runtime), over a System.Xml element.
using NetXml = System.Xml;

namespace Windows.Data.Xml.Dom
{
    public sealed class XmlElement : IXmlNode
    {
        private readonly XmlNode _node;

        internal XmlElement(NetXml.XmlElement element)
        {
            _node = new XmlNode(element);
        }

        internal NetXml.XmlNode Node
        {
            get { return _node.Node; }
        }

        public void SetAttribute(string attributeName, string attributeValue)
        {
            ((NetXml.XmlElement)_node.Node).SetAttribute(attributeName, attributeValue);
        }

        public IXmlNode AppendChild(IXmlNode newChild)
        {
            _node.Node.AppendChild(Dom(newChild));
            return newChild;
        }

        public string GetXml()
        {
            return _node.GetXml();
        }

        internal static NetXml.XmlNode Dom(IXmlNode node)
        {
            XmlElement element = node as XmlElement;
            return element != null ? element.Node : ((XmlNode)node).Node;
        }
    }
}
