using EvvoLor.DataModel;
using EvvoLor.Json;

namespace EvvoLor.Backends
{
    /// <summary>
    /// Aggregates the data of a web response
    /// </summary>
    internal class HttpResponse : MelsanorResponse
    {
        /// <summary>
        /// Raw body text of the web response.
        /// </summary>
        public string ResponseData { get; set; }
        public string DateHeader { get; set; }
    }
}
