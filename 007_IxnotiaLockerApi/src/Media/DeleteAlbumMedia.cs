/*
 * Removes media items from an album. ContainerId picks the album in the path, the id list is
 * wrapped as mediaIds, and success invalidates the Media item type.
 */
using Ixnotia.Locker.Interfaces;
using Ixnotia.Locker.InvalidatableItems;

namespace Ixnotia.Locker.Api.Media
{
    public class DeleteAlbumMedia : DeleteContainerItems
    {
        public DeleteAlbumMedia(ISession session = null) : base(session)
        {                       
        }

        protected override string OperationPath
        {
            get { return "/service/content/1/albums/" + ContainerId + "/media"; }
        }

        protected override ItemType GetOnSuccessInvalidatableLibraryItemTypes()
        {
            return ItemType.Media;
        }

        protected override string GetPostIdListWrapperName()
        {
            return "mediaIds";
        }     

    }
}
