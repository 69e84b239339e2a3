namespace Telnezo.Api.Response.StatusCodes
{
    public enum UserInfoStatusCodes
    {
        /// <summary>
        /// Returned if successful; the other members are HTTP error codes for this call.
        /// </summary>
        OK = 200,

        /// <summary>
        /// Returned when required "userId" parameter is missing.
        /// </summary>
        MissingOrInvalidUserId = 400,

        /// <summary>
        /// Returned when authentication is required and no userSessionToken or facebookSessionToken is provided.
        /// </summary>
        AuthenticationRequired = 401,

        /// <summary>
        /// Returned when a user with the given userId was not found.
        /// </summary>
        MissingUser = 404
    }
}
