/*
 * Updates a file by posting the update request to the file's path with its id appended. Success
 * invalidates member files.
 */
using Ixnotia.Locker.InvalidatableItems;
using Ixnotia.Locker.Models.Content;

namespace Ixnotia.Locker.Api.Files
{
    public class UpdateFile : UpdateEntry<File>
    {
        public UpdateFile(string id, UpdateFileRequest request) : base(id, request)
        {
        }

        protected override string OperationPath
        {
            get { return "service/content/1/files/" + Id; }
        }

		protected override ItemType GetOnSuccessInvalidatableLibraryItemTypes()
		{
			return ItemType.MemberFiles;
		}
    }
}
