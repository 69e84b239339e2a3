/*
 * Posts a whole stream to the upload path, with the upload token carried in the query string. The
 * constructor throws NotSupportedException, whatever arguments it gets. DecorateRequest sets the
 * method and the Date header itself, using local time, without calling the base decoration. The
 * body is the held stream, rewound to its start. An empty or whitespace response body counts as
 * success. MimeType, CreatedDate, ModifiedDate and Duplicate are settable, but no member shown
 * here reads them.
 */
using System;
using System.IO;
using System.Net;
using System.Net.Http.Headers;
using System.Threading.Tasks;
using Ixnotia.Locker.InvalidatableItems;

namespace Ixnotia.Locker.Api.Data
{
    /// <summary>
    /// Simplified Post Upload. 
    /// </summary>
    public class SimplePostUpload : PostOperation
    {
        private readonly Stream _stream;

        #region Properties

        public string UploadToken { get; private set; }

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

        public SimplePostUpload(string uploadToken, Stream stream, string fileName)
            : base(Endpoints.Data)
        {           
            throw new NotSupportedException();
        }

        protected override string OperationPath
        {
            // The token is joined to the path as it stands, without escaping.
            get { return "data/1_0_0/upload?upload_token=" + this.UploadToken; }
        }

        protected override void DecorateRequest()
        {
            // base.DecorateRequest is not called, so only the method and the Date header are set
            // here.
            Request.Method = "POST";
            DateTime now = DateTime.Now;
            Session.HttpRequestDecorator.SetDateHeader(Request, now);
        }

        protected override Stream GetDataStreamToSend()
        {
            // ensure position = 0
            _stream.Position = 0;

            return _stream;
        }

        protected override async Task ParseResult(string text, HttpStatusCode statusCode)
        {
            // Any non-blank response text, even when the status is OK, leaves Succeeded false.
            this.Succeeded = string.IsNullOrWhiteSpace(text);         
        }

        protected override ItemType GetOnSuccessInvalidatableLibraryItemTypes()
        {
            return ItemType.None;
        }
        #endregion Methods

    }
}
