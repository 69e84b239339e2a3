namespace Telnezo.Api.Response.StatusCodes
{
    /// <summary>
    /// Values are HTTP codes; 401 means no user session token in the header.
    /// </summary>
    public enum SetUserAvatarStatusCodes
    {
        /// <summary>
        /// Indicates a successful call.
        /// </summary>
        Ok = 200,

        /// <summary>
        /// No user session token in header.
        /// </summary>
        SessionExpiredNoSession = 401,

        /// <summary>
        /// Invalid userId.
        /// </summary>
        NoSuchUser = 404,
        SessionExpired = SessionExpiredNoSession,
    }
}
