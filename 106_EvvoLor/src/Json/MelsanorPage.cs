using System.Collections.Generic;

namespace EvvoLor.Json
{
    /// <summary>The service's answer to a list request: the objects and the service time of the answer.</summary>
    internal class MelsanorPage<T>
    {
        public long timestamp { get; set; }
        public List<T> items { get; set; }
    }
}
