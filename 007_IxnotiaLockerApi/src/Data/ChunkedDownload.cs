/*
 * Downloads a file one byte range at a time. Each Execute call sends a request whose Range header
 * covers the next chunk starting at CompletedBytes. ReadData hands the bytes to either a
 * positional or an appending writer and advances CompletedBytes, then Execute reports progress and
 * fires the completion delegate once CompletedBytes equals TotalBytes. Callers repeat Execute
 * until that point, and startAtByte lets a download resume mid-file. When the server rejects a
 * request for a missing or invalid ticket, ExecuteInternal fetches a ticket from a one-item media
 * list and retries once, with GetRequestUri adding that ticket to the query.
 */
using System;
using System.Linq;
using System.Net;
using System.Threading;
using System.Threading.Tasks;
using Ixnotia.Locker.Api.Errors;
using Ixnotia.Locker.Api.Media;
using Ixnotia.Locker.Models;
using Ixnotia.Locker.Interfaces;
using System.Globalization;

namespace Ixnotia.Locker.Api.Data
{
    public class ChunkedDownload : Download
    {
        /// <summary>
        /// Default chunk size for both constructors; whatever ChunkBytes ends up as also sizes the
        /// read buffer in ReadData.
        /// </summary>
        public const uint DefaultChunkBytes = 1310720;

        public ulong TotalBytes { get; private set; }

        public ulong CompletedBytes { get; private set; }

        public uint ChunkBytes { get; private set; }

        public String DownloadTicket { get; set; }

        /// <summary>
        /// Byte count of the most recent chunk, reset before each read in ReadData and later passed
        /// to the progress delegate as bytesSent.
        /// </summary>
        private uint _bytesReceived = 0;

        private ProgressDelegate _progressDelegate;

        private ChunkedTransferCompletedDelegate _completedDelegate;

        public ChunkedDownload(long id, String downloadUrl, ChunkWriter chunkWriter, ulong totalBytes, ulong startAtByte = 0, uint chunkBytes = DefaultChunkBytes, ISession session = null) : base(id, downloadUrl, chunkWriter, session)
        {
            TotalBytes = totalBytes;
            // A nonzero startAtByte makes the first requested range start there, and for the
            // positional writer it is also the offset of the first write.
            CompletedBytes = startAtByte;
            ChunkBytes = chunkBytes;
        }

        public ChunkedDownload(long id, String downloadUrl, ChunkWriterAppending chunkWriterAppending, ulong totalBytes, ulong startAtByte = 0, uint chunkBytes = DefaultChunkBytes, ISession session = null) : base(id, downloadUrl, chunkWriterAppending, session)
        {
            TotalBytes = totalBytes;
            CompletedBytes = startAtByte;
            ChunkBytes = chunkBytes;
        }

        public delegate void ProgressDelegate(uint bytesSent, ulong bytesTransferredTotal);

        public delegate bool ProgressDelegateWithContinuation(uint bytesSent, ulong bytesTransferredTotal);

        public String Range { get; set; }

        protected override void DecorateRequest()
        {
            base.DecorateRequest();

            var start = CompletedBytes;
            // The count is clamped to what remains, so the last range never ends past TotalBytes -
            // 1. Example: TotalBytes 3000000 and CompletedBytes 2621440 give count 378560 and
            // header "bytes=2621440-2999999"; the end is inclusive, hence the -1.
            var count = GetNextChunkBytes();
            var end = CompletedBytes + count - 1;

            var range = String.Format("bytes={0}-{1}", start, end);
            Request.Headers["Range"] = range;
        }

        private uint GetNextChunkBytes()
        {
            ulong remainingBytes = TotalBytes - CompletedBytes;
            uint chunkBytes = (uint) Math.Min (ChunkBytes, remainingBytes);
            return chunkBytes;
        }

        protected async override Task ExecuteInternal(bool retainStreams = false)
        {
            // The base transfer runs first, and its Error is inspected afterwards to decide
            // whether a ticket retry is needed.
            await base.ExecuteInternal(retainStreams);

            // here we check to see if the chunked download failed because it was tripped up by tickets failing.  we'll
            // try again after trying to get a new ticket.
            if (Error != null && (
                ApiErrorCodes.TryParse(Error.Code, ChunkedDownloadErrorCodeTypes.Unknown) == ChunkedDownloadErrorCodeTypes.XApplicationTicketMissing || 
                ApiErrorCodes.TryParse(Error.Code, ChunkedDownloadErrorCodeTypes.Unknown) == ChunkedDownloadErrorCodeTypes.XApplicationTicketInvalid)) 
            {
                // get a ticket
                using (var op = new Media.GetMediaList(Session) { Limit = 1 })
                {
                    await op.Execute(ExecutionCancellationToken).ConfigureAwait(false);
                    // Only the first media entry's Url is used; its ticket query value becomes
                    // DownloadTicket, which GetRequestUri adds to the retried request.
                    if (op.Succeeded == true && op.Result.Count > 0)
                    {
                        DownloadTicket = GetDownloadTicketFromUrl(op.Result.Media[0].Url);
                    }
                }

                // The retry happens once, and only when a ticket is set. Error is cleared first so
                // a successful second attempt is not reported as failed, while a failed retry sets
                // its own Error.
                if (!String.IsNullOrEmpty(DownloadTicket))
                {
                    Error = null;
                    await base.ExecuteInternal(retainStreams);
                }
            }
        }

