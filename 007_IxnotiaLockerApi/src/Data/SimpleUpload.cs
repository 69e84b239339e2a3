/*
 * Uploads a whole file in a single request to a path built from its escaped name. The constructor
 * keeps the length and the name and sets the MIME type to application/octet-stream.
 * DecorateRequest adds the content type and, only when they are set, the duplicate and date
 * headers. SendData sets the content length and then has the ChunkReader write bytes 0 to Length
 * straight into the request stream, under the timeout wrapper. ParseResult treats a blank body as
 * success and only then reads ContentId from the "content-id" response header.
 */
using Ixnotia.Locker.InvalidatableItems;
using System;
using System.Net;
using System.Threading.Tasks;

namespace Ixnotia.Locker.Api.Data
{
    /// <summary>
    /// Simplified Single Post Upload. 
    /// </summary>
    public class SimpleUpload : Upload
    {
        /// <summary>
        /// Because this is a uint, one request can carry at most 4294967295 bytes.
        /// </summary>
        private readonly uint _length;

        #region Properties
        
        public string FileName { get; private set; }

        /// <summary>
        /// Content-Type, default: application/octet-stream.
        /// </summary>
        public string MimeType { get; set; }
        /// <summary>
        /// X-Created-Date.
        /// </summary>
        public DateTime? CreatedDate { get; set; }
        /// <summary>
        /// X-Modified-Date.
        /// </summary>
        public DateTime? ModifiedDate { get; set; }
        /// <summary>
        /// X-Duplicate.
        /// </summary>
        public bool Duplicate { get; set; }

        #endregion Properties

        #region Methods

        public SimpleUpload(string uploadToken, ChunkReader chunkReader, string fileName, uint length, Interfaces.ISession session = null)
            : base(uploadToken,chunkReader,session)
        {
            // The length is stored before the name is checked, but a blank name still throws and
            // no object is returned.
            _length = length;            
            if (string.IsNullOrWhiteSpace(fileName))
            {
                throw new ArgumentException("must be populated", "fileName");
            }
            FileName = fileName;
            // This is only a default; callers can replace it before the request is decorated.
            MimeType = "application/octet-stream";
        }


        protected override string OperationPath
        {
            get
            {
                // The file name is escaped and appended to the path.
                return "data/1_0_0/upload/" + Uri.EscapeDataString(this.FileName);
            }
        }

        protected override void DecorateRequest()
        {
            base.DecorateRequest();
            Request.ContentType = MimeType;
            // Only a true value sends the header; false sends nothing at all, not "False".
            if (Duplicate)
            {
                Request.Headers["X-Duplicate"] = "True";
            }

            if (CreatedDate.HasValue)
            {
                // Both dates are sent in RFC 2822 form through GetRFC2822Timestamp.
                Request.Headers["X-Created-Date"] = GetRFC2822Timestamp(CreatedDate.Value);
            }

            if (ModifiedDate.HasValue)
            {
                Request.Headers["X-Modified-Date"] = GetRFC2822Timestamp(ModifiedDate.Value);
            }
        }

        /// <summary>
        /// The body is the whole file, Length bytes that the ChunkReader writes from the start.
        /// </summary>
        protected override async Task SendData()
        {
            // The content length is set before the request stream is opened, because the body is
            // written straight into that stream and the declared size must match the _length bytes
            // that follow.
            Session.HttpRequestDecorator.SetContentLength(Request, _length);
            // The using block disposes the request stream once the ChunkReader returns or throws,
            // which ends the body.
            using (var requestStream = await Request.GetRequestStreamAsync())
                await SendRequestWithTimeout(() => ChunkReader(0, _length, requestStream, ExecutionCancellationToken));
        }

        protected override async Task ParseResult(string text, HttpStatusCode statusCode)
        {
            this.Succeeded = string.IsNullOrWhiteSpace(text);
            if (this.Succeeded == true)
            {
                // The header is read only after success; Convert.ToInt64 gives 0 for a null value
                // and throws FormatException for text that is not a number.
                this.ContentId = Convert.ToInt64(this.ResponseHeaders["content-id"]);
            }
        }

        protected override ItemType GetOnSuccessInvalidatableLibraryItemTypes()
        {
            return ItemType.None;
        }

        #endregion Methods

    }
}
