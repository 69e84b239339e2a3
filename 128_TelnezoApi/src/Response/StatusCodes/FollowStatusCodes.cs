namespace Telnezo.Api.Response.StatusCodes
{
    /// <summary>
    /// The three failure codes each mark a different token problem, so check them separately.
    /// </summary>
    public enum FollowStatusCodes
    {
        /// <summary>
        /// OK. Returned if successful.
        /// </summary>
        OK = 200,

        /// <summary>
        /// Authentication required. No userSessionToken, facebookSessionToken or clusterSessionToken.
        /// </summary>
        AuthenticationRequired = 401,

        /// <summary>
        /// Missing or invalid userSessionToken.
        /// </summary>
        MissingOrInvalidUserId = 403,

        /// <summary>
        /// Missing user or invalid userSessionToken.
        /// </summary>
        MissingUser = 404,
    }
}
