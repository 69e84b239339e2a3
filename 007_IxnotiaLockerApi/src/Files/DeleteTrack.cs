/*
 * A DeleteItem whose success marks member playlists for invalidation. Every constructor ends in
 * the array form, and a null array gives an empty id list.
 */
using System.Collections.Generic;
using Ixnotia.Locker.InvalidatableItems;

namespace Ixnotia.Locker.Api.Files
{
    public class DeleteTrack : DeleteItem
    {
        #region Constructors

        public DeleteTrack()
            :this((long[])null)
        {
        }

        protected DeleteTrack(long id)
            : this(new long[] { id })
        {
        }

        protected DeleteTrack(long[] ids)
            : base(ids)
        {
            // The base constructor has already copied ids; replacing the list before adding them
            // keeps each id only once.
            this.Ids = new List<long>();

            if (ids != null)
            {
                this.Ids.AddRange(ids);
            }
        }

        #endregion Constructors


		protected override ItemType GetOnSuccessInvalidatableLibraryItemTypes()
		{
			return ItemType.MemberPlaylists;
		}
    }
}
