/*
 * Adds items to an existing album. The container id passed to the constructor forms the path, the
 * item slots go to the base class, the id list is wrapped as mediaIds, and success invalidates the
 * Media item type.
 */
using Ixnotia.Locker.InvalidatableItems;
using Ixnotia.Locker.Models.Content;
using Ixnotia.Locker.Interfaces;
using System.Collections.Generic;

namespace Ixnotia.Locker.Api.Media
{
    public class PostAlbumContent : PostContainerContent
    {
        public PostAlbumContent(long containerId, IEnumerable<ContainerItemSlot> itemSlots, ISession session=null) : base(containerId, itemSlots, session)
        {
        }

        protected override string OperationPath
        {
            get { return "/service/content/1/albums/" + _containerId; }
        }   

        protected override string GetPostIdListWrapperName()
        {
            return "mediaIds";
        }     
      
        protected override ItemType GetOnSuccessInvalidatableLibraryItemTypes()
        {
            return ItemType.Media;
        }
    }
}
