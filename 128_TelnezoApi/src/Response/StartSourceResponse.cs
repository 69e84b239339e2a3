using Telnezo.Api.Model;
using Telnezo.Api.Response.StatusCodes;

namespace Telnezo.Api.Response
{
    public sealed class StartSourceResponse : BaseResponse<StartSourceStatusCodes>
    {
        public StartSourceResponse(TelnezoQuery query, StartSource value) : base(query)
        {
            Value = value;
        }

        public StartSource Value { get; private set; }
    }
}
