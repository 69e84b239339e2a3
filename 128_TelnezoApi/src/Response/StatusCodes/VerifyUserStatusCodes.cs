namespace Telnezo.Api.Response.StatusCodes
{
    /// <summary>
    /// Values equal HTTP codes; 401 and 404 tell a wrong password from an unknown user.
    /// </summary>
    public enum VerifyUserStatusCodes
    {
        /// <summary>
        /// Returned if successful.
        /// </summary>
        OK = 200,

        /// <summary>
        /// Missing username or password.
        /// </summary>
        MissingNamePassword = 400,

        /// <summary>
        /// Invalid password.
        /// </summary>
        WrongPassword = 401,

        /// <summary>
        /// Returned when a user with the given username was not found.
        /// </summary>
        UserNotFound = 404,
        BadRequest = MissingNamePassword,
        InvalidPassword = WrongPassword,
    }
}
