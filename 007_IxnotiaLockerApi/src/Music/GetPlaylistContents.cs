/*
 * Lists the tracks inside one playlist, with PlaylistId placed in the path; it is 0 if never set.
 */
namespace Ixnotia.Locker.Api.Music
{
    public class GetPlaylistContents : GetTrackList
    {
        protected override string OperationPath
        {
            get { return string.Format("service/content/1/playlists/{0}/", PlaylistId); }
        }

        public long PlaylistId { get; set; }   
    }
}
