/*
 * Adds tracks to an existing playlist. The container id passed to the constructor forms the path,
 * the item slots go to the base class, the id list is wrapped as trackIds, and success invalidates
 * the Music item type.
 */
using System.Collections.Generic;
using System.Xml.Serialization;
using Ixnotia.Locker.InvalidatableItems;
using Ixnotia.Locker.Models.Content;
using Ixnotia.Locker.Interfaces;

namespace Ixnotia.Locker.Api.Music
{
    public class PostPlaylistContent : PostContainerContent
    {
        public PostPlaylistContent(long containerId, IEnumerable<ContainerItemSlot> itemSlots, ISession session=null) : base(containerId, itemSlots, session)
        {
        }

        protected override string OperationPath
        {
            get { return "/service/content/1/playlists/" + _containerId; }
        }
              
        protected override ItemType GetOnSuccessInvalidatableLibraryItemTypes()
        {
            return ItemType.Music;
        }

        protected override string GetPostIdListWrapperName()
        {
            return "trackIds";
        }
    }
}
