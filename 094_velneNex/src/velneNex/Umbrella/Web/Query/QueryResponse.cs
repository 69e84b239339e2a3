/*
 * Holds the headers and body stream of one HTTP response, as produced by QueryExecution and read
 * by Deserialize.
 */
using System.IO;
using System.Net;

namespace velneNex.Umbrella.Web.Query
{
    public class QueryResponse
    {
        public QueryResponse(WebHeaderCollection headers, Stream stream)
        {
            Stream = stream;
            Headers = headers;
        }
        
        public WebHeaderCollection Headers { get; private set; }
        
        public Stream Stream { get; private set; }
    }
}
