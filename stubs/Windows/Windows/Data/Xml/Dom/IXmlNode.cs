// Stand-in for the phone's Windows.Data.Xml.Dom.IXmlNode (Windows Runtime).
namespace Windows.Data.Xml.Dom
{
    public interface IXmlNode
    {
        IXmlNode AppendChild(IXmlNode newChild);
        string GetXml();
    }
}
