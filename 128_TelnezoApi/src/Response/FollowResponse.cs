using Telnezo.Api.Model;
using Telnezo.Api.Response.StatusCodes;

namespace Telnezo.Api.Response
{
    public sealed class FollowResponse : BaseResponse<FollowStatusCodes>
    {
        public FollowResponse(TelnezoQuery query, UserCard value) : base(query)
        {
            Value = value;
        }

        public UserCard Value { get; private set; }
    }
}
