/*
 * Deletes one folder by its numeric id, which is appended to the folders route; on success the
 * Folders item type is marked for invalidation.
 */
using Ixnotia.Locker.InvalidatableItems;

namespace Ixnotia.Locker.Api.Files
{

    public class DeleteFolder : DeleteCollectionOperation
    {
        public DeleteFolder(long id) : base(id)
        {
        }

        protected override string OperationPath
        {
            get { return "service/content/1/folders/" + _id; }
        }

        protected override ItemType GetOnSuccessInvalidatableLibraryItemTypes()
        {
            return ItemType.Folders;
        }
    }
}
