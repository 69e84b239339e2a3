/*
 * Change-password outcomes as HTTP status values: OK is 200 and three names share 409.
 */
namespace Telnezo.Api.Response.StatusCodes
{
    public enum ChangePasswordStatusCodes
    {
        /// <summary>
        /// Returned if successful.
        /// </summary>
        OK = 200,
        CurrentPasswordDoesNotMatch = 409,
        /// <summary>
        /// Aliases compare equal to CurrentPasswordDoesNotMatch, and ToString of 409 may return any
        /// of the three names.
        /// </summary>
        ConflictWithCurrentState = CurrentPasswordDoesNotMatch,
        PasswordsMismatch = CurrentPasswordDoesNotMatch,
    }
}
