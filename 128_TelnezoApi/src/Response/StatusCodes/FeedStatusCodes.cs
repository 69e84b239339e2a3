using System.Diagnostics.CodeAnalysis;

namespace Telnezo.Api.Response.StatusCodes
{
    /// <summary>
    /// Values equal HTTP codes; a default of 0 matches no member.
    /// </summary>
    [SuppressMessageAttribute("Microsoft.Design", "CA1008:EnumsShouldHaveZeroValue")]
    public enum FeedStatusCodes
    {
        /// <summary>
        /// Returned if successful.
        /// </summary>
        OK = 200,

        /// <summary>
        /// Returned when the user is not found.
        /// </summary>
        UserNotFound = 404
    }
}
