/*
 * Error details deserialized from a response's "err" object: a numeric code, an explanation and a
 * message.
 */
using Newtonsoft.Json;

namespace Valraria.Entities
{
    public class ValrariaError
    {
        [JsonProperty(PropertyName="code")]
        public int Code { get; set; }
        
        [JsonProperty(PropertyName="expl")]
        public string Explication { get; set; }
        
        [JsonProperty(PropertyName="msg")]
        public string Message { get; set; }
    }

    
}
