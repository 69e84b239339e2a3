/*
 * The only followee-activity code is OK at 200; any other value read into this type has no name.
 */
using System.Diagnostics.CodeAnalysis;

namespace Telnezo.Api.Response.StatusCodes
{
    [SuppressMessageAttribute("Microsoft.Design", "CA1008:EnumsShouldHaveZeroValue")]
    public enum FolloweeActivityResponseCodes
    {
        /// <summary>
        /// Returned if successful.
        /// </summary>
        OK = 200,
    }
}
