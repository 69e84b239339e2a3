/*
 * Updates a folder by posting the update request to the folder's path with its id appended.
 * Success invalidates member folders.
 */
using Ixnotia.Locker.InvalidatableItems;
using Ixnotia.Locker.Models.Content;

namespace Ixnotia.Locker.Api.Files
{
    public class UpdateFolder : UpdateEntry<Folder>
    {
        public UpdateFolder(string id, UpdateFolderRequest request) : base(id, request)
        {
        }

        protected override string OperationPath
        {
            get { return "service/content/1/folders/" + this.Id; }
        }

		protected override ItemType GetOnSuccessInvalidatableLibraryItemTypes()
		{
			return ItemType.MemberFolders;
		}
    }
}
