using System.Diagnostics.CodeAnalysis;

namespace Telnezo.Api.Response.StatusCodes
{
    /// <summary>
    /// Values are HTTP codes; both token kinds count as logged in, and missing both gives 401.
    /// </summary>
    [SuppressMessageAttribute("Microsoft.Design", "CA1008:EnumsShouldHaveZeroValue")]
    public enum GetEditDataStatusCodes
    {
        /// <summary>
        /// Returned if successful and the user is logged in with either facebookSessionToken or userSessionToken.
        /// </summary>
        OK = 200,

        /// <summary>
        /// Returned when required information (facebookSessionToken or userSessionToken) is missing.
        /// </summary>
        AuthenticationRequired = 401,

        /// <summary>
        /// Returned when the movie with the given movieId was not found.
        /// </summary>
        MissingMovie = 404,
        NEED_AUTHENTICATION = AuthenticationRequired,
        UNKNOWN = 0,
    }
}
