using Telnezo.Api.Model;
using Telnezo.Api.Response.StatusCodes;

namespace Telnezo.Api.Response
{
    public sealed class NearbyResponse : BaseResponse<NearbyStatusCodes>
    {
        public NearbyResponse(TelnezoQuery query, Nearby value) : base(query)
        {
            Value = value;
        }

        public Nearby Value { get; private set; }
    }
}
