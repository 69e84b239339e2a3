using System.Diagnostics.CodeAnalysis;

namespace Telnezo.Api.Response
{
    /// <summary>
    /// Members equal the HTTP status codes, so a response code casts straight to this type; no zero
    /// member exists, hence the suppression.
    /// </summary>
    [SuppressMessageAttribute("Microsoft.Design", "CA1008:EnumsShouldHaveZeroValue")]
    public enum CreateCutEditStatusCodes
    {
        /// <summary>
        /// Returned if successful and the user is logged in with either facebookSessionToken or userSessionToken.
        /// </summary>
        OK = 200,

        /// <summary>
        /// Returned when required information (facebookSessionToken or userSessionToken) is missing.
        /// </summary>
        AuthRequired = 401,

        /// <summary>
        /// Returned when a vidgrid with the given vidgridId is not found.
        /// </summary>
        MissingVidgrid = 404,
        NEED_AUTHENTICATION = AuthRequired,
        MISSING_VIDGRID = MissingVidgrid,
    }
}
