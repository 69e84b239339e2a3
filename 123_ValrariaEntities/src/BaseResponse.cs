/*
 * Holds the status, generation time and error fields shared by deserialized JSON responses;
 * subclasses add the payload.
 */
using Newtonsoft.Json;

namespace Valraria.Entities
{
    public class BaseResponse
    {
        [JsonProperty( PropertyName = "generated_in" )]
        public string GeneratedIn { get; set; }

        [JsonProperty( PropertyName = "stat" )]
        public string Status { get; set; }

        [JsonProperty( PropertyName = "err" )]
        public ValrariaError Error { get; set; }
    }
}
