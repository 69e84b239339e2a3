/*
 * Posts file ids, each with an optional index, into one folder. The ids are wrapped in "fileIds",
 * the target is the folder path, and success invalidates member files.
 */
using Ixnotia.Locker.Interfaces;
using Ixnotia.Locker.Models.Content;
using Ixnotia.Locker.InvalidatableItems;
using System.Collections.Generic;

namespace Ixnotia.Locker.Api.Files
{
    public class PostFolderContent : PostContainerContent
    {
        public PostFolderContent(long containerId, IEnumerable<ContainerItemSlot> itemSlots, ISession session = null)
            : base(containerId, itemSlots, session)
        {
        }

        protected override string OperationPath
        {
            // For example, a container id of 12 gives "/service/content/1/folders/12".
            get { return "/service/content/1/folders/" + _containerId; }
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
