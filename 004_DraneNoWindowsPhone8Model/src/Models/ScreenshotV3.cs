/*
 * Image data contract that adds a platform string and an integer orientation, both marked for
 * Json.NET and DataContract serialization.
 */
using Newtonsoft.Json;
using System.Runtime.Serialization;

namespace DraneNo.WindowsPhone8.Model.Models
{
    [DataContract]
    public class ScreenshotV3 : ImageV3
    {
        [JsonProperty]
        [DataMember]
        public string Platform { get; set; }

        [JsonProperty]
        [DataMember]
        public int Orientation { get; set; }
    }
}
