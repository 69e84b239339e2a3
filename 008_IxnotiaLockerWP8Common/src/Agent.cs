using System;
using System.Xml.Serialization;

namespace Ixnotia.Locker.WP8.Common
{
    /// <summary>
    /// A transfer agent's row in the transfer database: Id is its AgentTypes value, LastActivity
    /// when it last worked (null when it is not running).
    /// </summary>
    [XmlRoot(Namespace = "")]
    public class Agent
    {
        [XmlElement]
        public int Id { get; set; }

        [XmlElement]
        public string Name { get; set; }

        [XmlElement]
        public DateTime? LastActivity { get; set; }
    }
}
