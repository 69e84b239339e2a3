/*
 * Maps a typed URL entry; the text itself comes from the JSON key '_content'.
 */
using System;
using System.Runtime.Serialization;

namespace Valraria.Model.DataContracts
{
    [DataContract]
    public class UrlItem
    {
        [DataMember(Name = "type")]
        public String Type { get; set; }

        [DataMember(Name = "_content")]
        public String Content { get; set; }
    }
}
