using System.Diagnostics.CodeAnalysis;

namespace Telnezo.Api.Response.StatusCodes
{
    [SuppressMessageAttribute("Microsoft.Design", "CA1008:EnumsShouldHaveZeroValue")]
    public enum VerifyFacebookUserStatusCodes
    {
        /// <summary>
        /// Returned if successful; 502 marks a failure talking to Facebook, not a bad request.
        /// </summary>
        OK = 200,

        /// <summary>
        /// Missing facebook user id or facebook token.
        /// </summary>
        MissingFacebookIdOrFacebookToken = 400,

        /// <summary>
        /// Returned when the facebookToken is not valid.
        /// </summary>
        FacebookTokenReportedAsInvalidByFacebook = 401,

        /// <summary>
        /// Returned when the backend can't retrieve or modify information about the user from Facebook.
        /// </summary>
        FacebookTokenDid = 502,
    }
}