        public async Task Execute(CancellationToken token, ProgressDelegate progressDelegate, ChunkedTransferCompletedDelegate completedDelegate = null)
        {
            _progressDelegate = progressDelegate;
            _completedDelegate = completedDelegate;

            // By the time this returns, ReadData has already advanced CompletedBytes, so the
            // progress call below sees the updated total.
            await Execute(token, false);

            if (Succeeded == true)
            {
                ReportProgress();

                // when this is the last chunk, we will call the completion delegate
                if (CompletedBytes == TotalBytes)
                {
                    // The comparison is exact, so completion fires only on the call that brings
                    // CompletedBytes to TotalBytes.
                    await FireCompletionDelegate();
                }
            }
        }

        protected async override Task ReadData()
        {
            // The buffer is ChunkBytes long even for a shorter final chunk. Only the first
            // _bytesReceived bytes, filled by a single ReadAsync, are passed to the writer.
            byte[] buffer = new byte[ChunkBytes];
            _bytesReceived = 0;
            var bytesCountRead = await ResponseStream.ReadAsync(buffer, 0, buffer.Length);
            _bytesReceived = (uint) bytesCountRead;

            if (UseChunkWriterAppending)
            {
                await ChunkWriterAppending(buffer, _bytesReceived);
            }
            else
            {
                // The positional writer receives CompletedBytes before it is advanced, which is
                // the file offset where this chunk starts.
                await ChunkWriter(buffer, CompletedBytes, _bytesReceived);
            }

            CompletedBytes += _bytesReceived;

            // when this is the last chunk, we process the completed headers
            if (CompletedBytes == TotalBytes)
            {
                ProcessCompletedHeaders();
            }
        }

        private async Task FireCompletionDelegate()
        {
            if (_completedDelegate != null)
            {
                await _completedDelegate();
            }
        }

        private void ReportProgress()
        {
            if (_progressDelegate != null)
            {
                _progressDelegate(_bytesReceived, CompletedBytes);
            }
        }

        protected async override Task ParseResult(string text, HttpStatusCode statusCode)
        {
            // The body bytes are consumed in ReadData, so a successful response needs no parsing
            // here.
            this.Succeeded = true;
        }

        public override Uri GetRequestUri()
        {
            var baseUri = base.GetRequestUri();

            var uriBuilder = new UriBuilder(baseUri);
            // Existing query parameters of the base URI are kept; ticket is added or overwritten
            // only when DownloadTicket is non-empty.
            var query = SimpleQueryString.Parse(baseUri.Query);
            if (!String.IsNullOrEmpty(DownloadTicket))
            {
                query["ticket"] = DownloadTicket;
            }
            uriBuilder.Query = query.ToString();

            return uriBuilder.Uri;
        }

        public static string GetDownloadTicketFromUri(Uri downloadUri)
        {
            // A null Uri returns null, as does a query without a ticket key.
            if (downloadUri == null)
            {
                return null;
            }

            // the query string must be populated with a ticket element
            string query = downloadUri.Query;
            var parsedQuery = SimpleQueryString.Parse(query);
            if (parsedQuery.ContainsKey("ticket"))
            {
                return parsedQuery["ticket"];
            }

            return null;
        }

        public static string GetDownloadTicketFromUrl(string url)
        {
            // The whole URL string is given to the parser rather than a separated query part; null
            // is returned when no ticket key is found.
            var parsedQuery = SimpleQueryString.Parse(url);
            if (parsedQuery.ContainsKey("ticket"))
            {
                return parsedQuery["ticket"];
            }

            return null;
        }

        protected async override Task ProcessErrorResponse(HttpWebResponse response)
        {
            // override the error response code if this is a range not satisfiable
            if (response != null && response.StatusCode == HttpStatusCode.RequestedRangeNotSatisfiable)
            {
                // A 416 status becomes a BadRange error whose code is the enum's integer formatted
                // with the invariant culture and whose message is the enum name, so
                // ApiErrorCodes.TryParse can match it as ExecuteInternal does. Other responses go
                // to the base handler.
                Succeeded = false;
                Error = new Models.Error()
                {
                    Code = ((int)ChunkedDownloadErrorCodeTypes.BadRange).ToString(CultureInfo.InvariantCulture),
                    Message = ChunkedDownloadErrorCodeTypes.BadRange.ToString()
                };
            }
            else
            {
                await base.ProcessErrorResponse(response);
            }
        }
    }
}
