using System.Runtime.Serialization;

namespace Telnezo.Api.Model
{
    /// <summary>
    /// A link that the service hands out for what may be done next: the URL and the HTTP method of the request, and
    /// the page size of a list.
    /// </summary>
    [DataContract]
    public class Operation
    {
        public Operation()
        {
        }

        /// <summary>A copy, so that parameters added to its URL leave the original as it was.</summary>
        public Operation(Operation other)
        {
            if (other != null)
            {
                Url = other.Url;
                Method = other.Method;
                PageSize = other.PageSize;
            }
        }

        [DataMember(Name = "url")]
        public string Url { get; set; }

        [DataMember(Name = "method")]
        public string Method { get; set; }

        [DataMember(Name = "pageSize")]
        public int PageSize { get; set; }
    }
}
