namespace Telnezo.Api.Response.StatusCodes
{
    /// <summary>
    /// Values equal HTTP codes; 404 means the user was not found.
    /// </summary>
    public enum MoviesStatusCodes
    {
        /// <summary>
        /// Returned if successful.
        /// </summary>
        OK = 200,

        /// <summary>
        /// Returned when the user is not found.
        /// </summary>
        UserNotFound = 404,
        NoAccessToMovie = 403,
    }
}
