/*
 * Removes tracks from a playlist. ContainerId picks the playlist in the path, the id list is
 * wrapped as trackIds, and success invalidates the Music item type.
 */
using Ixnotia.Locker.InvalidatableItems;
using Ixnotia.Locker.Interfaces;

namespace Ixnotia.Locker.Api.Music
{
    public class DeletePlaylistTracks : DeleteContainerItems
    {
        public DeletePlaylistTracks(ISession session=null) : base(session)
        {
        }

        protected override string OperationPath
        {
            get { return "/service/content/1/playlists/" + ContainerId + "/tracks"; }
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
