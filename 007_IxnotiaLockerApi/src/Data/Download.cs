/*
 * Abstract operation that downloads one item from an absolute URL and hands the whole response
 * body to a caller-supplied writer delegate. The constructor requires one of the two writer kinds
 * and a non-empty URL. On success the body is read into one array and passed to the appending
 * writer or to the offset writer. The ETag, content-id and version-id response headers are then
 * exposed as properties.
 */
using Ixnotia.Locker.Interfaces;
using System;
using System.Net;
using System.Threading.Tasks;

namespace Ixnotia.Locker.Api.Data
{
    public abstract class Download : Operation
    {
        protected readonly long Id;
        protected string DownloadUrl;

        protected bool UseChunkWriterAppending { get; private set; }
        protected ChunkWriterAppending ChunkWriterAppending;
        protected ChunkWriter ChunkWriter;

        protected Download(long id, string downloadUrl, ChunkWriter chunkWriter, ISession session = null)
            : this(id, downloadUrl, null, chunkWriter, session) { }

        protected Download(long id, string downloadUrl, ChunkWriterAppending chunkWriterAppending, ISession session = null)
            : this(id, downloadUrl, chunkWriterAppending, null, session) { }

        /// <summary>
        /// If both writers are given, the appending one wins, because UseChunkWriterAppending is
        /// set from it alone.
        /// </summary>
        protected Download(long id, string downloadUrl, ChunkWriterAppending chunkWriterAppending = null, ChunkWriter chunkWriter = null, ISession session = null) : base(Endpoints.Download, session)
        {
            if (chunkWriterAppending == null && chunkWriter == null)
            {
                throw new ArgumentNullException("ChunkWriter");
            }

            if (string.IsNullOrEmpty(downloadUrl))
            {
                throw new NotSupportedException("acquiring download Url at download time");
            }

            UseChunkWriterAppending = chunkWriterAppending != null;
            Id = id;
            DownloadUrl = downloadUrl;
            ChunkWriterAppending = chunkWriterAppending;
            ChunkWriter = chunkWriter;
        }

        protected override string OperationPath => DownloadUrl;

        public string ETag { get; protected set; }
        public long? ContentId { get; protected set; }
        public int? ResponseVersionId { get; protected set; }

        public override Uri GetRequestUri()
        {
            // The URL must be absolute; a relative one makes the Uri constructor throw.
            return new Uri(DownloadUrl, UriKind.Absolute);
        }

        protected override async Task PostProcessResponseSuccess()
        {
            await ReadData();
        }

        protected virtual async Task ReadData()
        {
            // The buffer is sized to the full stream length, so the whole body is held in memory
            // at once and the stream must report a length.
            var data = new byte[ResponseStream.Length];

            ResponseStream.Read(data, 0, data.Length);

            if (UseChunkWriterAppending)
            {
                // The appending writer takes the data and a count, while the other takes the data,
                // an offset of 0 and a count.
                await ChunkWriterAppending(data, (uint)data.Length);
            }
            else
            {
                await ChunkWriter(data, 0, (uint)data.Length);
            }
        }

        protected void ProcessCompletedHeaders()
        {
            ETag = ResponseHeaders["etag"];
            var intVal = 0L;
            // A missing or non-numeric header gives null rather than 0: "42" gives 42, and "abc"
            // gives null.
            ContentId = long.TryParse(ResponseHeaders["content-id"], out intVal) ? (long?)intVal : null;

            var intVal2 = 0;
            ResponseVersionId = int.TryParse(ResponseHeaders["version-id"], out intVal2) ? (int?)intVal2 : null;
        }

        protected override async Task ParseResult(string text, HttpStatusCode statusCode)
        {
            // The text and status code are ignored; reaching here is treated as success once the
            // headers are read.
            ProcessCompletedHeaders();
            Succeeded = true;
        }

        protected override InvalidatableItems.ItemType GetOnSuccessInvalidatableLibraryItemTypes()
        {
            // A completed download invalidates no cached item types.
            return InvalidatableItems.ItemType.None;
        }
    }
}
