/*
 * Deletes one album by its numeric id, which is appended to the albums route; on success the
 * Videos item type is marked for invalidation.
 */
using Ixnotia.Locker.InvalidatableItems;

namespace Ixnotia.Locker.Api.Files
{

    public class DeleteAlbum : DeleteCollectionOperation
    {
        public DeleteAlbum(long id) : base(id)
        {
        }

        protected override string OperationPath
        {
            get { return "service/content/1/albums/" + _id; }
        }

        protected override ItemType GetOnSuccessInvalidatableLibraryItemTypes()
        {
            return ItemType.Videos;
        }
    }
}
