using System.Runtime.Serialization;

namespace Telnezo.Api.Model
{
    /// <summary>The occasion under which the user records, as the service's capabilities name it.</summary>
    [DataContract]
    public class Occasion
    {
        [DataMember(Name = "name")]
        public string Name { get; set; }
    }
}
