/*
 * Updates one media item, identified by a string id appended to the media route, from an
 * UpdateMediaRequest; success marks the Media item type for invalidation.
 */
using Ixnotia.Locker.InvalidatableItems;
using Ixnotia.Locker.Models.Content;

namespace Ixnotia.Locker.Api.Media
{
    public class UpdateMedia : UpdateEntry<Models.Content.Media>
    {
        public UpdateMedia(string id, UpdateMediaRequest request) : base(id, request)
        {
        }

        protected override string OperationPath
        {
            get { return "service/content/1/media/" + Id; }
        }

        protected override ItemType GetOnSuccessInvalidatableLibraryItemTypes()
        {
            return ItemType.Media;
        }
    }
}
