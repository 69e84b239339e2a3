using System.Xml.Serialization;

namespace Ixnotia.Locker.Models.Content
{
    /// <summary>
    /// A folder, album or playlist. PostContainer sends a new one with its name and description.
    /// </summary>
    public abstract class Container : Entry
    {
        [XmlElement("description")]
        public string Description { get; set; }
    }
}
