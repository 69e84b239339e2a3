/*
 * Data contract for one tag on a video: its author, id, normalized form, URL and raw text.
 */
using System.Runtime.Serialization;

namespace Valraria.Model.DataContracts
{
    [DataContract]
    public class TagItem
    {
        [DataMember(Name = "author")]
        public string Author { get; set; }

        [DataMember(Name = "id")]
        public string Id { get; set; }

        [DataMember(Name = "normalized")]
        public string Normalized { get; set; }

        [DataMember(Name = "url")]
        public string Url { get; set; }

        /// <summary>
        /// The "_content" value carries the tag text itself.
        /// </summary>
        [DataMember(Name = "_content")]
        public string Content { get; set; }
    }
}
