// Stand-in for the phone's Windows.Data.Xml.Dom.XmlNodeList (Windows Runtime).
using System.Collections;
using System.Collections.Generic;
using NetXml = System.Xml;

namespace Windows.Data.Xml.Dom
{
    public sealed class XmlNodeList : IReadOnlyList<IXmlNode>
    {
        private readonly List<IXmlNode> _nodes = new List<IXmlNode>();

        internal XmlNodeList(NetXml.XmlNodeList nodes)
        {
            foreach (NetXml.XmlNode node in nodes)
            {
                _nodes.Add(XmlNode.Wrap(node));
            }
        }

        public IXmlNode this[int index]
        {
            get { return _nodes[index]; }
        }

        public int Count
        {
            get { return _nodes.Count; }
        }

        public uint Length
        {
            get { return (uint)_nodes.Count; }
        }

        public IEnumerator<IXmlNode> GetEnumerator()
        {
            return _nodes.GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return _nodes.GetEnumerator();
        }
    }
}
