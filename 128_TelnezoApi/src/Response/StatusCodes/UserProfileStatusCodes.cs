namespace Telnezo.Api.Response.StatusCodes
{
    public enum UserProfileStatusCodes
    {
        /// <summary>
        /// Returned if successful; a duplicate email comes back as 400, not 409.
        /// </summary>
        OK = 200,

        /// <summary>
        /// Returned when another user is using the same email address which was provided in the email field.
        /// </summary>
        DuplicateEmail = 400,

        /// <summary>
        /// Returned when required userSessionToken is not present or expired.
        /// </summary>
        SessionExpiredNoSession = 401,

        /// <summary>
        /// Returned when a user with the given userId was not found.
        /// </summary>
        NoSuchUser = 404,
        SessionExpired = SessionExpiredNoSession,
    }
}
