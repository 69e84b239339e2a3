/*
 * Outcome of the SetMpnsUri call, holding only status and error data.
 */
using Telnezo.Api.Response.StatusCodes;

namespace Telnezo.Api.Response
{
    public class SetMpnsUriResponse : BaseResponse<SetMpnsUriStatusCode>
    {
        public SetMpnsUriResponse(TelnezoQuery query) : base(query)
        {
        }
    }
}
