/*
 * Base of DeleteFolder, DeleteAlbum and DeletePlaylist, which delete a collection by numeric id
 * against the content endpoint. Subclasses supply the route and the invalidation type, and both
 * ParseResult overloads set Succeeded from the HTTP status.
 */
using System.Net;
using System.Threading.Tasks;
using System.Xml.Linq;
using Ixnotia.Locker.Interfaces;

namespace Ixnotia.Locker.Api.Files
{
    public abstract class DeleteCollectionOperation : PostDeleteOperation
    {
        protected readonly long _id;

        protected DeleteCollectionOperation(long id) : base(Endpoints.Content)
        {
            _id = id;
        }

        protected override async Task ParseResult(string text, HttpStatusCode statusCode)                                                                                         
        {
            Succeeded = statusCode == HttpStatusCode.OK;
        }

        protected override async Task ParseResult(XDocument xDocument, HttpStatusCode statusCode)
        {
            // Only an empty document together with a 200 status marks success; any other
            // combination leaves Succeeded as it was.
            if (xDocument == null && statusCode == HttpStatusCode.OK)
            {             
                Succeeded = true;
            }
        }
    }
}
