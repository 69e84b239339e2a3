using System.Diagnostics.CodeAnalysis;

namespace Telnezo.Api.Response.StatusCodes
{
    /// <summary>
    /// Movie info status codes.
    /// </summary>
    [SuppressMessageAttribute("Microsoft.Design", "CA1008:EnumsShouldHaveZeroValue")]
    public enum MovieInfoStatusCodes
    {
        /// <summary>
        /// Returned if successful; other members are HTTP error codes for this call.
        /// </summary>
        OK = 200,

        /// <summary>
        /// Missing or invalid movieId.
        /// </summary>
        MissingOrInvalidMovieId = 400,

        /// <summary>
        /// Authentication required. No userSessionToken or facebookSessionToken.
        /// </summary>
        AuthenticantionRequired = 401,

        /// <summary>
        /// Missing movie.
        /// </summary>
        MissingMovie = 404,
        NoAccessToMovie = 403,
        BadRequest = MissingOrInvalidMovieId,
        NotAurhorized = AuthenticantionRequired,
        NEED_AUTHENTICATION = AuthenticantionRequired,
        NotFound = MissingMovie,
        MISSING_MOVIE = MissingMovie,
        UNKNOWN = 0,
    }
}
