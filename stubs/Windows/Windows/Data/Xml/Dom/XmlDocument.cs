// Stand-in for the phone's Windows.Data.Xml.Dom.XmlDocument (Windows Runtime), over System.Xml.
using NetXml = System.Xml;

namespace Windows.Data.Xml.Dom
{
    public sealed class XmlDocument
    {
        private readonly NetXml.XmlDocument _document = new NetXml.XmlDocument();

        public void LoadXml(string xml)
        {
            _document.LoadXml(xml);
        }

        public XmlNodeList GetElementsByTagName(string tagName)
        {
            return new XmlNodeList(_document.GetElementsByTagName(tagName));
        }

        public IXmlNode CreateTextNode(string data)
        {
            return XmlNode.Wrap(_document.CreateTextNode(data));
        }

        public string GetXml()
        {
            return _document.OuterXml;
        }
    }
}
