using System.Diagnostics.CodeAnalysis;

namespace Telnezo.Api.Response.StatusCodes
{
    /// <summary>
    /// Location data is checked, so bad or out of range coordinates give 400 rather than a session
    /// error.
    /// </summary>
    [SuppressMessageAttribute("Microsoft.Design", "CA1008:EnumsShouldHaveZeroValue")]
    public enum UserCapabilitiesStatusCodes
    {
        /// <summary>
        /// Returned if successful.
        /// </summary>
        OK = 200,

        /// <summary>
        /// Invalid or out of range location data.
        /// </summary>
        InvalidOrOutRangeLocationData = 400,

        /// <summary>
        /// Authentication required or session data incorrect: no userSessionToken or facebookSessionToken.
        /// </summary>
        SessionExpiredOrNoSession = 401,
        INVALID_PARAMS = InvalidOrOutRangeLocationData,
        FORBIDDEN = 403,
    }
}
