/*
 * Creates a folder through the container creation base, posting to the folders path, and
 * invalidates member folders on success.
 */
using Ixnotia.Locker.InvalidatableItems;
using Ixnotia.Locker.Models.Content;

namespace Ixnotia.Locker.Api.Files
{
    public class PostFolder : Api.Media.PostContainer<Folder>
    {
        protected override string OperationPath
        {
            get { return "/service/content/1/folders"; }
        }

		protected override ItemType GetOnSuccessInvalidatableLibraryItemTypes()
		{
			return ItemType.MemberFolders;
		}
    }
}
