/*
 * Outcome of a get-edit-data call: BaseResponse sets status first, then the constructor stores the
 * given EditData, which may be null.
 */
using Telnezo.Api.Model;
using Telnezo.Api.Response.StatusCodes;

namespace Telnezo.Api.Response
{
    public sealed class GetEditDataResponse : BaseResponse<GetEditDataStatusCodes>
    {
        public EditData Data { get; private set; }

        public GetEditDataResponse(TelnezoQuery query, EditData data) : base(query)
        {
            Data = data;
        }
    }
}
