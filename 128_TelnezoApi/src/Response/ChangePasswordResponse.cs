/*
 * Outcome of a change-password call, carrying only BaseResponse's status, reason and error
 * details.
 */
using Telnezo.Api.Response.StatusCodes;

namespace Telnezo.Api.Response
{
    public sealed class ChangePasswordResponse : BaseResponse<ChangePasswordStatusCodes>
    {
        public ChangePasswordResponse(TelnezoQuery query) : base(query)
        {
        }
    }
}
