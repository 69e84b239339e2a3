using Telnezo.Api.Model;
using Telnezo.Api.Response.StatusCodes;

namespace Telnezo.Api.Response
{
    public sealed class CreateCutEditResponse : BaseResponse<CreateCutEditStatusCodes>
    {
        public CreateCutEditResponse(TelnezoQuery query, Cut value) : base(query)
        {
            Value = value;
        }

        public Cut Value { get; private set; }
    }
}
