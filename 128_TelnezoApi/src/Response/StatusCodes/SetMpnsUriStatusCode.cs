using System.Diagnostics.CodeAnalysis;

namespace Telnezo.Api.Response.StatusCodes
{
    [SuppressMessageAttribute("Microsoft.Design", "CA1008:EnumsShouldHaveZeroValue")]
    public enum SetMpnsUriStatusCode
    {
        /// <summary>
        /// Returned if successful; 400 and 401 separate bad input from a missing session.
        /// </summary>
        OK = 200,

        /// <summary>
        /// Missing device or URI.
        /// </summary>
        MissingDeviceOrUri = 400,

        /// <summary>
        /// Authentication required. No userSessionToken or facebookSessionToken.
        /// </summary>
        Authrequired = 401,
    }
}
