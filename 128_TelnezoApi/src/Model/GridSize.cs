using System.Runtime.Serialization;

namespace Telnezo.Api.Model
{
    /// <summary>The columns (Width) and rows (Height) of a movie's video grid.</summary>
    [DataContract]
    public class GridSize
    {
        [DataMember(Name = "width")]
        public int Width { get; set; }

        [DataMember(Name = "height")]
        public int Height { get; set; }
    }
}
