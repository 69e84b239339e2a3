/*
 * Asks the form API how many bytes of a partial upload the server holds. The constructor requires
 * a non-empty token and id; the id goes into the request path and the token into an X-Upload-Token
 * header. The JSON response is read into UploadStatus, and success requires both HTTP 200 and a
 * parsed result. A successful call marks no library item types as invalid.
 */
using System;
using System.IO;
using System.Net;
using System.Runtime.Serialization;
using System.Runtime.Serialization.Json;
using System.Text;
using System.Threading.Tasks;
using Ixnotia.Locker.Interfaces;
using Ixnotia.Locker.InvalidatableItems;

namespace Ixnotia.Locker.Api.Data
{
    public class GetQueryPartialUploadStatus : GetOperation<GetQueryPartialUploadStatus.UploadStatus>
    {
        [DataContract]
        public class UploadStatus
        {
            /// <summary>
            /// The number of bytes expected
            /// </summary>
            [DataMember(Name = "bytes")]
            public UInt64 Bytes { get; set; }
        }

        public string UploadToken { get; private set; }
        public string UploadId { get; private set; }

        public GetQueryPartialUploadStatus(string uploadToken, string uploadId, ISession session = null) : base(Endpoints.FormApi, session)
        {
            // Both arguments are checked before anything is stored, and an ArgumentException names
            // whichever parameter is null or empty.
            if (String.IsNullOrEmpty(uploadToken))
            {
                throw new ArgumentException("must be populated", "uploadToken");
            }
            if (String.IsNullOrEmpty(uploadId))
            {
                throw new ArgumentException("must be populated", "uploadId");
            }
            UploadToken = uploadToken;
            UploadId = uploadId;
        }

        protected override string OperationPath
        {
            get { return String.Format("data/1_0_0/upload_partial/{0}", UploadId); }
        }

        protected override void DecorateRequest()
        {
            base.DecorateRequest();
            Request.Headers["X-Upload-Token"] = UploadToken;
        }

        protected override Task ParseResult(string text, HttpStatusCode statusCode)
        {
            var jsonSerializer = new DataContractJsonSerializer(typeof(UploadStatus));
            using (var stream = new MemoryStream(Encoding.UTF8.GetBytes(text)))
                Result = (UploadStatus)jsonSerializer.ReadObject(stream);
            // A non-200 status marks failure even when the body parsed; Result is assigned either
            // way.
            Succeeded = (statusCode == HttpStatusCode.OK) && (Result != null);

            // Parsing is synchronous, so an already-completed task is returned.
            return Task.FromResult(0);
        }

        protected override ItemType GetOnSuccessInvalidatableLibraryItemTypes()
        {
            // Returning ItemType.None means a successful status query invalidates nothing.
            return ItemType.None;
        }
    }
}
