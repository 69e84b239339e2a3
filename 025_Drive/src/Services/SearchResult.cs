using System.Collections.Generic;
using Drive.Services.Interfaces;

namespace Drive.Services
{
    /// <summary>
    /// What a search found, or why it stopped; RequestId names the search for the requests that follow it.
    /// </summary>
    public class SearchResult<T>
    {
        public SearchResult()
        {
            Items = new List<T>();
        }

        public IList<T> Items { get; set; }
        public SearchDoneError Error { get; set; }
        public string RequestId { get; set; }
    }
}
