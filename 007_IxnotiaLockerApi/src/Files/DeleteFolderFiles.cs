/*
 * Removes files from one folder by posting "fileIds" to the folder's files path. On success it
 * invalidates member files.
 */
using Ixnotia.Locker.Interfaces;
using Ixnotia.Locker.Models;
using Ixnotia.Locker.InvalidatableItems;

namespace Ixnotia.Locker.Api.Files
{
    public class DeleteFolderFiles : DeleteContainerItems
    {
        public DeleteFolderFiles(ISession session = null)
            : base(session)
        {
        }

        protected override string OperationPath
        {
            // For example, ContainerId 12 gives "/service/content/1/folders/12/files".
            get { return "/service/content/1/folders/" + this.ContainerId + "/files"; }
        }

		protected override ItemType GetOnSuccessInvalidatableLibraryItemTypes()
		{
			return ItemType.MemberFiles;
		}

        protected override string GetPostIdListWrapperName()
        {
            return "fileIds";
        }
    }
}
