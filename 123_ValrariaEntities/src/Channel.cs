/*
 * Deserialized JSON channel record with a 64-bit id and a name.
 */
using Newtonsoft.Json;
using System;

namespace Valraria.Entities
{
    public class Channel
    {
        [JsonProperty( PropertyName = "id" )]
        public Int64 Id { get; set; }

        [JsonProperty( PropertyName = "name" )]
        public string Name { get; set; }
    }
}
