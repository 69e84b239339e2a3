/*
 * Response whose payload is a single channel under "channel".
 */
using Newtonsoft.Json;

namespace Valraria.Entities
{
    public class ChannelResponse : BaseResponse
    {
        [JsonProperty( PropertyName = "channel" )]
        public Channel Channel { get; set; }
    }
}
