/*
 * A DeleteItem whose success marks the member's files for invalidation. Every constructor ends in
 * the array form, and a null array gives an empty id list.
 */
using System.Collections.Generic;
using Ixnotia.Locker.InvalidatableItems;

namespace Ixnotia.Locker.Api.Files
{
    public class DeleteFile : DeleteItem
    {
        #region Constructors

        public DeleteFile()
            : this((long[])null)
        {
        }

        protected DeleteFile(long id)
            : this(new long[] { id })
        {
        }

        protected DeleteFile(long[] ids)
            : base(ids)
        {
            // The base constructor has already copied ids into a list; replacing that list before
            // adding the ids keeps each id only once.
            this.Ids = new List<long>();

            if (ids != null)
            {
                this.Ids.AddRange(ids);
            }
        }

        #endregion Constructors




		protected override ItemType GetOnSuccessInvalidatableLibraryItemTypes()
		{
			return ItemType.MemberFiles;
		}
    }
}
