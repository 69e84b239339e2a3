/*
 * User-capabilities outcome: status comes from BaseResponse, then the given UserCapabilities
 * object is stored; its setter stays public, unlike the other payload properties in these
 * responses.
 */
using Telnezo.Api.Model;
using Telnezo.Api.Response.StatusCodes;

namespace Telnezo.Api.Response
{
    public sealed class UserCapabilitiesResponse : BaseResponse<UserCapabilitiesStatusCodes>
    {
        public UserCapabilities Capabilities { get; set; }

        public UserCapabilitiesResponse(TelnezoQuery query, UserCapabilities capabilities) : base(query)
        {
            Capabilities = capabilities;
        }
    }
}
