using System.Runtime.Serialization;

namespace Telnezo.Api.Model
{
    /// <summary>The paging links of a list.</summary>
    [DataContract]
    public class OperationList
    {
        [DataMember(Name = "nextPage")]
        public Operation NextPage { get; set; }

        [DataMember(Name = "prevPage")]
        public Operation PrevPage { get; set; }
    }
}
