using System.Diagnostics.CodeAnalysis;

namespace Telnezo.Api.Response.StatusCodes
{
    /// <summary>
    /// No member is 0, so default(AddCommentStatusCodes) matches none of these codes.
    /// </summary>
    [SuppressMessageAttribute("Microsoft.Design", "CA1008:EnumsShouldHaveZeroValue")]
    public enum AddCommentStatusCodes
    {
        /// <summary>
        /// Returned if successful and the user is logged in with either facebookSessionToken or userSessionToken.
        /// </summary>
        OK = 200,

        /// <summary>
        /// A comment was attempted but the call was not authenticated. Missing userSessionToken or facebookSessionToken.
        /// </summary>
        AuthRequired = 400,

        /// <summary>
        /// Missing movie. Invalid movieId.
        /// </summary>
        MissingMovie = 404,
        NotAurhorized = AuthRequired,
        NotFound = MissingMovie,
    }
}
