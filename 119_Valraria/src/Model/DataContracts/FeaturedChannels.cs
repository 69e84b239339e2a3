/*
 * Maps a featured-channels response to its item list and an optional err block. Unlike the other
 * envelopes here, it has no generated_in or stat field.
 */
using System.Collections.Generic;
using System.Runtime.Serialization;
using Valraria.Model.DataContracts;

namespace Valraria.Model.DataContracts
{
    [DataContract]
    public class FeaturedChannels
    {
        [DataMember(Name = "item")]
        public List<FeaturedItem> Item
        {
            get;
            set;
        }

        [DataMember(Name = "err")]
        public Error ErrorInfo
        {
            get;
            set;
        }
    }
}
