/*
 * Deletes one playlist by its numeric id, which is appended to the playlists route; on success the
 * Playlist item type is marked for invalidation.
 */
using Ixnotia.Locker.InvalidatableItems;

namespace Ixnotia.Locker.Api.Files
{

    public class DeletePlaylist : DeleteCollectionOperation
    {
        public DeletePlaylist(long id) : base(id)
        {
        }

        protected override string OperationPath
        {
            get { return "service/content/1/playlists/" + _id; }
        }

        protected override ItemType GetOnSuccessInvalidatableLibraryItemTypes()
        {
            return ItemType.Playlist;
        }
    }
}
