/*
 * Deletes items by id with a POST to "service/data/1". The ids sit in a list that the constructors
 * fill; the parameterless form leaves the list empty. The body is a DeleteFileRequest built from
 * that list and serialized by Operation.SerializeToStream. A blank response sets Succeeded to
 * true. Any other response text leaves Succeeded as it was, and success invalidates nothing.
 */
using System.Collections.Generic;
using System.IO;
using System.Net.Http;
using System.Threading.Tasks;
using Ixnotia.Locker.Interfaces;
using Ixnotia.Locker.Models;
using Ixnotia.Locker.Models.Content;
using Ixnotia.Locker.InvalidatableItems;

namespace Ixnotia.Locker.Api.Files
{
    public class DeleteItem : PostDeleteOperation
    {
        #region Constructors

        public DeleteItem()
            :this((long[])null)
        {
        }

        protected DeleteItem(long id)
            : this(new long[] { id })
        {
        }

        protected DeleteItem(long[] ids)
            : base(Endpoints.Content)
        {
            // Ids is never null after construction, so a null argument still gives a usable, empty
            // list.
            this.Ids = new List<long>();

            if (ids != null)
            {
                this.Ids.AddRange(ids);
            }
        }

        #endregion Constructors

        protected override string OperationPath
        {
            get
            {
                return "service/data/1";
            }
        }

        public List<long> Ids { get; set; }

        protected override Stream GetDataStreamToSend()
        {
            var requestModel = new DeleteFileRequest()
            {
                Ids = this.Ids,
            };

            // The list is passed by reference, so any change made to Ids before sending shows up
            // in the body.
            return Operation.SerializeToStream<DeleteFileRequest>(requestModel);
        }

        protected override async Task ParseResult(string text, System.Net.HttpStatusCode statusCode)
        {
            // Non-blank text does not set Succeeded to false; it just leaves the earlier value in
            // place.
            if (string.IsNullOrWhiteSpace(text))
            {
                // success should return an empty response.
                this.Succeeded = true;
            }
        }

        protected override ItemType GetOnSuccessInvalidatableLibraryItemTypes()
        {
            return ItemType.None;
        }

    }

}
