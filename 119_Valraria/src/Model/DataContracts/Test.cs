/*
 * Maps a test response's stat, generated_in and err fields onto status, generation time and error
 * properties.
 */
using System.Runtime.Serialization;

namespace Valraria.Model.DataContracts
{
     [DataContract]
    public class Test
    {
         [DataMember(Name = "generated_in")]
        public string GeneratedTime { get; set; }

         [DataMember(Name = "stat")]
        public string Status { get; set; }

         [DataMember(Name = "err")]
        public Error EchoError { get; set; }
    }
}
