/*
 * A DeleteItem whose success marks member video files for invalidation. Every constructor ends in
 * the array form, and a null array gives an empty id list.
 */
using System.Collections.Generic;
using Ixnotia.Locker.InvalidatableItems;

namespace Ixnotia.Locker.Api.Files
{
    public class DeleteMedia : DeleteItem
    {
        #region Constructors

        public DeleteMedia()
            : this((long[])null)
        {
        }

        protected DeleteMedia(long id)
            : this(new long[] { id })
        {
        }

        protected DeleteMedia(long[] ids)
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
			return ItemType.MemberVideoFiles;
		}

    }

}
