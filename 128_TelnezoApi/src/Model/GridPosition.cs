using System.Runtime.Serialization;

namespace Telnezo.Api.Model
{
    /// <summary>A cell of a movie's video grid.</summary>
    [DataContract]
    public class GridPosition
    {
        [DataMember(Name = "x")]
        public int X { get; set; }

        [DataMember(Name = "y")]
        public int Y { get; set; }
    }
}
