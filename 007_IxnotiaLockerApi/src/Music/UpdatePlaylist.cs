/*
 * Updates one playlist, identified by a string id appended to the playlists route, from an
 * UpdatePlaylistRequest; success marks the Music item type for invalidation.
 */
using Ixnotia.Locker.InvalidatableItems;
using Ixnotia.Locker.Models.Content;

namespace Ixnotia.Locker.Api.Music
{
    public class UpdatePlaylist : UpdateEntry<Playlist>
    {
        public UpdatePlaylist(string id, UpdatePlaylistRequest request) : base(id, request)
        {
        }

        protected override string OperationPath
        {
            get { return "service/content/1/playlists/" + Id; }
        }

        protected override ItemType GetOnSuccessInvalidatableLibraryItemTypes()
        {
            return ItemType.Music;
        }
    }
}
