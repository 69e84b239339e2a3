/*
 * Creates an album with a POST to the albums route; on success the Videos item type is marked for
 * invalidation.
 */
using Ixnotia.Locker.InvalidatableItems;
using Ixnotia.Locker.Models.Content;

namespace Ixnotia.Locker.Api.Media
{
    public class PostAlbum : PostContainer<Album>
    {
        protected override string OperationPath
        {
            get { return "/service/content/1/albums"; }
        }

        protected override ItemType GetOnSuccessInvalidatableLibraryItemTypes()
        {
            return ItemType.Videos;
        }
    }
}
