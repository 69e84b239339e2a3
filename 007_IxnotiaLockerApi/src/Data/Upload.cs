/*
 * Base for upload requests to the content engine endpoint. It requires a non-blank upload token,
 * adds a date header and the X-Upload-Token header after the base decoration, and leaves the body
 * to subclasses, which must override GetDataStreamToSend. When a result arrives, ParseResult
 * ignores the body and status and reads the etag, content-id and version-id response headers into
 * ETag, ContentId and VersionId.
 */
using System;
using System.Net;
using System.Threading.Tasks;
using Ixnotia.Locker.InvalidatableItems;
using Ixnotia.Locker.Interfaces;
using System.IO;

namespace Ixnotia.Locker.Api.Data
{
    public abstract class Upload : PutOperation
    {
        private const string EtagHeader = "etag";
        private const string ContentIdHeader = "content-id";
        private const string VersionIdHeader = "version-id";

        protected ChunkReader ChunkReader;

        protected abstract override string OperationPath { get; }

        public string UploadToken { get; protected set; }

        public string ETag { get; protected set; }

        public Int64? ContentId { get; protected set; }

        public int? VersionId { get; protected set; }

        protected Upload(string uploadToken, ChunkReader chunkReader, ISession session = null)
            : base(Endpoints.ContentEngine, session)
        {
            if (string.IsNullOrWhiteSpace(uploadToken))
            {
                throw new ArgumentException("must be populated", "uploadToken");
            }
            UploadToken = uploadToken;
            ChunkReader = chunkReader;
        }

        /// <summary>
        /// Base decoration runs first; then the session's decorator sets the date from the current
        /// local time, and the upload token header is set, replacing any earlier value under that
        /// name.
        /// </summary>
        protected override void DecorateRequest()
        {
            base.DecorateRequest();
            DateTime now = DateTime.Now;

            Session.HttpRequestDecorator.SetDateHeader(Request, now);
            Request.Headers["X-Upload-Token"] = UploadToken;
        }

        protected string GetRFC2822Timestamp(DateTime dateTime)
        {
            // Converts to UTC first; G\\MT escapes the M so the suffix prints as GMT rather than a
            // month number, and the day is not zero-padded.
            return dateTime.ToUniversalTime().ToString("ddd, d MMM yyyy HH:mm:ss G\\MT", System.Globalization.CultureInfo.InvariantCulture);
        }

        protected override Stream GetDataStreamToSend()
        {
            throw new NotImplementedException("Upload operation implementations must override GetDataStream");
        }

        /// <summary>
        /// An absent header leaves the earlier property value in place, while a present but
        /// unparseable content-id or version-id, such as abc, sets that property to null.
        /// </summary>
        protected void ProcessCompletedHeaders()
        {
            // Get the ETag if it was returned.
            if (this.ResponseHeaders != null && this.ResponseHeaders.ContainsKey(EtagHeader))
            {
                ETag = this.ResponseHeaders[EtagHeader];
            }

            // Get the ContentId if it was returned and valid.
            Int64 tempContentId;
            if (this.ResponseHeaders != null && this.ResponseHeaders.ContainsKey(ContentIdHeader))
            {
                this.ContentId = (Int64.TryParse(this.ResponseHeaders[ContentIdHeader], out tempContentId)) ?
                        (Int64?)tempContentId : null;
            }

            // Get the VersionId if it was returned and valid.
            int tempVersionId;
            if (this.ResponseHeaders != null && this.ResponseHeaders.ContainsKey(VersionIdHeader))
            {
                this.VersionId = (int.TryParse(this.ResponseHeaders[VersionIdHeader], out tempVersionId)) ?
                        (int?)tempVersionId : null;
            }
        }

        protected override Task ParseResult(string text, HttpStatusCode statusCode)
        {
            ProcessCompletedHeaders();
            return Task.FromResult(0);
        }
    }
}
