/*
 * Outcome of an add-comment call, with status and error details from BaseResponse and no payload.
 */
using Telnezo.Api.Response.StatusCodes;

namespace Telnezo.Api.Response
{
    public class AddCommentResponse : BaseResponse<AddCommentStatusCodes>
    {
        public AddCommentResponse(TelnezoQuery query) : base(query)
        {
        }
    }
}
