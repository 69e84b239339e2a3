/*
 * Fetches a page of playlists from the content endpoint, with paging, sorting and caching
 * inherited from GetPagedList.
 */
using Ixnotia.Locker.Models.Content;

namespace Ixnotia.Locker.Api.Music
{
    public class GetPlaylistList : GetPagedList<PlaylistList>
    {
        public GetPlaylistList()
            : base(Endpoints.Content)
        {
        }

        protected override string OperationPath
        {
            get { return "service/content/1/playlists"; }
        }
    }
}
