using Telnezo.Api.Model;
using Telnezo.Api.Response.StatusCodes;

namespace Telnezo.Api.Response
{
    public sealed class InitiateUploadResponse : BaseResponse<InitiateUploadStatusCodes>
    {
        public InitiateUploadResponse(TelnezoQuery query, InitiateUpload value) : base(query)
        {
            Value = value;
        }

        public InitiateUpload Value { get; private set; }
    }
}
