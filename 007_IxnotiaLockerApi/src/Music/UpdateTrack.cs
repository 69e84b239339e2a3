/*
 * Updates one track, identified by a string id appended to the tracks route, from an
 * UpdateTrackRequest; success marks the Music item type for invalidation.
 */
using Ixnotia.Locker.InvalidatableItems;
using Ixnotia.Locker.Models.Content;

namespace Ixnotia.Locker.Api.Music
{
    public class UpdateTrack : UpdateEntry<Track>
    {
        public UpdateTrack(string id, UpdateTrackRequest request) : base(id, request)
        {
        }

        protected override string OperationPath
        {
            get { return "service/content/1/tracks/" + Id; }
        }

        protected override ItemType GetOnSuccessInvalidatableLibraryItemTypes()
        {
            return ItemType.Music;
        }
    }
}
