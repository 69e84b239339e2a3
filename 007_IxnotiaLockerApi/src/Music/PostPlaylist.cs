/*
 * Creates a playlist with a POST to the playlists route, reusing the container base from the Media
 * namespace; success marks the Playlist item type for invalidation.
 */
using Ixnotia.Locker.InvalidatableItems;
using Ixnotia.Locker.Models.Content;

namespace Ixnotia.Locker.Api.Music
{
    public class PostPlaylist : Media.PostContainer<Playlist>
    {
        protected override string OperationPath
        {
            get { return "/service/content/1/playlists"; }
        }

        protected override ItemType GetOnSuccessInvalidatableLibraryItemTypes()
        {
            return ItemType.Playlist;
        }
    }
}
