/*
 * Upload-part outcome: BaseResponse sets status, then the given etag string is stored unchanged,
 * possibly null.
 */
using Telnezo.Api.Response.StatusCodes;

namespace Telnezo.Api.Response
{
    public sealed class UploadPartResponse : BaseResponse<UploadPartStatusCodes>
    {
        public UploadPartResponse(TelnezoQuery query, string etag) : base(query)
        {
            Etag = etag;
        }

        public string Etag { get; private set; }
    }
}
