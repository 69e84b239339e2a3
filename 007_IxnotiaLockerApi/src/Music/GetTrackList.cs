/*
 * Fetches a page of tracks from the content endpoint. GetPlaylistContents derives from it and
 * changes only the path.
 */
using Ixnotia.Locker.Interfaces;
using Ixnotia.Locker.Models.Content;

namespace Ixnotia.Locker.Api.Music
{
    public class GetTrackList : GetPagedList<TrackList>
    {
        public GetTrackList() : base(Endpoints.Content)
        {
        }

        protected override string OperationPath
        {
            get { return "service/content/1/tracks"; }
        }
    }
}
