/*
 * Updates one album, identified by a string id appended to the albums route, from an
 * UpdateCollectionRequest; success marks the Media item type for invalidation.
 */
using Ixnotia.Locker.InvalidatableItems;
using Ixnotia.Locker.Models.Content;

namespace Ixnotia.Locker.Api.Media
{
    public class UpdateAlbum : UpdateEntry<Album>
    {
        public UpdateAlbum(string id, UpdateCollectionRequest request) : base(id, request)
        {
        }

        protected override string OperationPath
        {
            get { return "service/content/1/albums/" + Id; }
        }

        protected override ItemType GetOnSuccessInvalidatableLibraryItemTypes()
        {
            return ItemType.Media;
        }
    }
}
