/*
 * RegisterResultV3 adds the registered user to the activity result it inherits, and its XML root
 * element is named Result.
 */
namespace DraneNo.WindowsPhone8.Model.Models {
    using DraneNo.WindowsPhone8.Model.REST;
    using System.Xml.Serialization;
    using System.Runtime.Serialization;
    using Newtonsoft.Json;

    [XmlRoot(ElementName = "Result"), DataContract]
    public class RegisterResultV3 : ActivityResultV3
    {
        [XmlElement, DataMember, JsonProperty]
        public UserV3 User { get; set; }
    }

}
