/*
 * Followee-activity outcome typed by MoviesStatusCodes; it holds only BaseResponse's status and
 * error data.
 */
using Telnezo.Api.Response.StatusCodes;

namespace Telnezo.Api.Response
{
    public sealed class FolloweeActivityResponse : BaseResponse<MoviesStatusCodes>
    {
        public FolloweeActivityResponse(TelnezoQuery query) : base(query)
        {
        }
    }
}
