/*
 * Asks the server for an upload id for a partial upload, given an upload token, a file name and a
 * length. The constructor rejects a null or empty token or name. The request puts the escaped name
 * in the path, the length in the query and the token in a header, and sends an empty body.
 * ParseResult then reads the id from the "upload-id" response header, and the operation counts as
 * successful only when that header is not blank.
 */
using System;
using System.IO;
using System.Net;
using System.Net.Http.Headers;
using System.Threading.Tasks;
using Ixnotia.Locker.InvalidatableItems;

namespace Ixnotia.Locker.Api.Data
{
    public class GetUploadId : PostOperation
    {
        #region Properties

        public string UploadToken { get; private set; }

        public string FileName { get; private set; }

        public long Length { get; private set; }

        public string UploadId { get; private set; }

        #endregion Properties

        #region Methods

        public GetUploadId(string uploadToken, string fileName, long length, Interfaces.ISession session = null)
            : base(Endpoints.Data, session)
        {
            // Only null and "" are rejected here; a whitespace-only token passes and is sent as it
            // is.
            if (string.IsNullOrEmpty(uploadToken))
            {
                throw new ArgumentException("must be populated", "uploadToken");
            }

            if (string.IsNullOrEmpty(fileName))
            {
                throw new ArgumentException("must be populated", "fileName");
            }

            this.UploadToken = uploadToken;
            FileName = fileName;
            Length = length;            
        }

        /// <summary>
        /// Escaping keeps names with spaces or slashes inside one path segment; for example "my
        /// file.txt" becomes "data/1_0_0/upload_partial/my%20file.txt".
        /// </summary>
        protected override string OperationPath
        {
            get
            {
                // The file name is escaped and put into the path.
                return string.Format("data/1_0_0/upload_partial/{0}", Uri.EscapeDataString(this.FileName));
            }
        }

        protected override string GetUriQuery()
        {
	        SimpleQueryString query = new SimpleQueryString(isFirstQuery: false);

	        // The length is not checked, so zero or a negative value is sent as written; for
	        // example 1048576 is sent as "1048576".
	        query["length"] = this.Length.ToString();

	        return query.ToString();
        }

		protected override void DecorateRequest()
		{
			// The base headers are set first, and the upload token header is then added on top of
			// them.
			base.DecorateRequest();

			Request.Headers["X-Upload-Token"] = this.UploadToken;
		}

        protected override Stream GetDataStreamToSend()
        {
            // The body is empty because everything this call needs travels in the path, the query
            // and the headers.
            return new MemoryStream();
        }


        protected override async Task ParseResult(string text, HttpStatusCode statusCode)
        {
            this.UploadId = this.ResponseHeaders["upload-id"];
            // A missing or blank id leaves Succeeded false and UploadId blank, so callers should
            // check Succeeded before using UploadId.
            this.Succeeded = !string.IsNullOrWhiteSpace(this.UploadId);
        }

        protected override ItemType GetOnSuccessInvalidatableLibraryItemTypes()
        {
            return ItemType.None;
        }

        #endregion Methods
    }
}
