/*
 * Searches tracks with a paged query that is not cached. The base query string is parsed back and
 * then extended with the search text and an optional compressed flag.
 */
using Ixnotia.Locker.Models.Content;

namespace Ixnotia.Locker.Api.Music
{
    public class GetTracksSearch : Search.GetSearch<TrackList>
    {
        public GetTracksSearch()
            : base(Endpoints.Content)
        {
        }

        protected override string OperationPath
        {
            get { return "/service/search/1/tracks"; }
        }

        public bool? Compressed { get; set; }

        protected override string GetUriQuery()
        {
            var qs = SimpleQueryString.Parse(base.GetUriQuery());
            qs["query"] = Query;
            // Null and false both leave the parameter out; only true sends compressed=y.
            if (Compressed ?? false)
            {
                qs["compressed"] = "y";
            }
            return qs.ToString();
        }
    }
}
